using UnityEngine;

namespace Game.Weaponry.Bullets {
    /// <summary>
    /// Trail bullet that also launches each trail with its own velocity, and optionally with its
    /// own life, lifetime and damage.
    /// </summary>
    public class ShootingTrailBullet : TrailBullet {
		public float trailSpeed = 40f;
		public float trailSpeedJittering;
		/// <summary>
		/// A negative value on any of these three keeps the value from the trail prefab.
		/// </summary>
		public float trailLifeTime = -1;
		public float trailLife = -1;
		public float trailDamage = -1;

		public bool trailFireAngleIsRelativeToParent;
        public float trailFireAngle;
        public float trailFireAngleJittering;
        public float trailFireAngleIncrement;

        // on creation
        public bool turnTrailByAngle;

        protected override GameObject createTrail () {

            GameObject bulletObject = base.createTrail();

			if (bulletObject != null) {

				Bullet b = bulletObject.GetComponent<Bullet>();
				if (b != null) {
					// The jitter is uniform within ±trailFireAngleJittering degrees.
					float actualTrailFireAngle = trailFireAngle + Random.Range(-trailFireAngleJittering, trailFireAngleJittering);

					// determine how the shooting angle of trail is relative to its parent
					if (trailFireAngleIsRelativeToParent) {
						// determine orientation of the parent and plus that on the bullet
						Vector2 parentVelocity = getBulletVelocity();
						float parentOrient = Mathf.Atan2 (parentVelocity.y, parentVelocity.x);

						// Atan2 measures the heading from +x, while angle 0 here fires along +y, so
						// 90 degrees are taken off.
						actualTrailFireAngle += parentOrient * Mathf.Rad2Deg - 90f;
					}

					// by default, at angle 0, the bullets are fired downward (start of weapon), then rotates CCW
					// determine velocity vector based on orientation of this bullet: sin for x, cos for y (default, 0 deg down)
					float s = Mathf.Sin (actualTrailFireAngle * Mathf.Deg2Rad);
					float c = Mathf.Cos (actualTrailFireAngle * Mathf.Deg2Rad);

					float actualTrailSpeed = trailSpeed + Random.Range(-trailSpeedJittering, trailSpeedJittering);
					// An angle of 0 gives (0, speed) and an angle of 90 gives (-speed, 0).
					Vector2 trailVelocity = new Vector2 (-actualTrailSpeed * s, actualTrailSpeed * c);

					b.setBulletVelocity(trailVelocity);

					if (trailLifeTime >= 0) {
						b.setBulletLifetime(trailLifeTime);
					}
					if (trailLife >= 0) {
						b.setBulletLife(trailLife);
					}
					if (trailDamage >= 0) {
						b.setBulletDamage(trailDamage);
					}

                    // orientation of the bullet
                    if (turnTrailByAngle) {
					    b.transform.Rotate(new Vector3(0f, 0f, Mathf.Atan2 (trailVelocity.y, trailVelocity.x) * Mathf.Rad2Deg + 90));
                    }
				}
			}

			// increment next bullet angle
			trailFireAngle += trailFireAngleIncrement;

			return bulletObject;
        }

    }
}
