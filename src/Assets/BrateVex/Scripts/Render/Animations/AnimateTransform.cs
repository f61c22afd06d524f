/*
 * Moves and spins its object in coarse steps at a capped rate instead of every frame, giving a
 * frame-limited look. Each enabled option adds its per-second rate times the step length, in local
 * space.
 */
using UnityEngine;

namespace Assets.BrateVex.Scripts.Render.Animations {
    public class AnimateTransform : MonoBehaviour {

        public bool AnimateRotation;
        public bool AnimateYRotation;
        public bool AnimatePosition;

        public float RotationPerSecond;
        public float YRotationPerSecond;

        public float XPositionPerSecond;
        public float YPositionPerSecond;

        public int FramesPerSeconds = 24;

        private float _lastAnimationFrame = -1;

        public void LateUpdate() {
            // At the default 24 this is about 0.0417 s, so a YRotationPerSecond of 90 turns about
            // 3.75 degrees per step.
            float frameLimiter = 1f / FramesPerSeconds;

            if (_lastAnimationFrame + frameLimiter >= Time.time) {
                return;
            }

            _lastAnimationFrame = Time.time;

            if (AnimateYRotation) {
                transform.Rotate(Vector3.up * YRotationPerSecond * frameLimiter);
            }

            if (AnimateRotation) {
                transform.Rotate(Vector3.forward * RotationPerSecond * frameLimiter);
            }

            if (AnimatePosition) {
                transform.Translate(XPositionPerSecond * frameLimiter, YPositionPerSecond * frameLimiter, 0);
            }
        }
    }
}
