/*
 * Keeps a single, globally reachable registry of live units. Units add themselves on
 * initialization and remove themselves on destruction, and each change raises UnitListChanged. The
 * early execution order lets Instance be assigned before other scripts' Awake or Start use it. The
 * E key reloads the first build scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JalroNex.Game.Units
{
    [DefaultExecutionOrder(-9999)]
    public class UnitManager : MonoBehaviour
    {
        public static UnitManager Instance { get; private set; }
        /// <summary>
        /// Reads Instance's list, so Instance must already be assigned.
        /// </summary>
        public static int UnitCount => Instance._allUnits.Count;

        private List<Unit> _allUnits = new List<Unit>();
        private List<Unit> _selectedUnits = new List<Unit>();

        public event System.Action UnitListChanged;

        private void Awake()
        {
            // The most recently awakened manager replaces any earlier one.
            Instance = this;
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.E))
            {
                SceneManager.LoadScene(0);
                // LoadScene completes only after the current frame, so this flag is set before the
                // new scene starts.
                GameWinOverController.Instance.SceneLoading = true;
            }
        }

        public static void AddUnit(Unit unit)
        {
            Instance._allUnits.Add(unit);
            Instance.UnitListChanged?.Invoke();
        }

        public static void RemoveUnit(Unit unit)
        {
            Instance._allUnits.Remove(unit);
            Instance.UnitListChanged?.Invoke();
        }

        /// <summary>
        /// Returns the live list, so callers must not add or remove units while they enumerate it.
        /// </summary>
        public static IEnumerable<Unit> GetUnits() => Instance._allUnits;
    }
}
