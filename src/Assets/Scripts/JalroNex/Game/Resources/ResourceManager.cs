/*
 * Keeps the player's resource counts in a dictionary keyed by each ResourceData asset under the
 * Resources folder "World_Resources", seeded with StartCount. Static add and remove calls change a
 * count and raise OnResourceChanged.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace JalroNex.Game.Resources
{
    /// <summary>
    /// The very early execution order makes Awake set Instance before other scripts' Awake and
    /// OnEnable use it.
    /// </summary>
    [DefaultExecutionOrder(-9999)]
    public class ResourceManager : MonoBehaviour
    {
        private const string RESOURCES_DATA_FOLDER_PATH = "World_Resources";
        public static ResourceManager Instance { get; private set; }
        public Action<ResourceData, int> OnResourceChanged;

        public Dictionary<ResourceData, int> Resources;

        public TMP_SpriteAsset ResourcesTmpSprites;

        private void Awake()
        {
            Resources = new();

            var resourcesData = UnityEngine.Resources.LoadAll<ResourceData>(RESOURCES_DATA_FOLDER_PATH);
            foreach (var d in resourcesData)
                Resources.Add(d, d.StartCount);

            Instance = this;
        }

        public static void AddResources(ResourceData resourceData, int count)
        {
            // Keys come only from the loaded folder; any other ResourceData throws
            // KeyNotFoundException.
            var newCount = Instance.Resources[resourceData] + count;
            Instance.Resources[resourceData] = newCount;
            Instance.OnResourceChanged?.Invoke(resourceData, count);
        }

        public static void RemoveResources(ResourceData resourceData, int count)
        {
            var newCount = Instance.Resources[resourceData] - count;
            Instance.Resources[resourceData] = newCount;
            // The event carries the amount removed as a positive number, with the same sign as in
            // AddResources, not the new total.
            Instance.OnResourceChanged?.Invoke(resourceData, count);
        }

        public static int GetResourcesCount(ResourceData resourceData)
        {
            return Instance.Resources[resourceData];
        }
    }
}
