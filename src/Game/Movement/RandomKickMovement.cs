/*
 * Kicks the 2D rigidbody in a random direction at kickPower and slows it linearly with the phase,
 * setting it to rest on completion; each repeat picks a new direction.
 */
using UnityEngine;

namespace Game.Movement {
    public class RandomKickMovement : ScheduledMovement {
        public float kickPower;

		protected float velocityAngle;

		protected void SetInitialVelocity() {
            velocityAngle = Random.Range(-Mathf.PI, Mathf.PI);

            UpdateVelocity(1.0f);
        }

        protected void UpdateVelocity(float ratio = 1f) {
			rigid2D.velocity = new Vector2(ratio * kickPower * Mathf.Cos(velocityAngle), ratio * kickPower * Mathf.Sin(velocityAngle));
        }

        protected override void OnStart() {
            SetInitialVelocity();
        }

        protected override void OnRepeat()
        {
            SetInitialVelocity();
        }

        protected override void OnComplete() {
            UpdateVelocity(0);
        }

        protected override void OnStep() {
            // At phase 0.25 the speed is 0.75 of kickPower along the same angle.
            UpdateVelocity(1.0f - phaseRatio);
        }
    }
}
