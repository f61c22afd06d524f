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
        private bool _shaking;

        public void shake() {
            // A shake during a shake only restarts the time, so the rest position is kept.
            if (!_shaking) {
                _restPosition = transform.position;
                _shaking = true;
            }
            _shakeTime = 1;
        }

        // The time runs down after the move, so a shake shows for at least one frame even when
        // decreaseShakeTimeFactor spends it in one; the frame after, the camera is back at rest.
        public void Update() {
            if (!_shaking) {
                return;
            }
            if (_shakeTime <= 0) {
                transform.position = _restPosition;
                _shaking = false;
                return;
            }
            var amount = Game.Instance.GameConfiguration.shakeAmount;
            transform.position = _restPosition + new Vector3(Random.Range(-amount, amount), Random.Range(-amount, amount), 0);
            _shakeTime -= Time.deltaTime * Game.Instance.GameConfiguration.decreaseShakeTimeFactor;
        }
    }
}
