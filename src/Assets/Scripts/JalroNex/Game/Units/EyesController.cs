/*
 * Plays a random blink on a sprite renderer and keeps the eyes shut through the whole night. A
 * single countdown alternates between two phases: a random open interval, then a short closed
 * interval of _closedEyesTime. While it is night the countdown pauses and the closed sprite is
 * forced on every frame.
 */
using JalroNex.Game.World;
using UnityEngine;

namespace JalroNex.Game.Units
{
    public class EyesController : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer _eyeRenderer;
        [SerializeField] private Sprite _openEyeSprite;
        [SerializeField] private Sprite _closedEyeSprite;
        [SerializeField] private float _closedEyesTime = 0.2f;
        [SerializeField] private float _minRandomTime = 1f;
        /// <summary>
        /// Open intervals are drawn from _minRandomTime up to _maxRandomTime seconds.
        /// </summary>
        [SerializeField] private float _maxRandomTime = 5f;
        
        private float _timer;
        /// <summary>
        /// Tells which phase the countdown is timing: false means an open interval, true means a
        /// closed blink.
        /// </summary>
        private bool _isBlinking = false;

        private void Start()
        {
            SetNextBlinkTime();
        }

        private void Update()
        {
            if (DayNightCycle.WorldTime == WorldTime.Night)
            {
                _eyeRenderer.sprite = _closedEyeSprite;
                // Returns before the timer is touched, so the countdown resumes where it stopped
                // once night ends.
                return;
            }
            
            _timer -= Time.deltaTime;
            if (_timer <= 0f)
            {
                if (!_isBlinking)
                {
                    _eyeRenderer.sprite = _closedEyeSprite;
                    _isBlinking = true;
                    _timer = _closedEyesTime;
                }
                else
                {
                    _eyeRenderer.sprite = _openEyeSprite;
                    _isBlinking = false;
                    // After the eyes reopen, a new random open interval starts. Example: with the
                    // defaults, the eyes stay open for 1 to 5 seconds, then close for 0.2 seconds.
                    SetNextBlinkTime();
                }
            }
        }

        private void SetNextBlinkTime()
        {
            _timer = Random.Range(_minRandomTime, _maxRandomTime);
        }
    }
}
