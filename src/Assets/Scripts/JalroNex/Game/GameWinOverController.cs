/*
 * Shows the game-over popup once no units remain, unless SceneLoading is set. It shows the win
 * popup when day returns for the _nightsToWin-th time with units alive. It subscribes in OnEnable,
 * so UnitManager and DayNightCycle must already be awake.
 */
using JalroNex.Game.UI;
using JalroNex.Game.Units;
using JalroNex.Game.World;
using UnityEngine;

namespace JalroNex.Game
{
    public class GameWinOverController : MonoBehaviour
    {
        [SerializeField] private GameObject _gameOverPanel;
        [SerializeField] private GameObject _winPanel;
        [SerializeField] private int _nightsToWin = 3;

        /// <summary>
        /// Counts changes to Day; the cycle starts at Day, so the first count comes after the first
        /// night.
        /// </summary>
        private int _nightsSurvived;

        public static GameWinOverController Instance { get; private set; }
        public bool SceneLoading { get; set; }

        private void Awake()
        {
            Instance = this;
        }

        private void OnEnable()
        {
            UnitManager.Instance.UnitListChanged += OnUnitListChanged;
            DayNightCycle.Instance.WorldTimeChanged += OnWorldTimeChanged;
        }

        private void OnUnitListChanged()
        {
            if (UnitManager.UnitCount == 0 && !SceneLoading)
                PopupManager.OpenPopup(_gameOverPanel);
        }

        private void OnWorldTimeChanged(WorldTime time)
        {
            if (time != WorldTime.Day) return;

            _nightsSurvived++;
            // Because the test is >=, every later sunrise with units alive opens the win popup
            // again.
            if (_nightsSurvived >= _nightsToWin && UnitManager.UnitCount > 0)
                PopupManager.OpenPopup(_winPanel);
        }
    }
}
