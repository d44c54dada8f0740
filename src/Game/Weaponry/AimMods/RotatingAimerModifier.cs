/*
 * Rotates each fired aim by an angle that grows by a fixed step per shot. The angle starts at
 * startingAngle and is reset by resetToStart, which can also flip the sign of the step.
 */
using UnityEngine;

using Util;

namespace Game.Weaponry.AimMods{
	public class RotatingAimerModifier : WeaponAimModifier{
		[Tooltip("Rotating angle in degree")]
		public float rotationPerFire = 20f;

		public float startingAngle;

		public bool invertRotatonOnReset;

		//----------------

		private float _currentRotation;
		/// <summary>
		/// Stays true until Start's own resetToStart has run, so the first reset never flips the
		/// direction; later resets flip it when invertRotatonOnReset is set.
		/// </summary>
		private bool lockInverting = true;

		//------------

		void Start () {
			resetToStart();
			lockInverting = false;
		}

		public override Vector2 modifyFireAngle(Vector2 _baseAim){
			// Uses the current angle, then advances it. With start 0 and step 20, shots are
			// rotated by 0, 20 and then 40 degrees.
			Vector2 aim = _baseAim.rotate(_currentRotation * Mathf.Deg2Rad, true);
			_currentRotation += rotationPerFire;
			return aim;
		}

		public override void resetToStart(){
			_currentRotation = startingAngle;
			if(invertRotatonOnReset && !lockInverting){
				rotationPerFire = -rotationPerFire;
			}
		}
	}
}
