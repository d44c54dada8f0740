/*
 * Joins an aimer, an optional aim modifier, a bullet caster and a trigger. Start finds each part,
 * from the inspector or else on the same GameObject, and gives it a back-reference to this weapon.
 * Touch and physics calls go to the trigger. fire asks the aimer for a direction, lets the
 * modifier adjust it, and passes the result to the caster. The remaining virtual hooks do nothing
 * here.
 */
using System;
using UnityEngine;

namespace Game.Weaponry {
    public class Weapon : MonoBehaviour {

		[HideInInspector]
		public Game.Objects.Entity weaponHoldingEntity;

		public WeaponAimer aimerPart;
        public WeaponAimModifier aimerModifierPart;
        public WeaponBulletCaster casterPart;
        public WeaponTrigger triggerPart;

		public bool isActive = true;

        protected virtual void Start () {
			if (aimerPart == null) {
				aimerPart = GetComponent<WeaponAimer>();
			}
			if (aimerPart != null) {
				aimerPart.weapon = this;
			}
			else {
				// The aimer, caster and trigger are required, and a missing one stops Start with
				// an exception. The aim modifier is optional and is checked for null everywhere it
				// is used.
				throw new Exception("Weapon has no aimer part!");
			}
            if (aimerModifierPart == null) {
                aimerModifierPart = GetComponent<WeaponAimModifier>();
            }
            if (aimerModifierPart != null) {
                aimerModifierPart.weapon = this;
            }
			
			if (casterPart == null) {
				casterPart = GetComponent<WeaponBulletCaster>();
			}
			if (casterPart != null) {
				casterPart.weapon = this;
			}
			else {
				throw new Exception("Weapon has no caster part!");
			}
			
			if (triggerPart == null) {
				triggerPart = GetComponent<WeaponTrigger>();
			}
			if (triggerPart != null) {
				triggerPart.weapon = this;
			}
			else {
				throw new Exception("Weapon has no trigger part!");
			}
		}
		
		/// <summary>
		/// Parts reset in this order: aimer, caster, trigger, then modifier.
		/// </summary>
		public virtual void reset() {
			aimerPart.resetToStart();
			casterPart.resetToStart();
			triggerPart.resetToStart();

            if (aimerModifierPart != null) {
                aimerModifierPart.resetToStart();
            }
		}

        public virtual void onTouchInput(Vector3 _worldPoint) {
			triggerPart.onTouchInput(_worldPoint);
		}
		
		public virtual void onTouchEnd(Vector3 _worldPoint) {
			triggerPart.onTouchEnd(_worldPoint);
		}

        public virtual void onPhysicsFrame() {
			triggerPart.onPhysicsFrame();
		}
        public virtual void onPhysicsFrame(float timeValue) {
			triggerPart.onPhysicsFrame(timeValue);
		}
		
		public virtual void fire(Vector3 _worldPoint) {
			Vector2 baseAim = aimerPart.getFireAngle();

            if (aimerModifierPart != null) {
                baseAim = aimerModifierPart.modifyFireAngle(baseAim);
            }
			
			casterPart.fire(baseAim);
		}

		protected virtual GameObject addBulletObject(Bullet _b) {
			// Player-held weapons put objects on LAYER_PLAYER and all others on LAYER_ENEMY. The
			// caster's own addBulletObject uses the bullet layers instead.
			Bullet b = LayerManager.Inst.instantiateBullet(_b, (weaponHoldingEntity.isPlayerEntity)? LayerManager.LAYER_PLAYER : LayerManager.LAYER_ENEMY);
			if (b != null) {
				b.firedWeapon = this;
			}
			return b.gameObject;
		}
		protected void setBulletVelocity (GameObject _o, Vector2 _velocity) {
			Bullet b = _o.GetComponent<Bullet>();
			if (b != null) {
				b.setBulletVelocity(_velocity);
			}
		}
		protected void setBulletFirePosition (GameObject _o, Vector3 _finalWorldPosition, Vector3 _offsetData) {
			Bullet b = _o.GetComponent<Bullet>();
			if (b != null) {
				b.firePositionOffset = _offsetData;
			}
			_o.transform.position = _finalWorldPosition;
		}
		protected void setBulletLifeTimeAndDamage (GameObject _o, float _life, float _time, float _damage) {
			Bullet b = _o.GetComponent<Bullet>();
			if (b != null) {
				// Life and lifetime apply only when above 0, while damage also applies at 0, so -1
				// keeps all three prefab values.
				if (_life > 0) {
					b.setBulletLife(_life);
				}
				if (_time > 0) {
					b.setBulletLifetime(_time);
				}
				if (_damage >= 0) {
					b.setBulletDamage(_damage);
				}
			}
		}
		/// <summary>
		/// Rotates about z in degrees, relative to the current rotation.
		/// </summary>
		protected void rotateBullet (GameObject _o, float _angleInDegree) {
			_o.transform.Rotate(new Vector3 (0f, 0f, _angleInDegree));
		}

		/// <summary>
		/// These hooks return at once; subclasses override the ones they need.
		/// </summary>
		public virtual void onBulletHit (Bullet _b, Game.Objects.Entity _against) {
			return;
		}
		public virtual void onWeaponEnabled (Vector3 _worldPoint, int _weaponIndex) {
			return;
		}
		public virtual void onWeaponDisabled (Vector3 _worldPoint, int _weaponIndex) {
			return;
		}
		public virtual void unregisterFromConcurrentShot (Bullet _b) {
			return;
		}
        public virtual void setFirePositionHeight (float _y) {
            return;
        }
    }
}
