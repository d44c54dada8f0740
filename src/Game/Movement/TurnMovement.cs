/*
 * Each step turns the 2D velocity and the transform by turnAnglePerSecond times the fixed
 * timestep, optionally counter-rotating direct children so their own orientation is kept.
 */
using UnityEngine;

using Util;

namespace Game.Movement {
	public class TurnMovement : ScheduledMovement {
		public float turnAnglePerSecond;
		public bool lockChildrenRotation;

		protected void UpdateVelocity() {
			rigid2D.velocity = rigid2D.velocity.rotate(turnAnglePerSecond * Mathf.Deg2Rad * Time.fixedDeltaTime); // +, - value for clockwise
			Vector3 eulerAngle = new Vector3(0, 0, turnAnglePerSecond * Time.fixedDeltaTime);
			transform.Rotate(eulerAngle);

			if(lockChildrenRotation == true) {
				// Only direct children are counter-rotated.
				foreach(Transform t in transform) {
					t.Rotate(-eulerAngle);
				}
			}
		}
        protected override void OnStep() {
            UpdateVelocity();
        }
	}
}
