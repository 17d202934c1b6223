/*
 * Spawns enemies each time DayNightCycle turns to night, choosing every loaded EnemyData type
 * whose Difficulty has been reached. Each night raises both the difficulty level and a bonus added
 * to every type's count. Spawn points are drawn without repeats until all are used, then refilled,
 * and each enemy is given its point so it can return there.
 */
using JalroNex.Game.World;
using System.Collections.Generic;
using UnityEngine;

namespace JalroNex.Game.Enemies
{
    public class EnemySpawner : MonoBehaviour
    {
        private const string ENEMIES_FOLDER_PATH = "Enemies";
        public static EnemySpawner Instance { get; private set; }

        public Transform[] SpawnPoints;

        private static EnemyData[] _enemyDatas;

        private int _difficulty;
        private int _enemySpawnDifficulty;

        private void Start()
        {
            if (_enemyDatas == null)
                _enemyDatas = UnityEngine.Resources.LoadAll<EnemyData>(ENEMIES_FOLDER_PATH);

            Instance = this;
        }

        private void OnEnable()
        {
            DayNightCycle.Instance.WorldTimeChanged += OnWorldTimeChanged;
        }

        private void OnWorldTimeChanged(WorldTime time)
        {
            if (time == WorldTime.Night)
                Spawn();
        }

        private void Spawn()
        {
            _difficulty++;

            List<Transform> points = new(SpawnPoints);

            for (int i = 0; i < _enemyDatas.Length; i++)
            {
                EnemyData data = _enemyDatas[i];

                if (_difficulty >= data.Difficulty)
                {
                    // On the first night _difficulty is 1 and the bonus is 0, so a type with
                    // Difficulty 1 and MaxCountInGen 4 spawns 4; on the second night it spawns 5.
                    int countInGen = data.MaxCountInGen + _enemySpawnDifficulty;
                    Debug.Log($"\nСпавним врага: {data.name} в количестве: {countInGen}\n Максимум может заспавнится: {countInGen}\n Сложность: {_difficulty}");
                    for (int j = 0; j < countInGen; j++)
                    {
                        if (points.Count == 0)
                            points.AddRange(SpawnPoints);

                        int index = Random.Range(0, points.Count);
                        Transform point = points[index];
                        // A random offset within one unit spreads the enemies around the chosen
                        // point.
                        Instantiate(data.Prefab, (Vector2)point.position + Random.insideUnitCircle, Quaternion.identity).GetComponent<Enemy>().Spawn = point;
                        points.RemoveAt(index);
                    }
                }
            }

            _enemySpawnDifficulty++;
        }
    }
}
