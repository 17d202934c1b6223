/*
 * Scene-persistent singleton that tracks a single open popup. Opening one hides the previous one,
 * and Escape or ClosePopup hides the current one and sets Time.timeScale back to 1.
 */
using UnityEngine;

namespace JalroNex.Game.UI
{
    public class PopupManager : MonoBehaviour
    {
        public static PopupManager Instance { get; private set; }
        public GameObject OpenedPopup { get; private set; }

        public static bool IsAnyPopupOpened => Instance.OpenedPopup != null;

        private void Awake()
        {
            // A second copy, for example from reloading the scene that holds it, destroys itself
            // so the first one stays the Instance.
            if (Instance != null)
            {
                Destroy(gameObject);

                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
                ClosePopup();
        }

        public static void OpenPopup(GameObject popup)
        {
            if (Instance.OpenedPopup != null)
                Instance.OpenedPopup.SetActive(false);

            Instance.OpenedPopup = popup;
            Instance.OpenedPopup.SetActive(true);
        }

        public static void ClosePopup()
        {
            // Closing with nothing open does nothing, and timeScale is left unchanged.
            if (Instance.OpenedPopup != null)
            {
                Instance.OpenedPopup.SetActive(false);
                Instance.OpenedPopup = null;
                Time.timeScale = 1f;
            }
        }
    }
}
