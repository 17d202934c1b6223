/*
 * Registers the world's tile blocks by cell, keeping three things in step on every placement or
 * removal: the block tilemap, the static dictionary of WorldBlock records and the navigation mesh.
 * A second tilemap draws crack overlays chosen from a block's remaining health. Every static
 * method goes through Instance, so the component must have run Awake first.
 */
using System.Collections.Generic;
using NavMeshPlus.Components;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace JalroNex.Game.World
{
    public class WorldBlocks : MonoBehaviour
    {
        public Tilemap Tilemap;
        /// <summary>
        /// Static data outlives a scene, so Awake empties it on each load.
        /// </summary>
        public static Dictionary<Vector3Int, WorldBlock> Blocks = new Dictionary<Vector3Int, WorldBlock>();
        public static WorldBlocks Instance { get; private set; }

        [SerializeField] private NavMeshSurface _surface;
        [SerializeField] private TileBase[] _breakBlockTiles;
        [SerializeField] private Tilemap _breakBlockTilemap;

        private void Awake()
        {
            Instance = this;
            Blocks.Clear();
        }

        private void Start()
        {
            UpdateNavMesh();
        }

        /// <summary>
        /// Tries the exact cell first, then the cells to the right, left, above and below, in that
        /// order. A world point that falls just outside a block therefore still finds it.
        /// </summary>
        public static WorldBlock GetBlockSafe(Vector3 position)
        {
            var cellPos = WorldToCell(position);
                
            if (Blocks.TryGetValue(cellPos, out var block))
                return block;

            var neighbours = new[]
            {
                cellPos + Vector3Int.right,
                cellPos + Vector3Int.left,
                cellPos + Vector3Int.up,
                cellPos + Vector3Int.down
            };

            foreach (var neighbour in neighbours)
            {
                if (!Blocks.TryGetValue(neighbour, out block)) continue;
                return block;
            }   
                
            Debug.Log($"Block not found at {cellPos} or neighbours.");
            return null;
        }

        /// <summary>
        /// Checks the tilemap rather than the dictionary, so it also counts tiles that have no
        /// WorldBlock record.
        /// </summary>
        public static bool BlockExists(Vector3Int position)
        {
            return Instance.Tilemap.GetTile(position) != null;
        }

        public static WorldBlock GetBlock(Vector3 position)
        {
            return GetBlock(WorldToCell(position));
        }

        public static WorldBlock GetBlock(Vector3Int position)
        {
            if (Blocks.TryGetValue(position, out var block))
                return block;
            Debug.Log("Block does not exists.");
            return null;
        }

        public static bool PlaceBlock(Vector3 position, BlockData blockData)
        {
            return PlaceBlock(WorldToCell(position), blockData);
        }

        public static bool PlaceBlock(Vector3Int position, BlockData blockData)
        {
            // A cell holds at most one block; placing into an occupied cell changes nothing and
            // returns false.
            if (Blocks.ContainsKey(position))
            {
                Debug.LogError($"Tried to place tile in existing tile.");
                return false;
            }
            
            Instance.Tilemap.SetTile(position, blockData.Tile);

            // The health record is created from blockData, so its MaxHealth equals the tile's
            // Durability.
            Blocks.Add(position, new WorldBlock(position, blockData));
            
            // Rebuilds the navigation mesh after every placement, so agents route around the new
            // tile.
            UpdateNavMesh();
            return true;
        }

        public static bool BreakBlock(Vector3 position)
        {
            return BreakBlock(WorldToCell(position));
        }

        public static bool BreakBlock(Vector3Int position)
        {
            if (!Blocks.ContainsKey(position))
            {
                Debug.LogError($"Tried to break not existing block.");
                return false;
            }
            
            Instance.Tilemap.SetTile(position, null);
            Instance._breakBlockTilemap.SetTile(position, null);
            // Raised before Remove, so handlers can still find the block in the dictionary.
            Blocks[position].OnBreaked?.Invoke();
            Blocks.Remove(position);
            
            UpdateNavMesh();
            return true;
        }

        public static void RefreshBreakState(WorldBlock worldBlock)
        {
            var worldBlockHealth = worldBlock.Health;
            // The crack stage grows with lost health and picks one of five frames. Example:
            // MaxHealth 100 and health 30 give 0.7 × 5 = 3.5, which is index 3. Any health above 0
            // gives at most index 4, so _breakBlockTiles needs at least five entries.
            var targetHealthPercent = (float)worldBlockHealth / worldBlock.MaxHealth;
            var tilePercent = 1 - targetHealthPercent;
            var tileIndex = Mathf.Clamp(Mathf.FloorToInt(tilePercent * 5f), 0, 5);
            // Undamaged and destroyed blocks show no overlay.
            if (worldBlockHealth >= worldBlock.MaxHealth || worldBlockHealth <= 0)
            {
                Instance._breakBlockTilemap.SetTile(worldBlock.Position, null);
                return;
            }
            Instance._breakBlockTilemap.SetTile(worldBlock.Position, Instance._breakBlockTiles[tileIndex]);
        }

        public static Vector3Int WorldToCell(Vector3 position) => Instance.Tilemap.WorldToCell(position);
        
        public static Vector3 CellToWorld(Vector3Int position) => Instance.Tilemap.CellToWorld(position);
        
        public static Vector3 GetCellCenterWorld(Vector3Int position) => Instance.Tilemap.GetCellCenterWorld(position);

        private static void UpdateNavMesh()
        {
            // Updates the existing navigation data in place instead of creating new data.
            Instance._surface.UpdateNavMesh(Instance._surface.navMeshData);
        }
    }
}
