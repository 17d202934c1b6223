/*
 * Controls one worker unit with a NavMeshAgent and an Animator: it moves to points, mines
 * resources on a timer and sleeps at night. Initialize registers the unit with UnitManager, and
 * OnDestroy unregisters it. Every Update reads the global day/night state: at night it halts the
 * agent, cancels mining and shows the sleep marker. It then turns the sprite toward the direction
 * of travel and drives the Walk animator flag. The Health and Selected setters fire change hooks;
 * the Selected hook toggles the selection marker.
 */
using System;
using System.Collections;
using JalroNex.Game.Resources;
using JalroNex.Game.World;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.AI;

namespace JalroNex.Game.Units
{
    [RequireComponent(typeof(NavMeshAgent), typeof(Animator))]
    public class Unit : MonoBehaviour, IUnit, IHealthContainer
    {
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

        [ShowNativeProperty]
        public bool Selected
        {
            get => _selected;
            set
            {
                _selected = value;
                SelectedChanged();
            }
        }
        [ShowNativeProperty]
        public bool IsBusy { get; set; }
        /// <summary>
        /// Set by SetUnitActive to the opposite of the active flag.
        /// </summary>
        public bool IsCaught { get; set; }
        [ShowNativeProperty]
        public bool IsMoving { get; private set; }

        private int _health;
        private bool _selected;
        
        [SerializeField] private SpriteRenderer _selectionMarker;
        [SerializeField] private GameObject _sleepZzz;
        [SerializeField] private Tool _tool;
        
        private NavMeshAgent _agent;
        private Animator _animator;
        /// <summary>
        /// Holds the most recent mining coroutine so that SetNotBusy can stop it.
        /// </summary>
        private Coroutine _mineCoroutine;
        private WaitForSeconds _mineDamageInterval;
        /// <summary>
        /// The facing at spawn; Update and MineProcess flip the unit by negating this value.
        /// </summary>
        private float _initialScaleX;
        private bool _initialized;
        
        private static readonly int _walk_AnimName = Animator.StringToHash("Walk");

        private void Start()
        {
            Initialize();
        }

        public void Initialize()
        {
            // Start and outside callers may both call Initialize, and this guard keeps the unit
            // from being added to UnitManager twice.
            if (_initialized) return;
            _agent = GetComponent<NavMeshAgent>();
            _animator = GetComponent<Animator>();
            _sleepZzz.SetActive(false);
            _initialScaleX = transform.localScale.x;
            _mineDamageInterval = new WaitForSeconds(0.65f);
            UnitManager.AddUnit(this);
            _initialized = true;
        }

        private void OnDestroy()
        {
            UnitManager.RemoveUnit(this);
            Debug.Log("Маречка была удалена");
        }

        private void Update()
        {
            var isNight = DayNightCycle.WorldTime == WorldTime.Night;
            _sleepZzz.SetActive(isNight);
            if (isNight) SetNotBusy();
            // Pins the destination to the current spot at night, so the unit does not resume its
            // old path in the morning.
            _agent.isStopped = isNight;
            if (_agent.isStopped) _agent.SetDestination(transform.position);
            
            // A speed above 0.1 (squared magnitude 0.01) counts as moving.
            IsMoving = _agent.velocity.sqrMagnitude > 0.01f;
            if (IsMoving)
            {
                // Moving right gives the negated initial scale. Example: with an initial scale x
                // of 1, the unit gets -1 when moving right and 1 otherwise. Busy units keep the
                // facing that MineProcess set.
                var scaleX = _agent.desiredVelocity.x > 0 ? -_initialScaleX : _initialScaleX;
                if (scaleX != 0 && !IsBusy)
                    transform.localScale = new Vector2(scaleX, transform.localScale.y);
            }

            _animator.SetBool(_walk_AnimName, IsMoving);
        }

        public void SetUnitActive(bool value)
        {
            // Disabling both the agent and this component stops movement and the nightly Update
            // logic together.
            _agent.enabled = value;
            enabled = value;
            IsCaught = !value;
            if (IsCaught) AspyShockController.PlayAnim();
        }

        public void MoveTo(Vector2 point)
        {
            _agent.SetDestination(new Vector3(point.x, point.y, transform.position.z));
            // Stops any running mining coroutine, so a move order always cancels mining.
            SetNotBusy();
        }

        public virtual void Mine(ResourceBase resource)
        {
            if (!resource.IsAlive) return;
            var resourcePos = (Vector2)resource.transform.position;
            // The unit stands on its own side of the resource. Example: a resource at (5,0) with
            // MoveOffset (1,0.5) gives a target of (6,-0.5) for a unit at x=8, and (4,-0.5) for a
            // unit at x=2.
            var moveToPos = resourcePos.x < transform.position.x
                ? resourcePos - new Vector2(-resource.MoveOffset.x, resource.MoveOffset.y)
                : resourcePos - new Vector2(resource.MoveOffset.x, resource.MoveOffset.y);
            MoveTo(moveToPos);
            // MoveTo runs first because it stops the stored coroutine; starting the new coroutine
            // before it would cancel the new one at once.
            _mineCoroutine = StartCoroutine(MineProcess(resource, moveToPos));
        }

        protected virtual IEnumerator MineProcess(ResourceBase resource, Vector2 moveToPos)
        {
            _tool.SetAnimSpeed(1.5384616f);
            // Stays suspended until the unit is within 0.2 units of the target, or until
            // SetNotBusy stops the coroutine.
            yield return new WaitUntil(()=> Vector2.Distance(transform.position, moveToPos) < 0.2f);
            IsBusy = true;
            _tool.SetEnabled(true);
            _tool.SetSprite(resource.ToolSprite);
            // Faces the resource; IsBusy is already set, so Update will not flip the unit back
            // while it works.
            var scaleX = transform.position.x < resource.transform.position.x ? -_initialScaleX : _initialScaleX;
            if (scaleX != 0)
                transform.localScale = new Vector2(scaleX, transform.localScale.y);
            // Waits before each hit, so the first 10 damage lands 0.65 seconds after arrival. The
            // loop stops once the resource is dead or IsBusy is cleared.
            do
            {
                yield return _mineDamageInterval;
                resource.Health -= 10;
            } while (resource.IsAlive && IsBusy);
            IsBusy = false;
            _tool.SetEnabled(false);
        }

        private void SetNotBusy()
        {
            if (_mineCoroutine != null) StopCoroutine(_mineCoroutine);
            _tool.SetEnabled(false);
            IsBusy = false;
        }

        public void HealthChanged()
        {
            OnHealthChanged?.Invoke();
        }

        private void SelectedChanged()
        {
            _selectionMarker.enabled = _selected;
        }
    }
}
