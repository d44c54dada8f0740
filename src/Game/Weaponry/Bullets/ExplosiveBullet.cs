/*
 * A bullet that spawns a separate explosion bullet when it collides, when a collision ends its
 * life, or at the end of its lifetime. It multiplies the explosion's damage by
 * explosionDamageMultiplier.
 */
using UnityEngine;

using Game.Objects;
using Game.FX;

namespace Game.Weaponry.Bullets{
	public class ExplosiveBullet : Bullet {
		public bool explodesOnCollision = true;
		public bool explodesOnDeathByCollision = true;
		public bool explodesOnEndOfLife;

		public Bullet explosion;
		public float explosionDamageMultiplier = 1;

		//--------------

		protected override void onFixedUpdate(){
			// Fires one step before expiry: when less than one step is left, base.onFixedUpdate
			// drops it below zero and destroys the bullet. With a 0.02 step and 0.015 left, it
			// explodes and is then destroyed.
			if(explodesOnEndOfLife && (_lifeTime < Time.fixedDeltaTime)){
				createExplosion();
			}
			base.onFixedUpdate();
		}

		protected override bool onCollide(Collider2D _againstCollider,
			Rigidbody2D _againstRigidBody, Vector3 _collidePosition){

			bool collided = base.onCollide(_againstCollider, _againstRigidBody, _collidePosition);

			// Only hits on a rigidbody explode, and only when the base counted the collision; hits
			// held back by nextHitDelay return false.
			if(collided && _againstRigidBody != null){
				// life was already reduced inside base.onCollide, so this sees the value after the
				// hit.
				if(explodesOnCollision || (life <=0 && explodesOnDeathByCollision)){
					createExplosion();
				}
			}
			return collided;
		}

		//-------------

		protected virtual void createExplosion(){
			if(explosion != null){
				// addBulletObject puts it on the player or enemy bullet layer, matching this
				// bullet's side.
				var e = addBulletObject(explosion); //Bullet instance in the scene
				e.transform.position = transform.position;
				var eb = e.GetComponent<Bullet>(); //Bullet script
				if(eb != null){
					// Example: an explosion with 10 damage and a multiplier of 1.5 hits for 15.
					eb.damage *= explosionDamageMultiplier;
				}
			}
		}
	}
}
