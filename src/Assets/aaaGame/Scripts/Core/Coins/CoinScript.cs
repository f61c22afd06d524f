/*
 * Implements a coin pickup that is collected when a shot's collider enters its trigger. OnEnable
 * disables the collider, and Update re-enables it once PowerupDisabledColliderTimeOnSpawn seconds
 * have passed, so a freshly spawned coin cannot be taken at once. Collecting the coin plays audio
 * and a particle, sends Value to the current game state through SendMessage "triggerCoin", and
 * returns the coin to the pool.
 */
using Assets.BrateVex.Scripts.Extension;
using Assets.BrateVex.Scripts.Infra;
using UnityEngine;

namespace Assets.aaaGame.Scripts.Core.Coins {

    public class CoinScript : MonoBehaviour {
        public int Value;

        public GameObject ParticleHit;
        [Tooltip("Audio which will be played when hit by something")]
        public string AudioHit = "Coin";

        private float _timeEnabled = 0;

        public void Update() {
            _timeEnabled += Time.deltaTime;
            if (!GetComponent<Collider2D>().enabled) {
                if(_timeEnabled >= Game.Instance.GameConfiguration.PowerupDisabledColliderTimeOnSpawn) {
                    GetComponent<Collider2D>().enabled = true;
                }
            }
        }

        public void SetCoinValue(int coinValue)
        {
            Value = coinValue;
        }

        public void OnTriggerEnter2D(Collider2D otherCollider) {
            var shot = otherCollider.gameObject.GetComponent<ShotScript>();
            if (shot != null) {
                TriggerCoin();
            }
        }

        public void TriggerCoin() {
            if (!string.IsNullOrEmpty(AudioHit)) {
                AudioController.Play(AudioHit, transform.position);
            }
            this.SpawnParticle(ParticleHit);
            GameStateMachine.Instance.CurrentState.SendMessage("triggerCoin", Value);

            // Destroy this object
            ObjectPoolController.Destroy(gameObject);
        }

        public void OnEnable()
        {
            // Reset here so a coin reused from the pool waits the full delay again.
            _timeEnabled = 0;
            GetComponent<Collider2D>().enabled = false;
        }
    }

}
