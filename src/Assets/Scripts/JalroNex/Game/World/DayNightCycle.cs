/*
 * Toggles the static WorldTime between Day and Night once the current phase's length builds up in
 * _timer, and announces each switch through WorldTimeChanged.
 */
using System;
using UnityEngine;

namespace JalroNex.Game.World
{
    /// <summary>
    /// Runs ahead of default-order scripts, so Instance and WorldTime exist before their Awake and
    /// OnEnable use them.
    /// </summary>
    [DefaultExecutionOrder(-9999)]
    public class DayNightCycle : MonoBehaviour
    {
        [SerializeField] private float _dayLength = 120f;
        [SerializeField] private float _nightLength = 60f;

        private float _timer;

        public static DayNightCycle Instance { get; private set; }
        public static WorldTime WorldTime { get; private set; }

        public event Action<WorldTime> WorldTimeChanged;

        private void Awake()
        {
            Instance = this;
            WorldTime = WorldTime.Day;
        }

        private void Update()
        {
            _timer += Time.deltaTime;
            var length = WorldTime == WorldTime.Day ? _dayLength : _nightLength;
            if (_timer < length) return;

            // Subtracting keeps the overshoot: with a 60 s day, a timer of 60.02 starts night at
            // 0.02. At most one switch happens per frame.
            _timer -= length;
            WorldTime = WorldTime == WorldTime.Day ? WorldTime.Night : WorldTime.Day;
            WorldTimeChanged?.Invoke(WorldTime);
        }
    }
}
