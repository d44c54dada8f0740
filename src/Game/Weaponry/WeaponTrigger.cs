/*
 * Counts a fire delay down on each physics step and fires the owning weapon at its own position
 * when the delay runs out; resetToStart, called from Start, restarts the count at startupDelay.
 * The no-argument step subtracts Time.fixedDeltaTime and the other subtracts a caller-given time,
 * while the touch handlers are empty hooks for subclasses.
 */
using UnityEngine;

namespace Game.Weaponry
{
	public class WeaponTrigger : WeaponPart
	{
		public float startupDelay = 1f;
		public float delayBetweenFire = 1f;
		protected float _fireDelay;

		protected virtual void Start()
		{
			resetToStart();
		}

		public virtual void onTouchInput(Vector3 _worldPoint)
		{
		}

		public virtual void onTouchEnd(Vector3 _worldPoint)
		{
		}

		public override void resetToStart()
		{
			_fireDelay = startupDelay;
		}

		public virtual void onPhysicsFrame()
		{
			subractFireDelay();
			checkFireDelayAndFire();
		}

		public virtual void onPhysicsFrame(float timeValue)
		{
			subractFireDelay(timeValue);
			checkFireDelayAndFire();
		}

		protected virtual void subractFireDelay()
		{
			_fireDelay -= Time.fixedDeltaTime;
		}

		protected virtual void subractFireDelay(float timeValue)
		{
			_fireDelay -= timeValue;
		}

		protected virtual void checkFireDelayAndFire()
		{
			if (_fireDelay > 0f)
			{
				return;
			}

			// Adding instead of resetting carries any overshoot forward: with a delay of 1 and a
			// step of 0.3, the shot fires at -0.2 and the next one comes 0.8 later; each check
			// fires at most once.
			_fireDelay += delayBetweenFire;
			trigger();
		}

		protected virtual void trigger()
		{
			if (weapon != null)
			{
				weapon.fire(weapon.transform.position);
			}
		}
	}
}
