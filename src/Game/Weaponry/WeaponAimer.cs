using System;
using UnityEngine;
using DG.Tweening;
using Game.Objects;

namespace Game.Weaponry {
    /// <summary>
    /// Produces the normalized direction that the caster fires along.
    /// </summary>
    public class WeaponAimer : WeaponPart {
        public enum AimType {FIXED_ANGLE, AIM_PLAYER, FIXED_TARGET};

        public AimType aimType;
        // following is the settings for fixed angle and fixed target
        [Header ("Settings for fixed angle")]
		[Tooltip("In degree, 0 is downward, rotates CCW")]
        public float fireAngle;
        public float fireAngleJittering;
        // following is the settings for fixed target
        [Header ("Settings for fixed target")]
        public Vector2 fixedAimTarget;
        // following is the setting for locking the angle
        [HideInInspector]
        public bool isFireAngleLocked = false;
        protected Vector2 _lockedAngle;
        // following is the setting for player aiming
        [Header ("Settings for aiming player")]
        public bool preventProximityFire = true;
        public float proximityLevel = 2f;

		public virtual Vector2 getFireAngle () {
            // While locked, the last computed direction is returned, with no new jitter.
            if (isFireAngleLocked) return _lockedAngle;

            float angleToFire = 0;
			Vector2 result;
			if(aimType == AimType.FIXED_ANGLE) {
				angleToFire = fireAngle + UnityEngine.Random.Range(-fireAngleJittering, fireAngleJittering);
                // by default, at angle 0, the bullets are fired downward (start of weapon), then rotates CCW

                // determine velocity vector based on orientation of this bullet: sin for x, cos for y (default, 0 deg down)
                float s = Mathf.Sin(angleToFire * Mathf.Deg2Rad);
                float c = Mathf.Cos(angleToFire * Mathf.Deg2Rad);
				// An angle of 0 gives (0,1) and an angle of 90 gives (1,0).
				result = new Vector2(s, c).normalized;
			}
			else {
                Vector2 target = fixedAimTarget;
				if (aimType == AimType.AIM_PLAYER) {
                    target = (Vector2)PlayerEntity.getPosition();
                    if (preventProximityFire) {
                        // too proximity, fire at up
                        if (transform.position.y - proximityLevel < target.y) {
                            angleToFire = 180 + UnityEngine.Random.Range(-fireAngleJittering, fireAngleJittering);
                            target = (Vector2)transform.position + new Vector2 (Mathf.Sin(angleToFire * Mathf.Deg2Rad), Mathf.Cos(angleToFire * Mathf.Deg2Rad));
                        }
                    }
                }
                result = target - (Vector2)transform.position;
				// If the target equals the weapon position, normalizing gives the zero vector.
				result = result.normalized;
			}
            // Stored so that locking can reuse it.
            _lockedAngle = result;
			return result;
		}
    }
}
