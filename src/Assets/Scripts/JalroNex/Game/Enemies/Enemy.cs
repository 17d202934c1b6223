/*
 * Drives one enemy. Outside day it walks straight toward the nearest uncaught Unit, damages block
 * tiles it touches on a cooldown, and grabs a Unit in reach when the line to it is clear. While
 * carrying, it steers with the NavMeshAgent back to its Spawn point at half speed and removes
 * itself and the Unit on arrival. By day it drops any carried Unit, runs to Spawn at four times
 * its start speed, and is destroyed on reaching it or after 15 seconds of daylight. OnDestroy
 * frees a carried Unit.
 */
using JalroNex.Game.Audio;
using JalroNex.Game.Units;
using JalroNex.Game.World;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Tilemaps;

namespace JalroNex.Game.Enemies
{
    [RequireComponent(typeof(NavMeshAgent)), RequireComponent(typeof(Animator)), RequireComponent(typeof(AudioSource))]
    public class Enemy : MonoBehaviour, IHealthContainer
    {
        private const string UNIT_TAG = "Unit";
        private static readonly int _walkBoolAnim = Animator.StringToHash("Walk");
        private static readonly int _withMareAnim = Animator.StringToHash("WithMare");
        private static readonly int _hittingAnim = Animator.StringToHash("Hitting");

        [SerializeField]
        private float _speed = 3.5f;

        private float _startSpeed;

        [SerializeField]
        private EnemyData _enemyData;

        [SerializeField]
        private float _rayDistance = 1f;

        [SerializeField]
        private Transform _marePos;

        [SerializeField]
        private SpriteRenderer _hammer;

        [SerializeField]
        private SpriteRenderer _goofyAhhCircle;

        [SerializeField]
        private AudioClip _goofyAhhSound;

        [SerializeField]
        private LayerMask _rayLayerMask;
        private int _health = 100;

        private NavMeshAgent _agent;
        private Animator _animator;
        private AudioSource _audioSource;
        private Vector3 _gotoPosition;
        private float _initialScaleX;
        private float _hitCooldownTime;
        private float _despawnTime;

        /// <summary>
        /// The setter pushes the value to the NavMeshAgent, so it must not be set before Start has
        /// fetched _agent.
        /// </summary>
        public float Speed
        {
            get { return _speed; }
            set
            {
                _speed = value;
                _agent.speed = _speed;
            }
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

        public EnemyData EnemyData
        {
            get => _enemyData;
            private set => _enemyData = value;
        }

        public Action OnHealthChanged { get; set; }
        public bool IsMoving { get; private set; }
        public bool IsBusy { get; private set; }
        public bool IsWithMare { get; private set; }
        public Unit MareInHands { get; private set; }
        public Transform Spawn { get; set; }

        private void Start()
        {
            _animator = GetComponent<Animator>();
            _agent = GetComponent<NavMeshAgent>();
            _audioSource = GetComponent<AudioSource>();
            _goofyAhhCircle.gameObject.SetActive(false);

            _initialScaleX = transform.localScale.x;
            // Base for the speed multipliers below: with 3.5 the day run uses 14 and carrying uses
            // 1.75.
            _startSpeed = _speed;
        }

        private void Update()
        {
            Flip();

            if (DayNightCycle.WorldTime == WorldTime.Day)
            {
                // Counts only daytime seconds; after 15 of them the enemy is removed even if it
                // never reaches Spawn.
                if (_despawnTime >= 15)
                {
                    _despawnTime = 0;
                    Destroy(gameObject);

                    return;
                }

                // A Unit still held when day starts is unparented, reactivated, straightened and
                // sent toward the world origin.
                if (IsWithMare)
                {
                    IsWithMare = false;
                    MareInHands.transform.SetParent(null);
                    MareInHands.SetUnitActive(true);
                    MareInHands.transform.rotation = Quaternion.identity;
                    MareInHands.MoveTo(Vector2.zero);
                }

                _agent.SetDestination(Spawn.position);

                _gotoPosition = Spawn.position;
                _animator.speed = 4f;

                _animator.SetBool(_withMareAnim, false);
                _animator.SetBool(_hittingAnim, false);
                _animator.SetBool(_walkBoolAnim, true);

                Speed = _startSpeed * 4f;

                if (!_audioSource.isPlaying)
                    _audioSource.Play();

                // Coming within 0.3 units of Spawn removes the enemy at once, before the 15-second
                // limit.
                if (Vector2.Distance(transform.position, Spawn.position) < 0.3f)
                        Destroy(gameObject);

                _despawnTime += Time.deltaTime;
            }
            else
            {
                if (IsWithMare)
                {
                    _animator.SetBool(_hittingAnim, false);
                    _hammer.enabled = false;
                }

                // The cooldown accumulates every non-day frame, including while carrying, and
                // CheckCollide resets it after a block hit.
                _hitCooldownTime += Time.deltaTime;
                Move();
                CheckCollide();
            }
        }

        private void OnDestroy()
        {
            // Clearing IsCaught lets GetClosestUnit and other enemies target this Unit again.
            if (IsWithMare)
            {
                MareInHands.transform.parent = null;
                MareInHands.transform.rotation = Quaternion.identity;
                MareInHands.SetUnitActive(true);
                MareInHands.IsCaught = false;
                MareInHands = null;
                IsWithMare = false;
            }
        }

        private void CheckCollide()
        {
            if (IsWithMare)
                return;

            // A zero-direction circle cast of radius 1 returns every collider overlapping that
            // circle around the enemy.
            RaycastHit2D[] hits = Physics2D.CircleCastAll(transform.position, 1f, Vector2.zero);

            foreach (var hit in hits)
            {
                if(hit.collider != null)
                {
                    if (hit.collider.gameObject.CompareTag(UNIT_TAG))
                    {
                        Vector2 direction = ((Vector2)hit.collider.transform.position - (Vector2)transform.position).normalized;

                        // Line-of-sight check: if the first collider on the masked layers within
                        // _rayDistance is not tagged Unit, the grab is skipped.
                        RaycastHit2D ray = Physics2D.Raycast(transform.position, direction, _rayDistance, _rayLayerMask);

                        if (ray.collider != null && ray.collider.gameObject.CompareTag(UNIT_TAG))
                        {
                            Unit unit = hit.collider.gameObject.GetComponent<Unit>();
                            // A Unit already held by another enemy is passed over and the loop
                            // moves on to the next hit.
                            if (!unit.IsCaught)
                            {
                                unit.SetUnitActive(false);

                                IsWithMare = true;
                                MareInHands = unit;
                                unit.transform.SetParent(_marePos);
                                unit.transform.localPosition = Vector2.zero;
                                unit.IsCaught = true;

                                StartCoroutine(GoofyCircleProcess());

                                AudioManager.Play(_goofyAhhSound);
                                return;
                            }
                        }
                        else
                        { 
                            Debug.Log("Была попытка забрать маречку сквозь блоки лууул");
                        }
                    }

                    // Tile hits damage the block at the hit point once per HitCooldown seconds;
                    // with Damage 25 and HitCooldown 1 that is 25 health per second of contact.
                    if (hit.collider is TilemapCollider2D)
                    {
                        if (_hitCooldownTime >= EnemyData.HitCooldown)
                        {
                            var block = WorldBlocks.GetBlockSafe(hit.point);
                            if (block != null)
                            {
                                block.Health -= EnemyData.Damage;
                                _hitCooldownTime = 0;
                            }
                        }

                        _animator.SetBool(_hittingAnim, true);
                        _hammer.enabled = true;
                        // Returning stops later hits in the array from switching the hitting pose
                        // off again.
                        return;
                    }
                    else
                    {
                        // This runs for every non-tile hit, so when several colliders overlap, the
                        // final pose depends on their order in the array.
                        _animator.SetBool(_hittingAnim, false);
                        _hammer.enabled = false;
                    }
                }
            }
        }

        private void Move()
        {
            if (!IsWithMare)
            {
                // Without a carried Unit the enemy slides straight at the target at a fixed 3.5
                // units per second, bypassing the NavMeshAgent and Speed.
                Unit unit = GetClosestUnit();

                if (unit == null)
                {
                    IsMoving = false;
                    return;
                }

                transform.position = Vector2.MoveTowards(transform.position, unit.transform.position, 3.5f * Time.deltaTime);

                _gotoPosition = unit.transform.position;

                IsMoving = true;
            }
            else
            {
                _agent.SetDestination(Spawn.position);

                _gotoPosition = Spawn.position;
                Speed = _startSpeed / 2;

                // Within 0.2 units of Spawn, the enemy and the carried Unit's object are both
                // destroyed.
                if (Vector2.Distance(transform.position, _gotoPosition) < 0.2f)
                {
                    Destroy(gameObject);
                    Destroy(MareInHands.gameObject);
                }
            }

            _animator.SetBool(_walkBoolAnim, IsMoving);
            _animator.SetBool(_withMareAnim, IsWithMare);
        }

        private void Flip()
        {
            // Speed above 0.1 units per second (0.01 squared) counts as moving; Move may overwrite
            // this later in the same frame.
            IsMoving = _agent.velocity.sqrMagnitude > 0.01f;

            if (!IsBusy)
            {
                float directionX = _gotoPosition.x - transform.position.x;
                Vector3 scale = transform.localScale;

                // Facing follows the target's side, not the velocity: a target to the right uses
                // the negated initial x scale, one to the left uses the initial scale, and within
                // 0.01 the facing is kept.
                if (directionX > 0.01f)
                    transform.localScale = new(-_initialScaleX, scale.y, scale.z);
                else if (directionX < -0.01f)
                    transform.localScale = new(_initialScaleX, scale.y, scale.z);
            }
        }

        public void HealthChanged()
        {
        }

        private Unit GetClosestUnit()
        {
            // Sorts all units by distance and returns the nearest uncaught one, or null when every
            // Unit is caught or none exist.
            return UnitManager.GetUnits()
            .OrderBy(unit => Vector2.Distance(transform.position, unit.transform.position))
            .FirstOrDefault(unit => !unit.IsCaught);
        }

        private IEnumerator GoofyCircleProcess()
        {
            var blinkTime = new WaitForSeconds(0.5f);
            _goofyAhhCircle.gameObject.SetActive(true);
            // Five on-off cycles of 0.5 seconds each make the circle blink for 5 seconds before it
            // is hidden.
            for (int i = 0; i < 5; i++)
            {
                _goofyAhhCircle.enabled = true;
                yield return blinkTime;
                _goofyAhhCircle.enabled = false;
                yield return blinkTime;
            }
            _goofyAhhCircle.gameObject.SetActive(false);
        }
    }
}
