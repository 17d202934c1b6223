/*
 * Holds one placed tile's health and definition. Health is clamped between 0 and the block's
 * durability. Every change refreshes the crack overlay through WorldBlocks and raises the
 * callbacks. When health reaches 0, the block removes itself from the world.
 */
using System;
using UnityEngine;

namespace JalroNex.Game.World
{
    public class WorldBlock : IHealthContainer
    {
        public readonly int MaxHealth;
        public readonly Vector3Int Position;
        public readonly BlockData BlockData;

        public int Health
        {
            get => _health;
            set
            {
                _health = Mathf.Clamp(value, 0, MaxHealth);
                HealthChanged();
            }
        }

        public Action OnHealthChanged { get; set; }
        public Action OnBreaked { get; set; }

        /// <summary>
        /// The constructor replaces this initial value with MaxHealth.
        /// </summary>
        private int _health = 100;

        public WorldBlock(Vector3Int position, BlockData blockData)
        {
            Position = position;
            BlockData = blockData;
            MaxHealth = blockData.Durability;
            _health = MaxHealth;
        }

        public void HealthChanged()
        {
            if (Health <= 0)
                WorldBlocks.BreakBlock(Position);
            WorldBlocks.RefreshBreakState(this);
            OnHealthChanged?.Invoke();
            // OnBreaked is raised on every health change here, as well as once from BreakBlock
            // when the block is removed.
            OnBreaked?.Invoke();
        }
    }
}
