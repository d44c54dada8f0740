/*
 * A burst trigger with a charge phase. When a burst is loaded it plays charge FX in place of the
 * parent's burst FX, then holds both the fire-delay countdown and firing until chargeDuration has
 * passed.
 */
using UnityEngine;
using Game.Objects;
using Game.FX;
using Game.Weaponry;
using Util;

namespace Game.Weaponry.Triggers {
	public class ChargingBurstTrigger : BurstFireTrigger {
		public float chargeDuration = 1.5f;
        public string chargeSFX = string.Empty;
		public GameObject chargeGFX;

		private float _chargeDelay;

		public override void resetToStart() {
			base.resetToStart();
            // The parent's Start calls this override too, so the charge timer is set before the
            // first step.
            _chargeDelay = chargeDuration;
		}

        protected override void subractFireDelay (float timeValue) {
			if (_remainingBurstBullet > 0) {
				if (_chargeDelay > 0) {
					_chargeDelay -= timeValue;
                }
                else {
                    base.subractFireDelay(timeValue);
                }
			}
			else {
				_burstDelay -= timeValue;
				if (_burstDelay < 0) {
					_burstDelay = delayBetweenBurst;
					_remainingBurstBullet = burstSize;
                    _chargeDelay = chargeDuration;
					_fireDelay = 0;
					playChargeGFX(transform.position);
				}
			}
		}

        protected virtual void playChargeGFX (Vector3 _position) {
			if (chargeGFX != null) {
				// The effect is parented to this trigger's transform, so it moves with the
				// trigger.
				Instantiate(chargeGFX, _position, Quaternion.identity, transform);
			}
            if (chargeSFX != string.Empty) {
				GameControl.PlaySFX(chargeSFX, 1);
			}
        }

        protected override void checkFireDelayAndFire () {
            if (_chargeDelay <= 0) {
                base.checkFireDelayAndFire();
            }
        }
	}
}
