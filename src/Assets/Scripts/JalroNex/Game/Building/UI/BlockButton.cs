/*
 * A toolbar button for one block type that keeps two flags, interactable and selected, and tints
 * its background from them. A left click on a selected button clears both the selection and the
 * build manager's current block. Otherwise, if the button is interactable, the click deselects
 * every panel button, leaves destroy mode and makes its block the current one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JalroNex.Game.Building.UI
{
    public class BlockButton : SpecialButton
    {
        [SerializeField] private Image _background;
        [SerializeField] private Image _icon;
        [SerializeField] private Color _normalColor = new(1f, 1f, 1f);
        [SerializeField] private Color _selectedColor = new(0.6f, 1f, 0.6f);
        [SerializeField] private Color _disabledColor = new(0.5f, 0.5f, 0.5f, 0.5f);

        private bool _interactable;
        private bool _selected;

        public BlockData Block { get; private set; }

        public void SetInfo(BlockData block)
        {
            Block = block;
            _icon.sprite = block.Icon;
        }

        public void SetInteractable(bool value)
        {
            _interactable = value;
            RefreshColor();
        }

        public void Deselect()
        {
            _selected = false;
            RefreshColor();
        }

        protected override void Clicked()
        {
            // This check comes before the interactable check, so a block that became unaffordable
            // while chosen can still be cleared.
            if (_selected)
            {
                Deselect();
                BuildManager.Instance.CurrentBlock = null;
                return;
            }

            if (!_interactable) return;

            BlockPanel.Instance.DeselectAllButtons();
            BuildManager.Instance.IsDestroyMode = false;
            BuildManager.Instance.CurrentBlock = Block;
            _selected = true;
            RefreshColor();
        }

        private void RefreshColor()
        {
            // Disabled wins over selected: a selected button that loses interactability shows the
            // disabled color.
            _background.color = !_interactable ? _disabledColor : _selected ? _selectedColor : _normalColor;
        }
    }
}
