using Assets.BrateVex.Scripts.Extension;
using Assets.BrateVex.Scripts.Infra;
using UnityEngine;

namespace Assets.aaaGame.Scripts.Core.Powerups
{
    /// <summary>
    /// Power-up dropped by an enemy, taken by being hit by a shot: it becomes the active power-up
    /// and refills the censer's gauge.
    /// </summary>
    public class PowerupPickup : MonoBehaviour {
        public PowerupObject PowerupObject;

        private float _timeEnabled;

        public void OnEnable() {
            _timeEnabled = 0;
            GetComponent<Collider2D>().enabled = false;
        }

        public void Update() {
            _timeEnabled += Time.deltaTime;
            // Off briefly after spawn, as coins are, so the shot that killed the enemy can't take it.
            if (!GetComponent<Collider2D>().enabled && _timeEnabled >= Game.Instance.GameConfiguration.PowerupDisabledColliderTimeOnSpawn) {
                GetComponent<Collider2D>().enabled = true;
            }
        }

        public void OnTriggerEnter2D(Collider2D otherCollider) {
            if (otherCollider.gameObject.GetComponent<ShotScript>() == null || !gameObject.activeInHierarchy) {
                return;
            }
            var character = Game.Instance.CurrentCharacterController;
            // A running power-up is replaced by this one.
            if (Game.Instance.CurrentActivePowerup) {
                Destroy(Game.Instance.CurrentActivePowerup);
            }
            var activePowerup = character.gameObject.AddComponent<ActivePowerup>();
            activePowerup.PowerupObject = PowerupObject;
            Game.Instance.CurrentActivePowerup = activePowerup;
            character.Censer.RefillAmmoGauge();

            if (PowerupObject.PowerupHitParticle) {
                this.SpawnParticle(PowerupObject.PowerupHitParticle);
            }
            PanelController.Instance.BroadcastMessage("onPowerupTriggered", SendMessageOptions.DontRequireReceiver);
            ObjectPoolController.Destroy(gameObject);
        }
    }
}
