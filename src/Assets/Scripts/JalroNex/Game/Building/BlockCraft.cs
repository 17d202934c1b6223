/*
 * Serializable crafting recipe for a block: an array of resource-and-count ingredients, plus a
 * method that subtracts each ingredient's count from ResourceManager's stock.
 */
using JalroNex.Game.Resources;

namespace JalroNex.Game.Building
{
    [System.Serializable]
    public class BlockCraft
    {
        public BlockCraftIngredient[] Ingredients;

        public void ConsumeIngredients()
        {
            foreach (var ingredient in Ingredients)
                ResourceManager.RemoveResources(ingredient.Resource, ingredient.Count);
        }
    }

    [System.Serializable]
    public class BlockCraftIngredient
    {
        public ResourceData Resource;
        public int Count;
    }
}
