/*
 * Orders a unit accepts: walk to a world point or mine a resource.
 */
using JalroNex.Game.Resources;
using UnityEngine;

namespace JalroNex.Game.Units
{
    public interface IUnit
    {
        void MoveTo(Vector2 point);
        void Mine(ResourceBase resource);
    }
}
