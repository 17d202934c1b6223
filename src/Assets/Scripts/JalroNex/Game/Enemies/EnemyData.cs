/*
 * Per-type enemy settings asset: the Difficulty it first appears from, its prefab, block damage
 * per hit, seconds between hits, and base spawn count.
 */
using UnityEngine;

namespace JalroNex.Game.Enemies
{
    [CreateAssetMenu(fileName = "New Enemy Data", menuName = "Game/Enemy Data")]
    public class EnemyData : ScriptableObject
    {
        public int Difficulty;

        public GameObject Prefab;

        public int Damage = 25;

        public int HitCooldown = 1;

        public int MaxCountInGen = 4;
    }
}
