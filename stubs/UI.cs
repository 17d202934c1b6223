// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events) and TextMeshPro (TMPro):
// UI elements are screen rectangles; the event system finds the one under the pointer and sends it presses and clicks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private Action _calls;

        public void AddListener(Action call) => _calls += call;
        public void Invoke() => _calls?.Invoke();
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public enum InputButton { Left, Right, Middle }

        public Vector2 position;
        public InputButton button;

        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem : MonoBehaviour
    {
        private IPointerClickHandler _pressed;

        public static EventSystem current { get; private set; }

        private void OnEnable() => current = this;

        /// <summary>The raycast-target graphics under the position, topmost (last drawn) first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            raycastResults.AddRange(Engine.Roots.SelectMany(Engine.Subtree).Reverse()
                .Where(o => o.GetComponent<Graphic>() is { enabled: true, raycastTarget: true } && o.activeInHierarchy
                    && o.transform is RectTransform rect && rect.Contains(eventData.position))
                .Select(o => new RaycastResult { gameObject = o }));
        }

        private void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                var target = Target();
                _pressed = Handler<IPointerClickHandler>(target);
                Handler<IPointerDownHandler>(target)?.OnPointerDown(Data());
            }
            if (Input.GetMouseButtonUp(0))
            {
                var handler = Handler<IPointerClickHandler>(Target());
                if (handler != null && handler == _pressed) handler.OnPointerClick(Data());
                _pressed = null;
            }
        }

        private PointerEventData Data() => new(this) { position = Input.mousePosition, button = PointerEventData.InputButton.Left };

        private GameObject Target()
        {
            var results = new List<RaycastResult>();
            RaycastAll(Data(), results);
            return results.FirstOrDefault().gameObject;
        }

        private static T Handler<T>(GameObject target) where T : class
        {
            for (var t = target?.transform; t != null; t = t.parent)
                if (t.GetComponent<T>() is { } handler) return handler;
            return null;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = new(1f, 1f, 1f);
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : MonoBehaviour, EventSystems.IPointerClickHandler
    {
        public UnityEvent onClick = new();
        public bool interactable = true;

        public void OnPointerClick(EventSystems.PointerEventData eventData)
        {
            // Only the interactable flag is checked here, whereas Unity's Button also ignores
            // buttons other than the left one and needs the component to be active and
            // interactable, including any CanvasGroup settings.
            if (interactable) onClick.Invoke();
        }
    }

    /// <summary>Places its active children in a row, in sibling order, from its own left edge.</summary>
    public class HorizontalLayoutGroup : MonoBehaviour
    {
        public float spacing;

        /// <summary>
        /// Padding and child alignment are not applied here, unlike Unity's layout group, and
        /// children are centred on the row's vertical position.
        /// </summary>
        private void LateUpdate()
        {
            var row = (RectTransform)transform;
            var x = row.position.x - row.sizeDelta.x / 2f;
            foreach (var child in row.children.OfType<RectTransform>().Where(c => c.gameObject.activeSelf))
            {
                child.position = new Vector3(x + child.sizeDelta.x / 2f, row.position.y, 0f);
                x += child.sizeDelta.x + spacing;
            }
        }
    }
}

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_SpriteAsset : ScriptableObject { }
}
