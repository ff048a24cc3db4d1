/*
 * Each Update, an active target moves the centre of its bounds to the followed transform, or to
 * its own transform when nothing is followed, then adds positionOffset and leadValue, leaving the
 * bounds size unchanged. A delay passed to SetFollowTarget or ClearFollowTarget holds the bounds
 * in place until it has counted down.
 */
using UnityEngine;

namespace Lorviro {
    public class IBCameraTarget : MonoBehaviour {

        /// <summary>
        /// Seconds left before the bounds start moving again.
        /// </summary>
        float switchDelay = 0;

        public bool isActive = true;
        public Vector3 positionOffset = Vector3.zero;
        public Vector3 leadValue = Vector3.zero;
        public Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);

        public Transform following { get; private set; }

        // Change position focus
        public void SetFollowTarget(Transform transform, float delay = 0) {
            SetFollowTarget(transform, positionOffset, delay);
        }
        public void SetFollowTarget(Transform transform, Vector3 offset, float delay = 0) {
            // The delay and offset are applied even when the transform is already followed, which
            // restarts the hold.
            switchDelay = delay;
            positionOffset = offset;
            if (transform == following) return;

            following = transform;
        }

        public void ClearFollowTarget(float delay = 0) {
            switchDelay = delay;
            following = null;
        }


        void Update() {
            if (!isActive) {
                return;
            }

            // A delay of 0.1 at 60 frames per second holds the bounds for about 6 frames;
            // repositioning resumes on the frame after it reaches 0 or less.
            if (switchDelay <= 0) {
                // position
                if (following != null) {
                    bounds.center = following.position;
                } else {
                    bounds.center = transform.position;
                }
                bounds.center += positionOffset;

                // lead target
                bounds.center += leadValue;
            } else {
                switchDelay -= Time.deltaTime;
            }
        }

        void OnDrawGizmos() {
            if (isActive) {
                Gizmos.color = Color.blue;
                Gizmos.DrawWireCube(bounds.center, bounds.size);
            }
        }
    }
}
