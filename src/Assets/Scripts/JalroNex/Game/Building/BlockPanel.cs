/*
 * Fills the build panel with one BlockButton per entry in BlockDatabase.Blocks and keeps each
 * button interactable only while its block passes CheckCanCraft. Every ResourceManager change
 * event re-checks all buttons, since any resource count may change craftability. The subscription
 * follows the component's enable state. DeselectAllButtons is the hook that other UI, such as
 * BreakButton, uses to clear the selection.
 */
using JalroNex.Game.Building.UI;
using JalroNex.Game.Resources;
using System.Collections.Generic;
using UnityEngine;

namespace JalroNex.Game.Building
{
    public class BlockPanel : MonoBehaviour
    {
        public static BlockPanel Instance { get; private set; }

        [SerializeField]
        private GameObject _blockButtonPrefab;

        [SerializeField]
        private GameObject _blockInfoPanel;

        [SerializeField]
        private Transform _panelRoot;

        private readonly List<BlockButton> _blockButtons = new();

        private void Start()
        {
            Instance = this;
            // Children already under the root are recorded before the buttons are added, then
            // moved to the end so the generated buttons come before them.
            int childCount = _panelRoot.childCount;
            Transform[] targetChildren = new Transform[childCount];
            for (int i = 0; i < childCount; i++)
            {
                targetChildren[i] = _panelRoot.GetChild(i);
            }

            foreach (var block in BlockDatabase.Blocks)
            {
                var go = Instantiate(_blockButtonPrefab, _panelRoot);
                var button = go.GetComponent<BlockButton>();
                button.SetInfo(block);
                button.SetInteractable(button.Block.CheckCanCraft());
                _blockButtons.Add(button);
            }

            for (int i = 0; i < childCount; i++)
            {
                targetChildren[i].SetAsLastSibling();
            }
        }

        private void OnEnable()
        {
            // ResourceManager.Instance must already exist here; its early execution order makes
            // its Awake run first.
            ResourceManager.Instance.OnResourceChanged += OnResourceChanged;
        }

        private void OnDisable()
        {
            ResourceManager.Instance.OnResourceChanged -= OnResourceChanged;
        }

        public void DeselectAllButtons()
        {
            foreach (var button in _blockButtons)
                button.Deselect();
        }

        private void OnResourceChanged(ResourceData data, int count) => RefreshButtonInteractables();

        private void RefreshButtonInteractables()
        {
            foreach (var button in _blockButtons)
                button.SetInteractable(button.Block.CheckCanCraft());
        }
    }
}
