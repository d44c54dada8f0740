using Game.Control;
using Game.FX;
using Game.Procs;
using Game.UI;
using Game.Weaponry;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Objects
{


	/// <summary>
	/// Child class of entity, on hit, touchable
	/// </summary>
	public class PlayerEntity : Entity
	{
		/// <summary>
		/// Inst of this class
		/// </summary>
		static private PlayerEntity Inst;

		/// <summary>
		/// FX on death
		/// </summary>
		public FusedObject fusedFX;

		/// <summary>
		/// Animator to gerenerate animators
		/// </summary>
		public Animator targetAnimator;

		/// <summary>
		/// Key of the shortcut to trigger death animation
		/// </summary>
		public string deathAnimationTrigger="death";

		/// <summary>
		/// Sidearm container
		/// </summary>
		Transform sidearmContainer;

		/// <summary>
		/// Gauge of HP
		/// </summary>
		PlayerHealthGauge playerHealthGauge;

		/// <summary>
		/// Temproal turrets
		/// </summary>
		List<Turret> temporarySidearms = new List<Turret>();


		public static bool hasInstance
		{
			private set
			{
				//do nothing
			}
			get
			{
				// A dead player counts as absent even while its object still exists.
				return Inst != null && Inst._currentHealth > 0;
			}
		}



		public static PlayerEntity GetInstance()
		{
			return Inst;
		}

		#region Behaviour override
		/// <summary>
		/// Register inst
		/// </summary>
		protected override void Start()
		{
			// Set before base.Start so the static instance is available as soon as health is
			// initialised.
			Inst = this;

			base.Start();

			// Created in Start, so sidearms added before this would be parented to null.
			var g = new GameObject();
			g.name = "Sidearm Container";
			g.transform.SetParent(transform);
			g.transform.localPosition = Vector3.zero;
			sidearmContainer = g.transform;
		}

		/// <summary>
		/// Get  position of player entity
		/// </summary>
		/// <returns></returns>
		public static Vector3 getPosition()
		{
			if (Inst != null)
			{
				return Inst.transform.position;
			}
			return Vector3.zero;
		}


		/// <summary>
		/// Addsd new side turret
		/// </summary>
		/// <param name="t"></param>
		public static void addSideTurret(Turret t)
		{
			if (Inst != null)
			{
				Inst.addSidearm(t);
			}
		}

		/// <summary>
		/// Register health gauge
		/// </summary>
		/// <param name="gauge"></param>
		public static void registerHealthGauge(PlayerHealthGauge gauge)
		{
			if (Inst != null)
			{
				Inst.setHealthGauge(gauge);
			}
		}

		protected override void onFixedUpdate()
		{

			// Main turrets and invulnerability pause when interaction is off; sidearms still
			// update below.
			if (GameControl.canInteractWithGame())
			{
				base.onFixedUpdate();
			}


			//update side turret update

			List<Turret> patternFinishedTurrets = new List<Turret>();
			foreach (Turret t in temporarySidearms)
			{
				t.onFixedUpdate();
				if (t.isPatternFinished())
				{
					patternFinishedTurrets.Add(t);
				}
			}

			// Removed after the loop because modifying temporarySidearms while iterating it would
			// throw.
			foreach (Turret t in patternFinishedTurrets)
			{
				temporarySidearms.Remove(t);
				Destroy(t.gameObject);
			}

		}


		/// <summary>
		/// Add sidearm to entity
		/// </summary>
		/// <param name="t"></param>
		public void addSidearm(Turret t)
		{
			t.transform.SetParent(sidearmContainer);
			t.transform.localPosition = Vector3.zero;
			temporarySidearms.Add(t);
			t.turretHoldingEntity = this;
		}
		#endregion

		#region HP behaviours

		/// <summary>
		/// Sets health gauge
		/// </summary>
		/// <param name="gauge"></param>
		private void setHealthGauge(PlayerHealthGauge gauge)
		{
			playerHealthGauge = gauge;

			updateHealth();
		}

		/// <summary>
		/// Updates gauge
		/// </summary>
		protected override void updateHealth()
		{
			base.updateHealth();

			if (playerHealthGauge != null)
			{
				// Clamped since health can drop below zero on overkill.
				playerHealthGauge.UpdateHealth(Mathf.Clamp01(_currentHealth / maxHealth));
			}
		}

		/// <summary>
		/// Recives attack
		/// </summary>
		/// <param name="_b"></param>
		/// <param name="_damage"></param>
		/// <param name="_isPhysical"></param>
		/// <returns></returns>
		public override bool getDamaged(Bullet _b, float _damage, bool _isPhysical = true)
		{


			bool isKilled = base.getDamaged(_b, _damage, _isPhysical);

            if (!isKilled && _damage > 0)
            {
                // Overrides the inspector value with a fixed window after every non-lethal hit.
                invulnerabilityDuration = 0.2f;
            }

			return isKilled;
		}
		#endregion
		#region visual effect behaviours

		/// <summary>
		/// Effect on destory, helpfull to write after overriden
		/// </summary>
		protected override void showDestroyGFX()
		{
			base.showDestroyGFX();
			if (fusedFX != null)
			{
				fusedFX.transform.parent = transform.parent;
				fusedFX.destroyIn(fusedFX.fuseTime);
			}

            triggerAnimation(deathAnimationTrigger);
        }

        /// <summary>
        /// Triggers the external animation of this target
        /// </summary>
        public void triggerAnimation(string key)
        {
            if (targetAnimator != null && !String.IsNullOrEmpty(key))
            {
                targetAnimator.SetTrigger(key);
            }
        }

		#endregion
	}
}
