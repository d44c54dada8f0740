/*
 * Turns a normalized aim into bullets. fire spawns one bulletToFire at the weapon's position,
 * moving at bulletSpeed along the aim, then plays sound and graphic FX. Subclasses reuse
 * fireSingleBullet and the FX helpers to fire several bullets per call. Each bullet is tagged with
 * the firing weapon and its holder's side, and optional life, lifetime and damage overrides are
 * applied to it.
 */
using UnityEngine;
using DG.Tweening;
using Game.FX;

namespace Game.Weaponry {
    public class WeaponBulletCaster : WeaponPart {
		public Bullet bulletToFire;
		// on fire properties
		public bool turnBulletByAngle = false;
		public float bulletSpeed = 40f;
		public float bulletLife = -1f;
		public float bulletLifeTime = -1f;
		public float bulletDamage = -1f;
		// fire FX
		[Header ("FX settings")]
        public string onFireSFX = string.Empty;
		public int sfxChannel = 3;
		public GameObject fireGFX;

		public virtual void fire(Vector2 _normalizedAim) {
			// The aim must be unit length for the speed to equal bulletSpeed; WeaponAimer
			// normalizes its result.
			fireSingleBullet (bulletToFire, _normalizedAim * bulletSpeed);
			playFireFX(weapon.transform.position);
		}

		protected void fireSingleBullet (Bullet _bullet, Vector2 _velocity) {
			// creates bullet object (need saving and loading)
			Bullet b = addBulletObject(_bullet, weapon.transform.position);
			b.setBulletVelocity(_velocity);
			// set bullet patterns, such as lifetime, lifes and what not
			setBulletLifeTimeAndDamage (b, bulletLife, bulletLifeTime, bulletDamage);
			// turn bullet by angle
			if (turnBulletByAngle) {
					// Adds 90 degrees to the heading. A straight-down velocity gives 0, so the
					// rotation is unchanged, and a velocity to the right gives 90.
					rotateBullet(b , Mathf.Atan2(_velocity.y, _velocity.x) * Mathf.Rad2Deg + 90);
			}
		}

		protected virtual Bullet addBulletObject(Bullet _b, Vector3 _position) {
			// The holder's side chooses the bullet layer, so weaponHoldingEntity must already be
			// set, which Turret does in Start.
			Bullet b = LayerManager.Inst.instantiateBullet(_b, (weapon.weaponHoldingEntity.isPlayerEntity)? LayerManager.LAYER_PLAYER_BULLET : LayerManager.LAYER_ENEMY_BULLET, _position);
			if (b != null) {
				b.firedWeapon = weapon;
                b.isPlayerEntity = weapon.weaponHoldingEntity.isPlayerEntity;
			}
			return b;
		}

		/// <summary>
		/// Life and lifetime treat 0 or less as keeping the prefab's value, while a damage of 0 is
		/// applied.
		/// </summary>
		protected void setBulletLifeTimeAndDamage (Bullet _bullet, float _life, float _time, float _damage) {
			if (_life > 0) {
				_bullet.setBulletLife(_life);
			}
			if (_time > 0) {
				_bullet.setBulletLifetime(_time);
			}
			if (_damage >= 0) {
				_bullet.setBulletDamage(_damage);
			}
		}

		protected void rotateBullet (Bullet _bullet, float _angleInDegree) {
			_bullet.transform.Rotate(new Vector3 (0f, 0f, _angleInDegree));
		}

        protected virtual void playFireFX(Vector3 _position) {
            playFireSFX();
            playFireGFX(_position);
        }

        protected virtual void playFireSFX() {
            // An empty name plays nothing; sounds go to sfxChannel.
            if (onFireSFX.Length > 0) {
                GameControl.PlaySFX(onFireSFX, sfxChannel);
            }
        }

        protected virtual void playFireGFX(Vector3 _position) {
			if (fireGFX != null) {
				VanillaFXConatiner.instantiate(fireGFX, _position);
			}
        }
    }
}
