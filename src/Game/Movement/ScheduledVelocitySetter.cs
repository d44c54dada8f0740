/*
 * Sets a random velocity drawn from a bounds box on each start and repeat, applied to whichever of
 * the 2D and 3D rigidbodies exist, and optionally zeroes it on completion.
 */
using UnityEngine;

using Util;

namespace Game.Movement {
    public class ScheduledVelocitySetter : ScheduledMovement {
        public Bounds velocityRange;
        public bool resetVelocityOnComplete;

        protected override void Start() {
            base.Start();
        }

        protected override void OnStart() {
            SetVelocity();
        }

        protected override void OnRepeat() {
            SetVelocity();
        }

        protected override void OnComplete() {
            if(resetVelocityOnComplete == true) {
                ResetVelocity();
            }
        }

        protected void SetVelocity() {
            if(rigid2D != null) {
                // Each body gets its own random draw; the 2D body keeps only the x and y of the
                // point.
                rigid2D.velocity = velocityRange.randomPoint();
            }
            if(rigid3D != null) {
                rigid3D.velocity = velocityRange.randomPoint();
            }
        }

        protected void ResetVelocity() {
            if(rigid2D != null) {
                rigid2D.velocity = Vector2.zero;
            }
            if(rigid3D != null) {
                rigid3D.velocity = Vector3.zero;
            }
        }
    }
}
