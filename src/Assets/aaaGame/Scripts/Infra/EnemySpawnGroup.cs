using System;
using UnityEngine;

namespace Assets.aaaGame.Scripts.Infra
{
    /// <summary>
    /// One spawn of the spawner: EnemyAmount enemies at different free spawn points, once the
    /// score reached MinimumScore, walking at the character or, without TargetPope, through it.
    /// </summary>
    [Serializable]
    public class EnemySpawnGroup {
        public GameObject EnemyPrefab;
        public int EnemyAmount = 1;
        public bool TargetPope = true;
        public long MinimumScore;
        public float CoinDropChanceOverride;
        public float PowerupDropChanceOverride;
    }
}
