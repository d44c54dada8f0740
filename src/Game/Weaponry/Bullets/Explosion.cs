/*
 * A bullet that sets its blast collider's radius after the base Start. Once damagingDuration has
 * passed it turns that collider off, but it stays alive until its normal lifetime ends.
 */
using UnityEngine;

using Util;

namespace Game.Weaponry.Bullets{
	public class Explosion : Bullet {
		public CircleCollider2D blastCollider;	//defines blast range
		public float blastRadius = 120f;

		public float damagingDuration = 0.6f;
		protected float damageableTime;

		//-----------------

		protected override void Start () {
			base.Start();
			if(blastCollider != null){
				blastCollider.radius = blastRadius;
			}
			damageableTime = damagingDuration;
		}

		protected override void onFixedUpdate(){
			damageableTime -= Time.fixedDeltaTime;
			// With a 0.6 duration and a 0.02 step, the collider goes off on the 31st step, while
			// the base countdown keeps running.
			if(damageableTime < 0 && blastCollider != null){
				blastCollider.enabled = false;
			}
			base.onFixedUpdate();
		}
	}
}
