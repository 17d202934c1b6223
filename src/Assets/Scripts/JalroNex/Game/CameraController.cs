/*
 * Moves and zooms an orthographic camera over a square map that spans -_mapSize to +_mapSize on
 * both axes. Update reads input (right or middle drag to pan, scroll wheel to zoom) but skips it
 * while any popup is open. LateUpdate runs every frame regardless of popups and, after that input,
 * limits the zoom so the view fits the map and then clamps the position so the view never leaves
 * it.
 */
using JalroNex.Game.UI;
using UnityEngine;

namespace JalroNex.Game
{
    [RequireComponent(typeof(Camera))]
    public class CameraController : MonoBehaviour
    {
        /// <summary>
        /// Multiplier on the world-space drag distance; 1 keeps the map point under the cursor
        /// fixed while dragging.
        /// </summary>
        [SerializeField] private float _panSpeed = 1f;
        [SerializeField] private float _zoomSpeed = 1f;
        /// <summary>
        /// Smallest orthographic size the scroll wheel may reach; the largest comes from
        /// GetMaxZoom.
        /// </summary>
        [SerializeField] private float _minZoom = 2f;
        /// <summary>
        /// Half the side of the map square in world units, because positions are clamped to
        /// ±_mapSize.
        /// </summary>
        [SerializeField] private int _mapSize = 32;

        private Camera _cam;
        private Vector3 _dragOrigin;
        private bool _isDragging;

        private void Start()
        {
            _cam = GetComponent<Camera>();
            // Falls back to the scene's main camera if this object yields no Camera.
            if (_cam == null)
                _cam = Camera.main;
        }

        private void Update()
        {
            if (PopupManager.IsAnyPopupOpened) return;
            HandlePan();
            HandleZoom();
        }

        private void LateUpdate()
        {
            // Runs after Update, so the limit still applies when the aspect ratio changes without
            // any scrolling.
            var maxZoom = GetMaxZoom();
            if (_cam.orthographicSize > maxZoom)
            {
                _cam.orthographicSize = maxZoom;
            }

            ClampPosition();
        }

        private float GetMaxZoom()
        {
            // Largest orthographic size whose view still fits inside the map on both axes.
            // Example: _mapSize 32 with aspect 16:9 (1.78) gives min(32, 18) = 18.
            return Mathf.Min(_mapSize, _mapSize / _cam.aspect);
        }

        private void ClampPosition()
        {
            // orthographicSize is half the view height, and multiplying by aspect gives half the
            // width. Example: size 10 with aspect 1.78 gives a half-width of 17.8, so x is kept
            // within ±14.2.
            var cameraHeight = _cam.orthographicSize;
            var cameraWidth = cameraHeight * _cam.aspect;
            var maxY = _mapSize - cameraHeight;
            var minY = -_mapSize + cameraHeight;
            var maxX = _mapSize - cameraWidth;
            var minX = -_mapSize + cameraWidth;
            var pos = transform.position;
            pos.x = Mathf.Clamp(pos.x, minX, maxX);
            pos.y = Mathf.Clamp(pos.y, minY, maxY);
            transform.position = pos;
        }

        private void HandlePan()
        {
            if (Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
            {
                // Remembers the press position in screen space, and each later drag frame measures
                // from it.
                _dragOrigin = Input.mousePosition;
                _isDragging = true;
            }
            else if (Input.GetMouseButtonUp(1) || Input.GetMouseButtonUp(2))
            {
                _isDragging = false;
            }
            else if (_isDragging)
            {
                var dragEnd = Input.mousePosition;
                // On an orthographic camera the z passed here does not change x or y, so
                // subtracting the two points gives a pure world-space pan delta.
                var worldOrigin = _cam.ScreenToWorldPoint(new Vector3(_dragOrigin.x, _dragOrigin.y, _cam.nearClipPlane));
                var worldEnd = _cam.ScreenToWorldPoint(new Vector3(dragEnd.x, dragEnd.y, _cam.nearClipPlane));
                var worldDelta = worldEnd - worldOrigin;
                // The camera moves against the mouse motion, so the map follows the cursor.
                transform.position -= worldDelta * _panSpeed;
                // Resetting the origin each frame makes every frame apply only that frame's
                // movement.
                _dragOrigin = dragEnd;
            }
        }

        private void HandleZoom()
        {
            var scroll = Input.GetAxis("Mouse ScrollWheel");
            // Scroll input is read as a float, so an approximate zero check skips frames with no
            // wheel motion.
            if (Mathf.Approximately(scroll, 0f))
                return;

            var size = _cam.orthographicSize;
            // Scrolling forward gives a positive value, which shrinks the size and zooms in.
            size -= scroll * _zoomSpeed;
            var maxZoom = GetMaxZoom();
            size = Mathf.Clamp(size, _minZoom, maxZoom);
            _cam.orthographicSize = size;
        }
    }
}
