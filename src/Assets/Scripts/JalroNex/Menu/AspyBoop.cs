/*
 * Responds to a left click on a UI image with a short reaction: it swaps in the boop sprite, plays
 * a sound, punches the scale, and plays particles at the cursor. After _time seconds the original
 * sprite returns. Every new click stops the previous coroutine and cancels the running tween, so
 * rapid clicks restart the effect instead of stacking.
 */
using System;
using System.Collections;
using JalroNex.Game.Audio;
using LitMotion;
using LitMotion.Extensions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace JalroNex.Menu
{
    [RequireComponent(typeof(Image))]
    public class AspyBoop : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField] private Sprite _boopSprite;
        [SerializeField] private AudioClip _boopSound;
        [SerializeField] private AudioClip _rareBoopSound;
        [SerializeField] private ParticleSystem _particles;
        /// <summary>
        /// Duration of both the scale punch and the sprite swap, in seconds.
        /// </summary>
        [SerializeField] private float _time;

        private Sprite _initSprite;
        private Image _image;
        private Camera _camera;
        private MotionHandle _motionHandle;
        private float _scaleY;

        private void Start()
        {
            _camera = Camera.main;
            _image = GetComponent<Image>();
            _initSprite = _image.sprite;
            _scaleY = transform.localScale.y;
        }

        private void OnDestroy()
        {
            // Cancels the tween so it no longer drives this transform once the object is
            // destroyed.
            if (_motionHandle.IsValid()) _motionHandle.Cancel();
            StopAllCoroutines();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            // Also drops the pending sprite restore from an earlier click, so the boop sprite
            // stays for a full _time after the latest click.
            StopAllCoroutines();
            StartCoroutine(BoopProcess());
        }

        private IEnumerator BoopProcess()
        {
            if (_motionHandle.IsActive()) _motionHandle.Cancel();
            
            // A roll below 20 on a 0–100 range picks the rare sound, about one click in five.
            AudioManager.Play(Random.Range(0f, 100f) < 20f ? _rareBoopSound : _boopSound);
            _image.sprite = _boopSprite;
            // Punches around the stored scale with strength 0.05, applied to all three scale axes.
            _motionHandle = LMotion.Punch.Create(_scaleY, 0.05f, _time)
                .WithEase(Ease.OutQuad)
                .BindToLocalScaleXYZ(transform);
            
            var dynamicFXPos = _camera.ScreenToWorldPoint(Input.mousePosition);
            // Keeps the particle system's own z, so only its x and y follow the click.
            _particles.transform.position = new Vector3(dynamicFXPos.x, dynamicFXPos.y, _particles.transform.position.z);
            _particles.Play();
            yield return new WaitForSeconds(_time);
            _image.sprite = _initSprite;
        }
    }
}
