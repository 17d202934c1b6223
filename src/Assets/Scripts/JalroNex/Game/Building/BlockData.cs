/*
 * An asset for one placeable block, holding its icon, tile, durability and craft recipe.
 * CheckCanCraft is true only when the count of every ingredient's resource meets the amount it
 * needs, and it is true for an empty ingredient list.
 */
using JalroNex.Game.Building;
using JalroNex.Game.Resources;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace JalroNex.Game
{
    [CreateAssetMenu(fileName = "New Block", menuName = "Game/Block")]
    public class BlockData : ScriptableObject
    {
        public Sprite Icon;
        public TileBase Tile;
        public int Durability = 100;
        public BlockCraft Craft;

        public bool CheckCanCraft()
        {
            foreach (var ingredient in Craft.Ingredients)
            {
                if (ResourceManager.GetResourcesCount(ingredient.Resource) < ingredient.Count)
                    return false;
            }

            return true;
        }
    }
}
