using Assets.BrateVex.Scripts.Infra;
using UnityEngine;

namespace Assets.aaaGame.Scripts.Core.Powerups
{
    /// <summary>
    /// A picked-up power-up, on the character for its current duration in scaled time. Bounce and
    /// Frenzy are read by the censer through Game.CurrentActivePowerup; Explosive is set here.
    /// </summary>
    public class ActivePowerup : MonoBehaviour {
        public PowerupObject PowerupObject;

        private float _endTime;
        private CenserScript _censer;

        // Start, not OnEnable: the pick-up sets PowerupObject after AddComponent.
        public void Start() {
            _endTime = Time.time + PowerupObject.GetCurrentDuration();
            _censer = GetComponent<PopeCharacterController>().Censer;
            if (PowerupObject.CurrentPowerupKind == PowerupObject.PowerupKind.Explosive) {
                _censer.ExplosiveActive = true;
            }
        }

        public void Update() {
            if (Time.time >= _endTime) {
                Destroy(this);
            }
        }

        public void OnDestroy() {
            if (_censer && PowerupObject.CurrentPowerupKind == PowerupObject.PowerupKind.Explosive) {
                _censer.ExplosiveActive = Game.Instance.GameConfiguration.ForceExplosiveShot;
            }
            // A power-up that replaced this one stays current.
            if (Game.Instance && Game.Instance.CurrentActivePowerup == this) {
                Game.Instance.CurrentActivePowerup = null;
            }
        }
    }
}
