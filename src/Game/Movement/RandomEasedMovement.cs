/*
 * Eased movement whose offset is re-rolled at each start and repeat to reach a random point inside
 * a bounds box from the position just captured.
 */
using UnityEngine;

using Util;

namespace Game.Movement {
    public class RandomEasedMovement : EasedMovement {
        public Bounds targetPositionRange;

        protected override void OnStart() {
            // The base call captures basePosition first, which the new offset is measured from.
            base.OnStart();
            SetMoveAmount();
        }

        protected override void OnRepeat() {
            base.OnRepeat();
            SetMoveAmount();
        }

        protected void SetMoveAmount() {
            Vector3 target = targetPositionRange.randomPoint();
            moveAmount = target - basePosition;
        }

        protected override void UpdatePosition(float ratio = 1f) {
            base.UpdatePosition(ratio);
        }
    }
}
