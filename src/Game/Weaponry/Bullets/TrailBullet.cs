/*
 * Drops copies of the trail bullet behind itself at a fixed interval, up to an optional limit.
 * Each copy is placed at a random offset inside a box around this bullet. Start arms the timer and
 * the counter, and each fixed step counts down and calls createTrail, which subclasses override to
 * adjust each spawned bullet.
 */
using UnityEngine;
using Game.Objects;

namespace Game.Weaponry.Bullets {
	public class TrailBullet : Bullet {

		public float leaveTrailDelay = 0.1f;
		public Bullet trail;
		public int trailLimit = -1;
		public Bounds trailJitterBoundary;

		// fx
		public string trailCreationSFX;

		protected float _trailDelay;
		protected int _remainingTrails;

		protected override void Start () {
			base.Start();
			_trailDelay = leaveTrailDelay;
			_remainingTrails = trailLimit;
            // A negative trailLimit means no limit, and 0 means no trails.
            if (_remainingTrails < 0) {
                _remainingTrails = int.MaxValue;
            }
		}

		protected override void onFixedUpdate () {
			_trailDelay -= Time.fixedDeltaTime;
			if (_trailDelay <= 0 && _remainingTrails > 0) {
				createTrail();
			}
			base.onFixedUpdate();
		}

		protected virtual GameObject createTrail() {
			_remainingTrails --;
			// Adding the interval instead of resetting it keeps the leftover time, so trails come
			// at an even average rate, at most one per step. The counter is used up even when no
			// trail prefab is set.
			_trailDelay += leaveTrailDelay;
			if (trail != null) {
				GameObject bulletObject = addBulletObject (trail);

				// Extents are half sizes, so the offset lands anywhere inside the box, shifted by
				// its center.
				Vector3 trailFireOffset = new Vector3(
					Random.Range(-trailJitterBoundary.extents.x, trailJitterBoundary.extents.x), 
					Random.Range(-trailJitterBoundary.extents.y, trailJitterBoundary.extents.y), 
					Random.Range(-trailJitterBoundary.extents.z, trailJitterBoundary.extents.z)
				) + trailJitterBoundary.center;
				bulletObject.transform.position = transform.position + trailFireOffset;

                if (trailCreationSFX.Length > 0) {
                    GameControl.PlaySFX(trailCreationSFX, 3);
                }

				return bulletObject;
			}
			return null;
		}
	}
}
