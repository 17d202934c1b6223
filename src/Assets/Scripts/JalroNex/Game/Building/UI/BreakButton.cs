/*
 * Enters destroy mode: clearing CurrentBlock may drop the mouse state to None, so it is set back
 * to Building afterwards, and all block buttons are deselected.
 */
using JalroNex.Game.Mouse;
using UnityEngine;

namespace JalroNex.Game.Building.UI
{
    public class BreakButton : SpecialButton
    {
        protected override void Clicked()
        {
            BuildManager.Instance.CurrentBlock = null;
            
            if(MouseManager.MouseState == MouseState.None)
                MouseManager.MouseState = MouseState.Building;

            BuildManager.Instance.IsDestroyMode = true;
            BlockPanel.Instance.DeselectAllButtons();
        }
    }
}
