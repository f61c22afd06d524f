/*
 * Runs one round, from creating the character to game over. LoadStateTasks clears anything left
 * from an earlier round and creates the character. OnStateEnabledTasks starts the spawner
 * coroutine, and Update drops the kill streak after a quiet spell and moves to the result state
 * once the character is dead. Enemies and pick-ups come from the object pool and are kept in one
 * list so ClearRound can return them. Enemies report back through enemyKilled and enemyUnspawned,
 * which keep the live count that picks the spawn cooldown.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.aaaGame.Scripts.Core;
using Assets.aaaGame.Scripts.Core.Powerups;
using Assets.aaaGame.Scripts.GUI;
using Assets.aaaGame.States;
using Assets.BrateVex.Scripts.Extension;
using Assets.BrateVex.Scripts.Infra;
using UnityEngine;

namespace Assets.aaaGame.Scripts.States
{
    /// <summary>
    /// A round: the character, the enemy spawner, the score with its kill streak, the drops, pause
    /// and game over.
    /// </summary>
    public class InGameState : PopeGameState
    {
        /// <summary>
        /// Indexes here line up with _spawnPointFreeTime, and their order matters: an enemy that
        /// does not target the character heads for the point three places along.
        /// </summary>
        public Transform[] SpawnPoints;
        public GameObject PauseGUIPrefab;

        public long Score { get; private set; }
        public int EnemyKillStreak { get; private set; }

        /// <summary>
        /// _spawnedEnemies counts every enemy of the round and feeds the cooldown decrease and
        /// score bonus; _enemiesAlive goes down in enemyKilled and enemyUnspawned.
        /// </summary>
        private int _spawnedEnemies;
        private int _enemiesAlive;
        private float _lastKillTime;
        /// <summary>
        /// For each spawn point, the Time.time from which it may spawn again.
        /// </summary>
        private float[] _spawnPointFreeTime;
        private bool _gameOver;
        private GameObject _pausePanel;
        private readonly List<GameObject> _spawnedObjects = new List<GameObject>();

        public override IEnumerator LoadStateTasks(Future future)
        {
            // A restart skips OnStateDisabledTasks, so the previous round is cleared here too.
            ClearRound();

            var game = Game.Instance;
            game.CurrentCharacterPrefab = game.GameConfiguration.DefaultCharacterPrefab;
            game.CurrentCharacterController = Instantiate(game.CurrentCharacterPrefab).GetComponent<PopeCharacterController>();

            // A negative rank skips the power-up, and the rank indexes BonusPerRank; if several
            // power-ups match, the last in the list sets the bonus.
            foreach (var powerup in game.ProductsConfiguration.PowerupObjects)
            {
                if (powerup.CurrentPowerupKind == PowerupObject.PowerupKind.ShakeDeviceChargeFaster && powerup.CurrentPowerupRank >= 0)
                {
                    game.CurrentCharacterController.Censer.CurrentShakePowerupBonus = powerup.BonusPerRank[powerup.CurrentPowerupRank];
                }
            }
            yield break;
        }

        public override IEnumerator OnStateEnabledTasks()
        {
            // The tutorial pauses time, which holds the spawner until it is closed.
            if (!Game.Instance.CurrentPlayerData.TutorialComplete)
            {
                ShowModalWindow(typeof(TutorialModalGUI));
            }
            StartCoroutine(SpawnEnemiesCoRoutine());
            yield break;
        }

        public override IEnumerator OnStateDisabledTasks(bool isRestart)
        {
            ClearRound();
            yield break;
        }

        public override void Reset()
        {
            Score = 0;
            EnemyKillStreak = 0;
            _spawnedEnemies = 0;
            _enemiesAlive = 0;
            _gameOver = false;
            // The new array is all zeros, so every spawn point is free at once; SpawnEnemyGroup
            // reads it.
            _spawnPointFreeTime = new float[SpawnPoints.Length];
        }

        public void Update()
        {
            var game = Game.Instance;
            // Example: with ComboTimeout 2 and the last kill at 10.0, the streak holds through
            // 12.0 and drops on the first frame after.
            if (EnemyKillStreak > 0 && Time.time > _lastKillTime + game.GameConfiguration.ComboTimeout)
            {
                EnemyKillStreak = 0;
            }

            // _gameOver makes the ending run once, although IsDead stays true on every later
            // frame.
            if (_gameOver || !game.CurrentCharacterController || !game.CurrentCharacterController.IsDead)
            {
                return;
            }
            _gameOver = true;
            InGameGUI.DisablePauseButton();
            // The score is checked and the data saved before leaving the state.
            game.CheckScore(Score);
            game.CurrentPlayerData.SaveData();
            GameStateMachine.Instance.ChangeState(typeof(GameResultState));
        }

        /// <summary>
        /// The streak multiplies the reward, at least by 1.
        /// </summary>
        public int GetCurrentComboMultiplier()
        {
            return Mathf.Max(1, EnemyKillStreak);
        }

        public void enemyKilled(long scoreReward)
        {
            // The streak rises before the multiplier is read, so the first kill counts once and
            // the third within the timeout counts three times: a reward of 10 adds 30.
            EnemyKillStreak++;
            _lastKillTime = Time.time;
            // Matches the increment in SpawnEnemyGroup; the spawner reads this count to choose its
            // cooldown.
            _enemiesAlive--;
            Score += scoreReward * GetCurrentComboMultiplier();
        }

        public void enemyUnspawned()
        {
            _enemiesAlive--;
        }

        public void spawnCoin(Vector3 position)
        {
            TrackSpawned(ObjectPoolController.Instantiate(Game.Instance.GameConfiguration.DefaultCoinPrefab, position, Quaternion.identity));
        }

        public void triggerCoin(int coins)
        {
            Game.Instance.CurrentPlayerData.Coins += coins;
        }

        /// <summary>
        /// Drops a random owned power-up that has a pick-up; with none, nothing drops.
        /// </summary>
        public void spawnRandomPowerup(Vector3 position)
        {
            // Only power-ups with a rank of at least 0 that are enabled, instantiable and have a
            // prefab can drop.
            var powerups = Game.Instance.ProductsConfiguration.PowerupObjects.Where(p => p.CurrentPowerupRank >= 0 && p.EnabledInGame && p.Instantiable && p.Prefab != null).ToArray();
            if (powerups.Length == 0)
            {
                return;
            }
            // Random.Range with ints excludes the top value, so each candidate is equally likely.
            var powerup = powerups[Random.Range(0, powerups.Length)];
            var pickup = ObjectPoolController.Instantiate(powerup.Prefab, position, Quaternion.identity).GetComponent<PowerupPickup>();
            pickup.PowerupObject = powerup;
            if (powerup.PowerupSpawnParticle)
            {
                pickup.SpawnParticle(powerup.PowerupSpawnParticle);
            }
            TrackSpawned(pickup.gameObject);
        }

        public void pauseGame()
        {
            // No pausing once the character is dead, as the round is ending.
            if (Game.Instance.CurrentCharacterController.IsDead)
            {
                return;
            }
            // A second press closes the panel, so the same call both pauses and resumes.
            if (_pausePanel)
            {
                ClosePausePanel();
                return;
            }
            _pausePanel = InstantiatePanel(PauseGUIPrefab);
            // The pause panel goes to the back; the pause button stays clickable to resume.
            InGameGUI.SendPauseButtonToFront();
        }

        public void restartGame()
        {
            // The pause panel goes before the restart, which then clears the round through
            // LoadStateTasks.
            ClosePausePanel();
            GameStateMachine.Instance.RestartState();
        }

        private void ClosePausePanel()
        {
            if (_pausePanel)
            {
                RemovePanel(_pausePanel);
            }
            // Nulled even when the panel is already gone, so the next pauseGame opens a new one.
            _pausePanel = null;
        }

        private IEnumerator SpawnEnemiesCoRoutine()
        {
            var configuration = Game.Instance.GameConfiguration;
            yield return new WaitForSeconds(configuration.TimeToStartSpawningEnemies);
            while (true)
            {
                // Taken before the spawn, so the cooldown runs from the spawn's start.
                var lastSpawnTime = Time.time;
                SpawnEnemyGroup();
                // Example: a base of 3 with a decrease of 1 for the spawns so far gives 2 seconds
                // while any enemy lives.
                var cooldown = configuration.BaseEnemySpawnCooldown - Game.Instance.GetCurrentEnemySpawnDecrease(_spawnedEnemies);
                // Checked every frame, so the shorter cooldown applies as soon as no enemy is alive;
                // at least one frame passes, as the cooldown reaches zero with enough spawns.
                do
                {
                    yield return null;
                }
                while (Time.time < lastSpawnTime + (_enemiesAlive > 0 ? cooldown : configuration.NoEnemySpawnCooldown));
            }
        }

        /// <summary>
        /// Spawns a random group the score has reached, each enemy at a different free spawn point,
        /// which then rests for EnemySpawnPointCooldown.
        /// </summary>
        private void SpawnEnemyGroup()
        {
            var game = Game.Instance;
            var configuration = game.GameConfiguration;
            // While the score has reached no group, this turn spawns nothing and the cooldown
            // still runs.
            var groups = configuration.SpawnGroups.Where(g => Score >= g.MinimumScore).ToArray();
            if (groups.Length == 0)
            {
                return;
            }
            var group = groups[Random.Range(0, groups.Length)];
            // Read once, so every enemy of the group walks to where the character stood at the
            // spawn.
            var characterPosition = game.CurrentCharacterController.transform.position;
            // Resting points are skipped and the rest are shuffled by random keys; with fewer free
            // points than EnemyAmount, only that many enemies spawn.
            var freePoints = Enumerable.Range(0, SpawnPoints.Length).Where(i => Time.time >= _spawnPointFreeTime[i]).OrderBy(i => Random.Range(0f, 1f)).Take(group.EnemyAmount).ToArray();
            foreach (var i in freePoints)
            {
                _spawnPointFreeTime[i] = Time.time + configuration.EnemySpawnPointCooldown;
                var position = SpawnPoints[i].position;
                var enemy = ObjectPoolController.Instantiate(group.EnemyPrefab, position, Quaternion.identity).GetComponent<BaseEnemy>();
                var fluctuation = Random.Range(-configuration.EnemyWalkSpeedMaxFluctuation, configuration.EnemyWalkSpeedMaxFluctuation);
                // Example: walk speed 2, fluctuation 0.3 and speed bonus 0.5 give 2.8, cut to 2.5
                // when that is the maximum.
                enemy.WalkSpeed = Mathf.Min(configuration.MaxEnemyWalkSpeed, configuration.EnemyWalkSpeed + fluctuation + game.GetCurrentEnemySpeedBonus(Score));
                // The bonus takes the count before this enemy, so later enemies of one group may
                // be worth more.
                enemy.ScoreReward = configuration.BaseScorePerEnemy + game.GetCurrentEnemyScoreBonus(_spawnedEnemies);
                enemy.BaseEnemySpawnGroup = group;
                enemy.CoinDropChanceOverride = group.CoinDropChanceOverride;
                enemy.PowerupDropChanceOverride = group.PowerupDropChanceOverride;
                // Not targetting the character, it walks past it to a spawn point three places on and unspawns there.
                enemy.SetTargetPosition(group.TargetPope ? characterPosition : SpawnPoints[(i + 3) % SpawnPoints.Length].position, group.TargetPope);
                _spawnedEnemies++;
                _enemiesAlive++;
                TrackSpawned(enemy.gameObject);
            }
        }

        private void TrackSpawned(GameObject spawned)
        {
            // Objects already back in the pool are dropped from the list.
            _spawnedObjects.RemoveAll(o => !o || !o.activeSelf);
            _spawnedObjects.Add(spawned);
        }

        /// <summary>
        /// Stops the spawner, returns what it spawned to the pool and destroys the character.
        /// </summary>
        private void ClearRound()
        {
            // Stops the spawner coroutine, so no enemy appears after the clear.
            StopAllCoroutines();
            foreach (var spawned in _spawnedObjects)
            {
                // Inactive objects are already back in the pool and are not returned a second
                // time.
                if (spawned && spawned.activeSelf)
                {
                    ObjectPoolController.Destroy(spawned);
                }
            }
            _spawnedObjects.Clear();

            var game = Game.Instance;
            if (game.CurrentCharacterController)
            {
                Destroy(game.CurrentCharacterController.gameObject);
            }
            // The active power-up component leaves with the character, so the reference to it is
            // cleared as well.
            game.CurrentActivePowerup = null;
            _pausePanel = null;
        }
    }
}
