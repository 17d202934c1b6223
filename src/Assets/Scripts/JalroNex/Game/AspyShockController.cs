/*
 * Lets any code fire the Shock trigger on the last awakened instance's Animator through PlayAnim,
 * which throws if no instance has woken yet.
 */
using UnityEngine;

namespace JalroNex.Game
{
    [RequireComponent(typeof(Animator))]
    public class AspyShockController : MonoBehaviour
    {
        private static readonly int _shock_AnimName = Animator.StringToHash("Shock");

        public static AspyShockController Instance { get; private set; }

        private Animator _animator;

        private void Awake()
        {
            Instance = this;
            _animator = GetComponent<Animator>();
        }

        public static void PlayAnim()
        {
            Instance._animator.SetTrigger(_shock_AnimName);
        }
    }
}
