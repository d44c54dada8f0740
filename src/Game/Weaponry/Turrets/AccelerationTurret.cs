/*
 * A turret whose clock speeds up once elapsedPatternTime reaches accelerationStartingThreshold.
 * With 0.02 s steps and a factor of 1, the weapons receive 0.04, 0.06, then 0.08 s per step, so
 * the pattern finishes sooner.
 */
using UnityEngine;
using DG.Tweening;

namespace Game.Weaponry.Turrets {
    public class AccelerationTurret : Turret {
		public float accelerationStartingThreshold;
		public float accelerationFactor = 1.0f;

		float currentTimeAccel = 0f;
		public override void resetPatternDuration() {
			currentTimeAccel = 0f;
			base.resetPatternDuration();
		}

		public override void onFixedUpdate() {
			if (elapsedPatternTime >= accelerationStartingThreshold) {
				currentTimeAccel += accelerationFactor * Time.fixedDeltaTime;
			}
			base.onFixedUpdate(Time.fixedDeltaTime + currentTimeAccel);
		}
    }
}
