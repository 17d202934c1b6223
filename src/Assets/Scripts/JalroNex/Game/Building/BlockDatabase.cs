/*
 * Loads every BlockData asset from the Resources folder "Blocks" into a static list on Awake and
 * publishes the latest component as Instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JalroNex.Game.Building
{
    public class BlockDatabase : MonoBehaviour
    {
        private const string BLOCKS_RESOURCE_FOLDER_PATH = "Blocks";
        private static List<BlockData> _blocks;

        public static BlockDatabase Instance { get; private set; }
        public static IEnumerable<BlockData> Blocks => _blocks;

        private void Awake()
        {
            // The list is static, so only the first Awake loads it and later ones reuse it.
            if (_blocks == null)
                _blocks = new(UnityEngine.Resources.LoadAll<BlockData>(BLOCKS_RESOURCE_FOLDER_PATH));

            Instance = this;
        }
    }
}
