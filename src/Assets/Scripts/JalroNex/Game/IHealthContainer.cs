/*
 * Contract for an object with integer health and a change callback.
 */
using System;

namespace JalroNex.Game
{
    public interface IHealthContainer
    {
        int Health { get; set; }
        Action OnHealthChanged { get; set; }
        void HealthChanged();
    }
}
