/*
 * Turns left-mouse input into unit commands. It acts only when no special mouse mode, popup or GUI
 * hover is active and it is not night. On release, HandleSelection box-selects units after a drag
 * of 110 or more pixels. A shorter drag is treated by Update as a click: clicking a unit makes it
 * the only selected unit, clicking a resource sends every selected unit to mine it, and clicking
 * empty ground moves the selected units into a three-column grid. OnGUI draws the drag box from
 * the same start position and flag.
 */
using JalroNex.Game.Resources;
using JalroNex.Game.Mouse;
using JalroNex.Game.UI;
using JalroNex.Game.World;
using UnityEngine;

namespace JalroNex.Game.Units
{
    public class UnitSelection : MonoBehaviour
    {
        /// <summary>
        /// World distance between neighbouring target points in the move grid.
        /// </summary>
        [SerializeField] private float _movePointsOffset = 2f;
        [SerializeField] private Color _selectionColor;

        private Camera _mainCamera;
        private Texture2D _dragTexture;
        private Vector2 _startSelectionMousePos;
        private bool _isSelectionDragged;

        private void Start()
        {
            _mainCamera = Camera.main;
            // A 1x1 texture in the selection colour, which DrawTexture stretches to fill the drag
            // box.
            _dragTexture = new Texture2D(1, 1);
            _dragTexture.SetPixel(0, 0, _selectionColor);
            _dragTexture.Apply();
        }

        private void Update()
        {
            if (MouseManager.MouseState != MouseState.None ||
                DayNightCycle.WorldTime == WorldTime.Night ||
                MouseManager.IsMouseOverGUI ||
                PopupManager.IsAnyPopupOpened)
                return;
            
            // HandleSelection returns false only on a release whose drag was shorter than 110
            // pixels; on every other frame it returns true, so the click branch below runs only
            // for short releases.
            var dragged = HandleSelection();

            if (Input.GetMouseButtonUp(0) && !dragged)
            {
                if (MouseManager.IsMouseOverGUI || DayNightCycle.WorldTime != WorldTime.Day) return;
                var mouseWorldPos = (Vector2)_mainCamera.ScreenToWorldPoint(Input.mousePosition);
                // A zero-direction raycast returns the collider that contains the clicked point.
                RaycastHit2D hit = Physics2D.Raycast(mouseWorldPos, Vector2.zero);
                if (hit.collider != null)
                {
                    var clickedObj = hit.collider.gameObject;

                    if (clickedObj.TryGetComponent(out Unit selectedUnit))
                    {
                        // Clears every selection first, so a click on a unit replaces the
                        // selection instead of adding to it.
                        SetUnitsSelected(false);
                        selectedUnit.Selected = true;
                    }
                    else if (clickedObj.TryGetComponent(out ResourceBase resource))
                    {
                        foreach (var unit in UnitManager.GetUnits())
                        {
                            if (!unit.Selected) continue;
                            Debug.Log(unit.name + " go to mining.");
                            unit.Mine(resource);
                        }
                    }
                    Debug.Log("Клик: " + clickedObj.name);
                }
                else
                {
                    var index = 0;
                    foreach (var unit in UnitManager.GetUnits())
                    {
                        if (!unit.Selected) continue;
                        // Selected units fill rows of three, going right and then up. Example: the
                        // fifth selected unit (index 4) gets row 1, column 1, which is an offset
                        // of (2,2) with the default spacing.
                        var row = index / 3;
                        var col = index % 3;
                        var localOffset = new Vector2(col * _movePointsOffset, row * _movePointsOffset);
                        var targetPoint = mouseWorldPos + localOffset;
                        unit.MoveTo(targetPoint);
                        index++;
                    }
                }
            }
        }

        private bool HandleSelection()
        {
            if (Input.GetMouseButtonDown(0))
            {
                _isSelectionDragged = true;
                _startSelectionMousePos = Input.mousePosition;
            }

            if (Input.GetMouseButtonUp(0) && _isSelectionDragged)
            {
                _isSelectionDragged = false;
                var endSelectionMousePos = (Vector2)Input.mousePosition;
                var worldStart = (Vector2)_mainCamera.ScreenToWorldPoint(_startSelectionMousePos);
                var worldEnd = (Vector2)_mainCamera.ScreenToWorldPoint(endSelectionMousePos);
                // Measured in screen pixels, so the click threshold does not depend on zoom.
                var distance = Vector2.Distance(_startSelectionMousePos, endSelectionMousePos);
                if (distance < 110f) return false;

                // Clears the selection before the box test, so a box that contains no units leaves
                // nothing selected.
                SetUnitsSelected(false);
                
                // OverlapAreaAll takes two opposite corners in any order, so dragging in any
                // direction works.
                var hits = Physics2D.OverlapAreaAll(worldStart, worldEnd);
                foreach (var col in hits)
                {
                    if (col.gameObject.TryGetComponent(out Unit unit))
                    {
                        Debug.Log("Выделен: " + unit.gameObject.name);
                        unit.Selected = true;
                    }
                }
            }

            return true;
        }

        private void OnGUI()
        {
            if (MouseManager.MouseState != MouseState.None ||
                DayNightCycle.WorldTime == WorldTime.Night ||
                MouseManager.IsMouseOverGUI ||
                PopupManager.IsAnyPopupOpened)
                return;
            
            if (Input.GetMouseButton(0) && _isSelectionDragged)
            {
                var screenStart = _startSelectionMousePos;
                var screenEnd = (Vector2)Input.mousePosition;

                // GUI coordinates grow downward while mouse coordinates grow upward, so the top
                // edge is the screen height minus the higher y. Example: with a screen height of
                // 1080 and a drag from y=100 to y=300, the rect has top 780 and height 200.
                var rect = new Rect(
                    Mathf.Min(screenStart.x, screenEnd.x),
                    Screen.height - Mathf.Max(screenStart.y, screenEnd.y),
                    Mathf.Abs(screenStart.x - screenEnd.x),
                    Mathf.Abs(screenStart.y - screenEnd.y)
                );

                GUI.DrawTexture(rect, _dragTexture);
            }
        }

        private void SetUnitsSelected(bool selected)
        {
            foreach (var unit in UnitManager.GetUnits())
                unit.Selected = selected;
        }
    }
}
