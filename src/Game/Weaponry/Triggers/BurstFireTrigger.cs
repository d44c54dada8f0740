/*
 * Fires in bursts. The trigger counts down delayBetweenBurst, then loads burstSize shots that fire
 * delayBetweenFire apart through the base trigger's fire delay. The subractFireDelay and
 * checkFireDelayAndFire overrides split each step between waiting and firing, and FX play when a
 * burst is loaded. Optional flags hold the aimer's direction through a burst and reset the aim
 * modifier when a burst ends.
 */
using UnityEngine;
using DG.Tweening;
using Game.Objects;
using Game.FX;
using Game.Weaponry;
using Util;

namespace Game.Weaponry.Triggers {
	public class BurstFireTrigger : WeaponTrigger {

        [Header("FX settings")]
        public string onBurstSFX = string.Empty;

		public int burstSize = 3;
		public float delayBetweenBurst = 1f;
        public bool lockFireAngleDuringBurst = false;
        public bool resetAimModifierOnBurst = false;

		public GameObject burstGFX;

		protected int _remainingBurstBullet;
		protected float _burstDelay;

		protected override void Start() {
			// Start only resets; the base Start is not called.
			resetToStart();
		}

		public override void resetToStart () {
			_burstDelay = startupDelay;
			_remainingBurstBullet = 0;
		}

		protected override void subractFireDelay () {
			subractFireDelay(Time.fixedDeltaTime);
		}

		protected override void subractFireDelay (float timeValue) {
			if (_remainingBurstBullet > 0) {
				base.subractFireDelay(timeValue);
			}
			else {
				// This gap counts down only while no shots remain, so delayBetweenBurst runs from
				// the previous burst's last shot.
				_burstDelay -= timeValue;
				if (_burstDelay < 0) {
					_burstDelay = delayBetweenBurst;
					_remainingBurstBullet = burstSize;
					// Zeroing the fire delay lets the first shot of the burst fire as soon as the
					// fire check runs.
					_fireDelay = 0;
					playBurstFX(transform.position);
				}
			}
		}

		protected override void checkFireDelayAndFire () {
			if (_remainingBurstBullet > 0 && _fireDelay <= 0) {
				// Adding the interval rather than setting it carries any overshoot into the next
				// shot.
				_fireDelay += delayBetweenFire;
				trigger();
				_remainingBurstBullet --;

                if (lockFireAngleDuringBurst) {
                    if (_remainingBurstBullet > 0) {
                        // While the lock is set, WeaponAimer.getFireAngle returns the last aim it
                        // computed, so later shots keep that direction. With burstSize 3, the lock
                        // is set after shots one and two and cleared after shot three.
                        weapon.aimerPart.isFireAngleLocked = true;
                    }
                    else {
                        weapon.aimerPart.isFireAngleLocked = false;
                    }
                }

                // This runs once per burst, after its last shot.
                if (resetAimModifierOnBurst && _remainingBurstBullet <= 0 && weapon.aimerModifierPart != null) {
                    weapon.aimerModifierPart.resetToStart();
                }
			}
		}

		protected virtual void playBurstFX(Vector3 _position) {
            playBurstSFX();
			playBurstGFX(_position);
		}

        protected virtual void playBurstSFX() {
            if (onBurstSFX.Length > 0) {
				GameControl.PlaySFX(onBurstSFX, 3);
			}
        }

		protected virtual void playBurstGFX(Vector3 _position) {
			if (burstGFX != null) {
				VanillaFXConatiner.instantiate(burstGFX, _position);
			}
		}
	}
}
