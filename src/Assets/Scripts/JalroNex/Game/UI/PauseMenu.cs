/*
 * Pause menu shown through PopupManager; opening it sets Time.timeScale to 0, and closing it
 * restores 1.
 */
using UnityEngine;

namespace JalroNex.Game.UI
{
    public class PauseMenu : MonoBehaviour
    {
        [SerializeField]
        private GameObject _panel;

        [SerializeField]
        private GameObject _settingsPanel;

        private void Start()
        {
            SetEnabled(false);
        }

        private void OnDestroy()
        {
            // Restores normal time if the menu is destroyed while its panel is the open popup.
            if (PopupManager.Instance.OpenedPopup == _panel)
                Time.timeScale = 1f;
        }

        public void Toggle()
        {
            _settingsPanel.SetActive(false);
            // With _panel set, this opens the menu when no popup is open and closes otherwise:
            // with no popup open, (bool)OpenedPopup is false, so the check becomes true == true.
            SetEnabled(!(bool)PopupManager.Instance.OpenedPopup == (bool)_panel);
        }

        public void SetEnabled(bool value)
        {
            if (value)
                PopupManager.OpenPopup(_panel);
            else
                PopupManager.ClosePopup();

            Time.timeScale = !value ? 1f : 0f;
        }

        public void ToggleSettingsPanel()
        {
            _settingsPanel.SetActive(!_settingsPanel.activeSelf);
        }
    }
}
