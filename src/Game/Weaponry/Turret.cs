/*
 * Drives the Weapon components on this object and its children as one unit. Touch input, touch end
 * and fixed steps reach active weapons only, while enable and disable notices reach every weapon
 * along with its index. Each step adds its time to elapsedPatternTime, which isPatternFinished
 * compares with patternDuration. resetPatternDuration clears that time and resets every weapon.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace Game.Weaponry {
    public class Turret : MonoBehaviour{

		[HideInInspector]
		public Game.Objects.Entity turretHoldingEntity;

		public float elapsedPatternTime { get; protected set; }
		public float patternDuration = 5;
		
        protected Weapon[] _weapons;
		protected Vector3 _touchPoint;

        protected float _requestedFireHeight;

        protected virtual void Awake () {
            // The array is filled only here, in Awake, so weapons added later are not driven.
            _weapons = GetComponentsInChildren<Weapon>();
        }

        protected virtual void Start () {
			setWeaponHoldingEntity();
        }

		/// <summary>
		/// Public so it can be called again after turretHoldingEntity changes. Weapons read this
		/// entity to choose between player and enemy layers.
		/// </summary>
		public void setWeaponHoldingEntity() {
			foreach(Weapon w in _weapons) {
				w.weaponHoldingEntity = turretHoldingEntity;
			}
		}

		public virtual void resetPatternDuration() {
			elapsedPatternTime = 0;
            foreach (Weapon w in _weapons) {
                w.reset();
            }
		}

		public bool isPatternFinished() {
			return elapsedPatternTime >= patternDuration;
		}

		public virtual void onTouchInput(Vector3 _worldPoint) {
			// Stored in a field because the method-group callbacks given to Array.ForEach receive
			// only the weapon.
			_touchPoint = _worldPoint;
			Array.ForEach(_weapons, checkWeaponTouchInput);
		}

		protected void checkWeaponTouchInput (Weapon _w) {
				if (_w.isActive) {
					_w.onTouchInput(_touchPoint);
				}
		}

		public virtual void onTouchEnd(Vector3 _worldPoint) {
			_touchPoint = _worldPoint;
			Array.ForEach(_weapons, checkWeaponTouchEnd);
		}

		protected void checkWeaponTouchEnd (Weapon _w) {
				if (_w.isActive) {
					_w.onTouchEnd(_touchPoint);
				}
		}

		public virtual void onFixedUpdate() {
			onFixedUpdate(Time.fixedDeltaTime);
		}

		public virtual void onFixedUpdate(float timeValue) {
			elapsedPatternTime += timeValue;
            // timeValue is passed through, so subclasses can change the step time for the weapons
            // and the pattern clock alike.
            Array.ForEach(_weapons, (_w) => { checkWeaponFrame(_w, timeValue);});
		}

		protected void checkWeaponFrame (Weapon _w) {
				if (_w.isActive) {
					_w.onPhysicsFrame();
				}
		}

		protected void checkWeaponFrame (Weapon _w, float timeValue) {
				if (_w.isActive) {
					_w.onPhysicsFrame(timeValue);
				}
		}

		public virtual void onTurretEnabled() {
			int numberOfWeps = _weapons.Length;
			for (int i = 0; i < numberOfWeps; i ++) {
				_weapons[i].onWeaponEnabled(_touchPoint, i);
			}
		}

		public virtual void onTurretDisabled() {
			int numberOfWeps = _weapons.Length;
			for (int i = 0; i < numberOfWeps; i ++) {
				_weapons[i].onWeaponDisabled(_touchPoint, i);
			}
		}

		public virtual void onBulletHit(Bullet _b, Objects.HostileObject _h, float _dealtDamage, bool _isKillingBlow, bool _isPhysical = true) {
			return;
		}
    }
}
