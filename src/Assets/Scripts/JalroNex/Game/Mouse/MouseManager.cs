/*
 * Holds the game-wide MouseState as a static value that other scripts read and set, and wraps
 * cursor changes through Unity's Cursor API. IsMouseOverGUI raycasts through the current
 * EventSystem at the mouse position and reports whether any hit object sits on the "UI" layer; it
 * needs both Instance and an EventSystem in the scene.
 */
using NaughtyAttributes;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace JalroNex.Game.Mouse
{
    public class MouseManager : MonoBehaviour
    {
        [SerializeField]
        private Texture2D _normalCursor;

        private int _uiLayer;

        public static MouseManager Instance { get; private set; }

        [ShowNativeProperty]
        public static MouseState MouseState { get; set; }
        public static bool IsMouseOverGUI => Instance.IsPointerOverUIElement(GetEventSystemRaycastResults());

        private void Awake()
        {
            // MouseState is static and outlives scene loads, so each Awake resets it to None.
            MouseState = MouseState.None;
            Instance = this;
        }

        private void Start()
        {
            _uiLayer = LayerMask.NameToLayer("UI");
        }

        public static void SetMouseState(MouseState mouseState)
        {
            MouseState = mouseState;
        }

        public static void ResetMouseCursor()
        {
            // A zero hotspot puts the click point at the texture's top-left corner.
            Cursor.SetCursor(Instance._normalCursor, Vector2.zero, CursorMode.Auto);
        }

        public static void SetMouseCursor(Texture2D texture, Vector2 hotSpot)
        {
            Cursor.SetCursor(texture, hotSpot, CursorMode.Auto);
        }

        private bool IsPointerOverUIElement(List<RaycastResult> eventSystemRaycastResults)
        {
            for (int i = 0; i < eventSystemRaycastResults.Count; i++)
            {
                var curRaycastResult = eventSystemRaycastResults[i];
                // Objects on other layers that the EventSystem hits do not count as UI.
                if (curRaycastResult.gameObject.layer == _uiLayer)
                    return true;
            }
            return false;
        }

        static List<RaycastResult> GetEventSystemRaycastResults()
        {
            PointerEventData eventData = new(EventSystem.current);
            eventData.position = Input.mousePosition;
            List<RaycastResult> raycastResults = new();
            EventSystem.current.RaycastAll(eventData, raycastResults);
            return raycastResults;
        }
    }
}
