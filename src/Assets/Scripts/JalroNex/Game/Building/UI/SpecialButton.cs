/*
 * Base for UI buttons that react only to left pointer clicks, and pass each one to the subclass's
 * Clicked.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace JalroNex.Game.Building.UI
{
    public abstract class SpecialButton : MonoBehaviour, IPointerClickHandler
    {
        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Clicked();
        }

        protected abstract void Clicked();
    }
}
