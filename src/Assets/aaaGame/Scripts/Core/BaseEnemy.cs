/*
 * Drives one pooled enemy from spawn to removal. OnEnable resets health and collider and runs a
 * spawn delay, after which FixedUpdate walks the enemy along its up axis toward the target given
 * to SetTargetPosition. Reaching a target that is not the player returns the enemy to the pool,
 * and touching the player halts it. Damage that brings hit points to zero or below runs Killed,
 * which reports the score, rolls one drop, plays the death animation and particle, then returns
 * the object to the pool. Update blinks a highlight on the sprite material after each hit.
 */
using System.Collections;
using Assets.aaaGame.Scripts.Infra;
using Assets.aaaGame.Scripts.States;
using Assets.BrateVex.Scripts.Infra;
using UnityEngine;

namespace Assets.aaaGame.Scripts.Core
{
    public class BaseEnemy : MonoBehaviour {
        /// <summary>
        /// Looked up lazily from the state machine and cached; if the current state is not an
        /// InGameState the cast gives null, which is not cached, so the lookup repeats on the next
        /// access.
        /// </summary>
        private InGameState CurrentInGameState {
            get {
                if (_currentInGameState == null) {
                    _currentInGameState = GameStateMachine.Instance.CurrentState as InGameState;
                }
                return _currentInGameState;
            }
        }
        [Tooltip("This is the particle that will be played when this enemy dies")]
        public GameObject ParticleDeath;
        [Tooltip("Audio which will be played when this enemy dies")]
        public string AudioDeath = "EnemyDies";
        [Tooltip("Audio which will be played when this enemy gets hit")]
        public string AudioDamage;
        public SpriteRenderer SpriteRenderer { get { return _spriteRenderer; } }
        [Tooltip("This is the sprite render which will glow when this enemy is hit")]
        [SerializeField]
        private SpriteRenderer _spriteRenderer;
        /// <summary>
        /// Refilled from _hitPointsTotal in OnEnable, so an enemy taken from the pool starts at
        /// full health.
        /// </summary>
        private int _currentHitPoints;
        [SerializeField]
        private int _hitPointsTotal = 1;

        [Tooltip("Enemy base speed")]
        [SerializeField]
        private float _walkSpeed = 0.5f;
        public float WalkSpeed { get { return _walkSpeed; } set { _walkSpeed = value; } }

        [SerializeField]
        private long _scoreReward = 1;
        public long ScoreReward { get { return _scoreReward; } set { _scoreReward = value; } }

        [System.NonSerialized]
        public float WalkSpeedBonus;

        /// <summary>
        /// Time of the latest hit; UpdateHitGlow measures the blink from it.
        /// </summary>
        private float _lastHit = -1;

        [Tooltip("Chance to drop a random powerup")]
        [SerializeField]
        private float _powerupDropChance = 0.05f;
        /// <summary>
        /// Used only when above zero; zero or less falls back to _powerupDropChance, so this
        /// override cannot lower the chance to zero.
        /// </summary>
        [System.NonSerialized]
        public float PowerupDropChanceOverride;

        [SerializeField]
		[Tooltip("Chance to drop a coin")]
        private float _coinDropChance = 0.5f;
        /// <summary>
        /// Same rule as PowerupDropChanceOverride, applied against _coinDropChance.
        /// </summary>
        [System.NonSerialized]
        public float CoinDropChanceOverride;

        [System.NonSerialized]
        public EnemySpawnGroup BaseEnemySpawnGroup;

        public Vector3 TargetPosition { get; set; }
        public bool TargettingPope { get; set; }

        private Animator _animator;

        /// <summary>
        /// FixedUpdate moves the enemy along transform.up, so the rotation set here decides its
        /// walking direction.
        /// </summary>
        public void SetTargetPosition(Vector3 targetPosition, bool targettingPope) {
            TargetPosition = targetPosition;
            TargettingPope = targettingPope;
            Quaternion targetRotation = Quaternion.FromToRotation(transform.up, TargetPosition - transform.position);
            transform.rotation = targetRotation;
            // Enemies facing right get a negative X scale, the others a positive one. The sign is
            // set, not toggled, so a pooled enemy flipped in its last life faces the right way.
            var scaleX = Mathf.Abs(transform.localScale.x);
            if (Vector2.Dot(Vector2.right, transform.up) > 0) {
                scaleX = -scaleX;
            }
            transform.localScale = new Vector3(scaleX, transform.localScale.y, transform.localScale.z);
        }

        private EnemyState _state;
        /// <summary>
        /// Only Spawned lets the enemy move; Dead also makes later Killed calls return at once.
        /// </summary>
        private enum EnemyState {
            Spawn,
            Spawned,
            Dead,
            HitPlayer
        }

		private InGameState _currentInGameState;
        
        public void FixedUpdate() {
            // Zeroed on every physics step so collisions never leave the enemy spinning.
            GetComponent<Rigidbody2D>().angularVelocity = 0;
            if (_state == EnemyState.Spawned) {
                // The base speed is scaled by the bonus, e.g. 0.5 with a bonus of 0.2 gives 0.6
                // units per second.
                GetComponent<Rigidbody2D>().velocity = transform.up * _walkSpeed * (1 + WalkSpeedBonus);
                // An enemy not aimed at the player leaves once within 0.15 units of its target;
                // the in-game state is told it was unspawned rather than killed, so no reward or
                // drop is given.
                if (!TargettingPope && Vector2.Distance(transform.position, TargetPosition) < 0.15f) {
                    ObjectPoolController.Destroy(gameObject);
                    CurrentInGameState.enemyUnspawned();
                }
            }
            else {
                // Spawn, Dead and HitPlayer all hold the enemy still.
                GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            }
        }

        public void OnCollisionEnter2D(Collision2D col) {
            var popeCharacterController = col.gameObject.GetComponent<PopeCharacterController>();
            if (popeCharacterController != null) {
                // In god mode, contact kills the enemy instead of stopping it.
                if (Game.Instance.GameConfiguration.GodMode) {
                    // Runs on Game.Instance rather than on this enemy, so the coroutine is not
                    // tied to this object; Unity stops a MonoBehaviour's coroutines when its
                    // object is deactivated.
                    Game.Instance.StartCoroutine(Killed());
                }
                else {
                    _state = EnemyState.HitPlayer;
                }
            }

        }
        
        private TriggerAnimationEvents _triggerAnimationEvents;

        public void OnEnable() {
            if (!_triggerAnimationEvents) {
                _triggerAnimationEvents = GetComponentInChildren<TriggerAnimationEvents>();
            }
            _currentHitPoints = _hitPointsTotal;
            // Killed disables the collider, so it is turned back on for a reused enemy.
            GetComponent<Collider2D>().enabled = true;
            StartCoroutine(DesyncAnimations());
            // Spawn sets the Spawn state before its first yield, so the enemy stays still from the
            // moment it is enabled until the spawn animation time has passed.
            StartCoroutine(Spawn());
        }

        private IEnumerator DesyncAnimations() {
            if (!_animator) {
                _animator = GetComponentInChildren<Animator>();
            }
            // Runs the animator at a random integer speed below 2000 for 0.1 seconds, so each
            // enemy lands at a different point of its animation cycle before the speed returns to
            // 1.
            _animator.speed = Random.Range(0, 2000);
            yield return new WaitForSeconds(0.1f);
            _animator.speed = 1;
        }

        private IEnumerator Spawn() {
            _state = EnemyState.Spawn;
            yield return new WaitForSeconds(Game.Instance.GameConfiguration.AnimationDurationEnemySpawn);
            _state = EnemyState.Spawned;
        }

        public void TakeDamage(int damage) {
            Camera.main.SendMessage("shake");
            // Hit points may go below zero; any value at or below zero kills, e.g. 1 hit point and
            // 2 damage leaves -1.
            _currentHitPoints -= damage;
            if (!string.IsNullOrEmpty(AudioDamage)) {
                AudioController.Play(AudioDamage, transform.position);
            }

            if (_currentHitPoints <= 0) {
                // Hits after death start Killed again, but it returns at once on the Dead state.
                Game.Instance.StartCoroutine(Killed());
            }
            _lastHit = Time.time;
        }

        private bool TrySpawnCoin() {
            float dropChance = CoinDropChanceOverride > 0 ? CoinDropChanceOverride : _coinDropChance;
            if (Random.Range(0.0f, 1.0f) < dropChance) {
                CurrentInGameState.spawnCoin(transform.position);
                return true;
            }
            return false;
        }

        private bool TrySpawnPowerup() {
            float dropChance = PowerupDropChanceOverride > 0 ? PowerupDropChanceOverride : _powerupDropChance;
            if (Random.Range(0.0f, 1.0f) < dropChance) {
                CurrentInGameState.spawnRandomPowerup(transform.position);
                return true;
            }
            return false;
        }

        public IEnumerator Killed() {
            // The check and the switch to Dead both run before the first yield, so a second call
            // in the same frame still sees Dead and gives no second reward.
            if (_state == EnemyState.Dead) {
                yield break;
            }

            CurrentInGameState.enemyKilled(_scoreReward);
            DisplayScoreReward();
            _state = EnemyState.Dead;
            // A coin is rolled only when no powerup dropped, so at most one item drops; with
            // chances 0.05 and 0.5, a coin drops 0.95 × 0.5 = 47.5% of the time.
            if (!TrySpawnPowerup()) {
                TrySpawnCoin();
            }

            if (!string.IsNullOrEmpty(AudioDeath)) {
                AudioController.Play(AudioDeath, transform.position);
            }
            // Stops further hits and collisions while the death animation plays.
            GetComponent<Collider2D>().enabled = false;

            if (_triggerAnimationEvents) {
                _triggerAnimationEvents.TriggerAnimatorEvent("Killed");
                // Waits one frame so the animator has taken the trigger; the state's length is
                // then counted from the time read after this frame, so time spent in the
                // transition counts toward it.
                yield return new WaitForEndOfFrame();
                float animationStartTime = Time.time;
                while (_triggerAnimationEvents.Animator.IsInTransition(0)) {
                    yield return new WaitForEndOfFrame();
                }
                var animatorState = _triggerAnimationEvents.Animator.GetCurrentAnimatorStateInfo(0);
                while (Time.time < animationStartTime + animatorState.length) {
                    yield return new WaitForEndOfFrame();
                }
            }
            

            // Spawn Particle
            if (ParticleDeath) {
                SpawnParticle(ParticleDeath);
            }

            ObjectPoolController.Destroy(gameObject);
        }

        private void DisplayScoreReward() {
            var displayMultiplier = 1;
            if (CurrentInGameState != null) {
                displayMultiplier = CurrentInGameState.GetCurrentComboMultiplier();
            }
            //Display Text:
            HUDText hudText = HUDRoot.HudRoot.HudText ?? HUDRoot.go.GetComponentInChildren<HUDText>();

            //Toggle Follow Script:
            UIFollowTarget hudFollowTarget = hudText.gameObject.GetComponent<UIFollowTarget>();
            // One HUDText is shared by all enemies; its follow component is added if absent and
            // pointed at this enemy, so the text follows the latest enemy killed.
            if (hudFollowTarget == null)
                hudFollowTarget = hudText.gameObject.AddComponent<UIFollowTarget>();
            hudFollowTarget.target = transform;
            hudFollowTarget.gameCamera = Camera.main;
            hudFollowTarget.uiCamera = PanelController.Instance.UICamera.GetComponent<Camera>();
            hudFollowTarget.enabled = true;

            // Shows the reward times the combo multiplier, e.g. a reward of 1 at combo 3 shows
            // "+3", while enemyKilled is passed the plain reward.
            hudText.Add(string.Format("+{0}", _scoreReward * displayMultiplier), Color.red, 0);
        }


        public void Update() {
            UpdateHitGlow();
        }

        public void UpdateHitGlow() {
            float delta = Time.time - _lastHit;
            if (delta > Game.Instance.EnemyConfiguration.GlowWhenHitTimeSeconds) {
                // Reads before writing, so after the glow ends the material is written only once.
                if (!Mathf.Approximately(_spriteRenderer.material.GetFloat("_HighlightAlpha"), 0)) {
                    _spriteRenderer.material.SetFloat("_HighlightAlpha", 0);
                }
                return;
            }
            float blinksPerSecond = Game.Instance.EnemyConfiguration.GlowWhenHitAmount / Game.Instance.EnemyConfiguration.GlowWhenHitTimeSeconds;
            float currentBlinkCount = blinksPerSecond * delta;
            // Each blink is one half-period of the sine, so GlowWhenHitAmount blinks fit into the
            // glow window; e.g. 3 blinks over 0.6 seconds is 5 per second, and 0.1 seconds after
            // the hit the count is 0.5, so sin(π/2) = 1 gives full alpha.
            float alpha = Mathf.Clamp01(Game.Instance.EnemyConfiguration.MaxGlowWhenHitAlpha * Mathf.Abs(Mathf.Sin(Mathf.PI * currentBlinkCount)));
            // Renderer.material gives this renderer its own material instance, so only this enemy
            // glows.
            _spriteRenderer.material.SetFloat("_HighlightAlpha", alpha);
        }



        /// <summary>
        /// Instantiates rather than using the pool, and activates only the root and its direct
        /// children; deeper children keep their own active state.
        /// </summary>
        public void SpawnParticle(GameObject particleGameObject) {
            Debug.LogWarning("SPAWNING PARTICLE");
            var particle = Instantiate(particleGameObject, transform.position, Quaternion.identity);
            particle.SetActive(true);
            for (int i = 0; i < particle.transform.childCount; i++) {
                particle.transform.GetChild(i).gameObject.SetActive(true);
            }
        }
    }
}
