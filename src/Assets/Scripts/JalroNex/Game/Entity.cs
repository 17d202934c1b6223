/*
 * Declares an empty MonoBehaviour type with no fields or methods.
 */
using UnityEngine;

namespace JalroNex.Game
{
    public class Entity : MonoBehaviour
    {
    }
}
