/*
 * A harvestable world resource with health. Lowering Health to zero or below mines it once, adding
 * a fixed amount of its ResourceData to ResourceManager and showing the mined sprite. After
 * _refillTime seconds a coroutine restores full health and the default sprite. Hits that leave
 * health above zero play a sound, and every health change plays particles.
 */
using JalroNex.Game.Audio;
using NaughtyAttributes;
using System;
using System.Collections;
using UnityEngine;

namespace JalroNex.Game.Resources
{
    [RequireComponent(typeof(Collider2D))]
    public class ResourceBase : MonoBehaviour, IHealthContainer
    {
        [Required]
        [SerializeField]
        private ResourceData _resourceData;

        [SerializeField]
        private int _health = 100;

        [ShowNativeProperty]
        public bool IsAlive { get; private set; } = true;

        [SerializeField]
        private float _refillTime = 60;

        [SerializeField]
        private int _minedResourceAddCount = 50;

        [Required]
        public Sprite ToolSprite;

        public Vector2 MoveOffset;

        [SerializeField]
        private SpriteRenderer _resourceSpriteRenderer;

        [SerializeField]
        private Sprite _minedSprite;

        [SerializeField]
        private AudioClip _hitSound;

        [SerializeField]
        private AudioClip _breakedSound;

        [SerializeField]
        private ParticleSystem _hitParticles;

        private int _initHealth;
        private WaitForSeconds _refillWaitTimer;
        private Sprite _defaultSprite;

        public ResourceData ResourceData
        {
            get => _resourceData;
            private set => _resourceData = value;
        }

        public int Health
        {
            get => _health;
            set
            {
                _health = value;
                HealthChanged();
            }
        }

        public Action OnHealthChanged { get; set; }

        protected virtual void Start()
        {
            // The wait object is built once from _refillTime here, so later changes to that field
            // do not change the delay.
            _refillWaitTimer = new(_refillTime);
            _defaultSprite = _resourceSpriteRenderer.sprite;
            // The start-time health is the value the refill restores, 100 by default.
            _initHealth = _health;
        }

        public virtual void Mined()
        {
            IsAlive = false;
            ResourceManager.AddResources(ResourceData, _minedResourceAddCount);
            _resourceSpriteRenderer.sprite = _minedSprite;
            StartCoroutine(RefillProcess());
            AudioManager.Play(_breakedSound);
        }

        public virtual void HealthChanged()
        {
            // IsAlive prevents mining twice while health stays at or below zero during the refill
            // wait.
            if (Health <= 0 && IsAlive)
            {
                Mined();
                Debug.Log("Resource " + _resourceData.Name + " mined");
            }
            else if (Health > 0)
                AudioManager.Play(_hitSound);

            _hitParticles.Play();
        }

        private IEnumerator RefillProcess()
        {
            yield return _refillWaitTimer;

            IsAlive = true;
            // Writing the field, not Health, restores health without calling HealthChanged, so no
            // sound or particles play on refill.
            _health = _initHealth;
            _resourceSpriteRenderer.sprite = _defaultSprite;
        }
    }
}
