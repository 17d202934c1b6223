/*
 * Asset describing one resource type: its icon, internal and display names, and starting amount.
 */
using UnityEngine;

namespace JalroNex.Game.Resources
{
    [CreateAssetMenu(fileName = "New Resource", menuName = "Game/Resource")]
    public class ResourceData : ScriptableObject
    {
        public Sprite Icon;
        public string Name;
        public string DisplayName;
        public int StartCount;
    }
}
