/*
 * Keeps the last awakened AudioManager in a static Instance and plays one-shot clips through its
 * AudioSource, so Play works only after Awake has run.
 */
using UnityEngine;

namespace JalroNex.Game.Audio
{
    [RequireComponent(typeof(AudioSource))]
    public class AudioManager : MonoBehaviour
    {
        public static AudioManager Instance { get; private set; }

        private AudioSource _audioSource;

        private void Awake()
        {
            Instance = this;
            _audioSource = GetComponent<AudioSource>();
        }

        public static void Play(AudioClip clip)
        {
            Instance._audioSource.PlayOneShot(clip);
        }
    }
}
