/*
 * Handles placing, breaking and repairing blocks with the mouse while the shared MouseManager
 * state is Building. Selecting a block through CurrentBlock switches that state. Each frame picks
 * a cursor, runs actions only by day and when the pointer is not over UI, and moves a preview
 * outline to the hovered cell. Placing spends the block's recipe from ResourceManager, and
 * breaking returns half of it.
 */
using JalroNex.Game.Mouse;
using JalroNex.Game.Resources;
using JalroNex.Game.World;
using UnityEngine;

namespace JalroNex.Game.Building
{
    public class BuildManager : MonoBehaviour
    {
        private BlockData _currentBlock;

        [SerializeField]
        private Texture2D _buildCursor;

        [SerializeField]
        private Texture2D _destroyCursor;

        [SerializeField]
        private GameObject _previewBlockOutline;

        private Camera _mainCamera;

        public static BuildManager Instance { get; private set; }
        /// <summary>
        /// Setting this also updates MouseManager.MouseState, so a null value can leave building
        /// mode.
        /// </summary>
        public BlockData CurrentBlock
        {
            get => _currentBlock;
            set
            {
                _currentBlock = value;
                OnSelectedBlockChanged();
            }
        }
        public bool IsDestroyMode { get; set; }

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            _mainCamera = Camera.main;
        }

        private void Update()
        {
            if (MouseManager.MouseState == MouseState.Building)
            {
                if (IsDestroyMode)
                    MouseManager.SetMouseCursor(_destroyCursor, Vector2.zero);
                else
                    MouseManager.SetMouseCursor(_buildCursor, Vector2.zero);

                if (!MouseManager.IsMouseOverGUI && DayNightCycle.WorldTime == WorldTime.Day)
                {
                    // Repair fires on the press frame only, and the hold check below also runs in
                    // that frame, so the first click both repairs and then builds or breaks.
                    if (Input.GetMouseButtonDown(0))
                        Repair();

                    if (Input.GetMouseButton(0))
                    {
                        if (!IsDestroyMode)
                            Build();
                        else
                            Break();
                    }
                }

                Outline();
            }
            else
            {
                MouseManager.ResetMouseCursor();
                _previewBlockOutline.SetActive(false);
            }
        }

        private void Repair()
        {
            Vector3 mousePos = _mainCamera.ScreenToWorldPoint(Input.mousePosition);
            Vector3Int cellPos = WorldBlocks.WorldToCell(mousePos);

            // Adds a flat 50 to the hovered block's health, and no resources are taken for it.
            if (WorldBlocks.BlockExists(cellPos))
                WorldBlocks.GetBlock(cellPos).Health += 50;
        }

        private void Build()
        {
            if (_currentBlock == null || !_currentBlock.CheckCanCraft())
                return;

            Vector3 mousePos = _mainCamera.ScreenToWorldPoint(Input.mousePosition);
            Vector3Int cellPos = WorldBlocks.WorldToCell(mousePos);

            // A zero-length 2D raycast finds any collider at the cursor point, so placement is
            // refused on top of anything with a collider.
            if (Physics2D.Raycast(mousePos, Vector2.zero).collider != null)
                return;

            if (!WorldBlocks.BlockExists(cellPos))
            {
                WorldBlocks.PlaceBlock(cellPos, _currentBlock);
                // Ingredients are consumed only after a block has actually been placed.
                _currentBlock.Craft.ConsumeIngredients();
            }
        }

        private void Break()
        {
            var worldPos = _mainCamera.ScreenToWorldPoint(Input.mousePosition);
            var cellPos = WorldBlocks.WorldToCell(worldPos);

            if (WorldBlocks.BlockExists(cellPos))
            {
                var blockCraftIngredients = WorldBlocks.GetBlock(cellPos).BlockData.Craft.Ingredients;

                foreach (var ingredient in blockCraftIngredients)
                    ResourceManager.AddResources(ingredient.Resource, ingredient.Count / 2);

                WorldBlocks.BreakBlock(cellPos);
            }
        }

        private void Outline()
        {
            _previewBlockOutline.SetActive(true);

            var worldPos = _mainCamera.ScreenToWorldPoint(Input.mousePosition);
            var cellPos = WorldBlocks.WorldToCell(worldPos);
            _previewBlockOutline.transform.localPosition = WorldBlocks.GetCellCenterWorld(cellPos);
        }

        private void OnSelectedBlockChanged()
        {
            // Null falls back to None only when the state was Building, so other mouse states are
            // left alone.
            if (_currentBlock != null)
                MouseManager.MouseState = MouseState.Building;
            else if (MouseManager.MouseState == MouseState.Building)
                MouseManager.MouseState = MouseState.None;
        }
    }
}
