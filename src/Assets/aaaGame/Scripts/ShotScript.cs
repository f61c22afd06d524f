using System;
using System.Collections.Generic;
using Assets.aaaGame.Scripts.Core;
using Assets.BrateVex.Scripts.Infra;
using UnityEngine;

namespace Assets.aaaGame.Scripts
{
    /// <summary>
    /// A censer shot from the pool: flies along its up, does one damage to the enemy it hits and
    /// goes back to the pool, unless it bounces on to another enemy.
    /// </summary>
    public class ShotScript : MonoBehaviour {
        public float ShotSpeed;
        public float ShotSpeedMultiplier = 1;
        public bool FlameActive;
        public bool BounceActive;
        public bool ExplosiveActive;
        public SpriteRenderer DefaultShotSpriteRenderer;
        public SpriteRenderer BounceShotSpriteRenderer;
        public float ExplosionRadius = 1.5f;
        public float FieldRadius = 8f;

        [NonSerialized]
        public List<ShotScript> ShotScriptGroup = new List<ShotScript>();

        private int _bounces;

        public void OnEnable() {
            ShotScriptGroup.Clear();
            _bounces = 0;
        }

        public void FixedUpdate() {
            GetComponent<Rigidbody2D>().velocity = transform.up * ShotSpeed * ShotSpeedMultiplier;
            if (transform.position.magnitude > FieldRadius) {
                ObjectPoolController.Destroy(gameObject);
            }
        }

        public void OnTriggerEnter2D(Collider2D otherCollider) {
            var enemy = otherCollider.gameObject.GetComponent<BaseEnemy>();
            // A shot already back in the pool this frame hits nothing more.
            if (enemy == null || !gameObject.activeInHierarchy) {
                return;
            }
            enemy.TakeDamage(1);

            if (ExplosiveActive) {
                foreach (var other in FindObjectsOfType<BaseEnemy>()) {
                    if (other != enemy && IsAlive(other) && Vector2.Distance(transform.position, other.transform.position) <= ExplosionRadius) {
                        other.TakeDamage(1);
                    }
                }
            }

            if (BounceActive && _bounces < Game.Instance.GameConfiguration.PowerupMaxBounces) {
                BaseEnemy nextTarget = null;
                foreach (var other in FindObjectsOfType<BaseEnemy>()) {
                    if (other != enemy && IsAlive(other) && (nextTarget == null || Vector2.Distance(transform.position, other.transform.position) < Vector2.Distance(transform.position, nextTarget.transform.position))) {
                        nextTarget = other;
                    }
                }
                if (nextTarget != null) {
                    _bounces++;
                    transform.rotation = Quaternion.FromToRotation(Vector3.up, nextTarget.transform.position - transform.position);
                    return;
                }
            }
            ObjectPoolController.Destroy(gameObject);
        }

        /// <summary>
        /// A dying enemy has its collider turned off by Killed.
        /// </summary>
        private static bool IsAlive(BaseEnemy enemy) {
            return enemy.GetComponent<Collider2D>().enabled;
        }
    }
}
