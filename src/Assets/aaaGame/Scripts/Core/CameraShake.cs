using Assets.BrateVex.Scripts.Infra;
using UnityEngine;

namespace Assets.aaaGame.Scripts.Core
{
    /// <summary>
    /// On the main camera: "shake" moves it around its rest position until the shake time, from 1,
    /// runs out at decreaseShakeTimeFactor per second.
    /// </summary>
    public class CameraShake : MonoBehaviour {
        private Vector3 _restPosition;
        private float _shakeTime;

        public void shake() {
            // A shake during a shake only restarts the time, so the rest position is kept.
            if (_shakeTime <= 0) {
                _restPosition = transform.position;
            }
            _shakeTime = 1;
        }

        public void Update() {
            if (_shakeTime <= 0) {
                return;
            }
            _shakeTime -= Time.deltaTime * Game.Instance.GameConfiguration.decreaseShakeTimeFactor;
            if (_shakeTime <= 0) {
                transform.position = _restPosition;
                return;
            }
            var amount = Game.Instance.GameConfiguration.shakeAmount;
            transform.position = _restPosition + new Vector3(Random.Range(-amount, amount), Random.Range(-amount, amount), 0);
        }
    }
}
