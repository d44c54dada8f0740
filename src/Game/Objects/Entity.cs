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
	/// Most general entity class; player is also included herein
	/// All entity in the game is supposed to have turret(s), while it is optional.
	/// </summary>
	public class Entity : MonoBehaviour
	{
		/// <summary>
		/// Total game score on killed by player
		/// </summary>
		[HeaderAttribute("To add weapons, just add some turret and weapon components.")]
		[HeaderAttribute("Game settings")]
		public int score = 100;
		/// <summary>
		/// if false count of entity kill will not be incremented
		/// </summary>
		public bool countKill = true;

		#region Life and Defense variables
		[HeaderAttribute("Life and Defense settings")]
		/// <summary>
		/// Maximum health of this entity
		/// </summary>
		public float maxHealth = 1f;

		/// <summary>
		/// Determine if bullet will be destroied with this entity or not
		/// </summary>
		[HeaderAttribute("Layer settings")]
		public bool isPlayerEntity = false;
		/// <summary>
		/// Damage ratio before applied to bullet
		/// </summary>
		public float damageToBullet = 1f;

		/// <summary>
		/// Fixed defense
		/// </summary>
		public float damageFixedResist = 0.0f;
		/// <summary>
		/// Damage reduced by some ratio
		/// </summary>
		[Range(0, 1)]
		public float damageRatioResist = 0f;



		/// <summary>
		/// time to be invulnearble after attack
		/// </summary>
		public float invulnerabilityDuration = .2f;

		/// <summary>
		/// invulnerabilityDuration as set before Start; each hit restarts the window with it
		/// </summary>
		protected float _invulnerabilityWindow;

		/// <summary>
		/// current health
		/// </summary>
		protected float _currentHealth = 1f;

		#endregion

		#region FX Variables
		[HeaderAttribute("FX settings")]
		/// <summary>
		/// SFX playing on hit
		/// </summary>
		public string onHitSFX = string.Empty;
		/// <summary>
		/// SFX playing on death
		/// </summary>
		public string onDeathSFX = string.Empty;

		/// <summary>
		/// GFX Prefabs to show when destroyed
		/// </summary>
		[Tooltip("Only one FX will be shown in random")]
		public GameObject[] destroyGFXs;
		#endregion

		#region UI related
		[HeaderAttribute("UI settings")]
		/// <summary>
		/// UI to show HP
		/// </summary>
		public HealthGauge healthGauge;
		#endregion

		#region Procs
		/// <summary>
		/// effects triggered on this dead
		/// </summary>
		public List<TriggeredEffect> onDeathProcs;

		/// <summary>
		/// If true, processing death procs will only triggered on killed by attack action
		/// </summary>
		public bool procsOnlyOnKilledByAttack = true;
		#endregion


		#region Turret definitions
		/// <summary>
		/// Turret information
		/// </summary>
		[HeaderAttribute("Leaving this empty will use all turrets attached")]
		[Tooltip("You may set same turret multiple times to make a looped pattern")]
		public Turret[] turrets;
		protected int _currentActiveTurretIndex = -1;
		#endregion

		/// <summary>
		/// Get current health of this entity
		/// </summary>
		public float currentHealth
		{
			get
			{
				return _currentHealth;
			}

			set
			{
				// nothing for now
			}
		}

		protected virtual void Awake()
		{
			// An empty or unset list falls back to every Turret in children, in hierarchy order.
			if (turrets == null || turrets.Length <= 0)
			{
				turrets = GetComponentsInChildren<Turret>();
			}

			//auto assignment to turret
			foreach (Turret t in turrets)
			{
				// Every turret gets this entity as owner, including duplicates listed more than
				// once.
				t.turretHoldingEntity = this;
			}
		}

		/// <summary>
		/// Called when game starts
		/// </summary>
		protected virtual void Start()
		{
			// Turrets must be resolved in Awake before this runs; an entity with no turrets stays
			// at index -1 and never fires.
			if (turrets.Length > 0)
			{
				setActiveTurret(0);
			}

			// Health starts full here, not in Awake, so maxHealth changes made before Start are
			// honoured.
			_currentHealth = maxHealth;
			updateHealth();
			_invulnerabilityWindow = invulnerabilityDuration;

		}

		protected void FixedUpdate()
		{
			if (GameControl.isPlayingGame())
			{
				onFixedUpdate();
			}
		}
		#region Behaviour override
		protected virtual void onFixedUpdate()
		{
			// Keeps decreasing below zero without bound; any value of zero or less means
			// vulnerable.
			invulnerabilityDuration -= Time.fixedDeltaTime;

			if (_currentActiveTurretIndex != -1)
			{
				turrets[_currentActiveTurretIndex].onFixedUpdate();

				if (turrets[_currentActiveTurretIndex].isPatternFinished())
				{
					turrets[_currentActiveTurretIndex].onTurretDisabled();
					// The index goes past the end on purpose; setActiveTurret wraps it, so the
					// turret list loops forever.
					setActiveTurret(_currentActiveTurretIndex + 1);
				}
			}
		}


		protected void setActiveTurret(int _index)
		{

			int turretCount = turrets.Length;
			if (_index >= 0 && turretCount > 0)
			{
				// Modulo makes the list cyclic; e.g. with 3 turrets, index 3 becomes 0.
				_currentActiveTurretIndex = _index % turretCount;
				turrets[_currentActiveTurretIndex].resetPatternDuration();
				turrets[_currentActiveTurretIndex].onTurretEnabled();
			}
			else
			{
				// A negative index or an empty list disables turret updates altogether.
				_currentActiveTurretIndex = -1;
			}
		}
		#endregion

		#region HP behaviours

		/// <summary>
		/// Deals damage with bullet
		/// if the entity is also bullet, the bullet will be destroyed by the number above its durability.
		/// </summary>
		/// <param name="_b">Bullet.</param>
		/// <param name="damage">Damage.</param>
		public virtual void onHitBy(Bullet _b, float _damage, float _damageMultiplier = 1)
		{
			if (GameControl.isPlayingGame() && _currentHealth > 0)
			{

				TemperedEntityProperty temperedProperty = getModifiedProperty(_damageMultiplier);

				// Ratio resistance applies before fixed resistance; e.g. 10 damage, 0.2 ratio and
				// 3 fixed gives 10*0.8-3 = 5.
				float modifiedDamage = _damage * (1 - temperedProperty.damageRatioResist) - temperedProperty.damageFixedResist;

				if (modifiedDamage <= 0)
				{
					modifiedDamage = 0;
				}
				else if (modifiedDamage < 1)
				{
					modifiedDamage = 1;
				}

				modifiedDamage *= temperedProperty.damageMultiplier;

				// Flooring after the multiplier keeps health integral; e.g. 1 * 1.5 floors to 1.
				modifiedDamage = Mathf.Floor(modifiedDamage);


				if (invulnerabilityDuration <= 0)
				{
					// Reported damage is capped at remaining health so overkill isn't counted.
					float effectiveDamage = modifiedDamage>_currentHealth?_currentHealth:modifiedDamage;

					// Reported before the damage lands, so a killing blow's score is counted before
					// the death that clears the level saves it.
					GameControl.onHit(_b, this, effectiveDamage, modifiedDamage >= _currentHealth, true);

					getDamaged(_b, modifiedDamage, true);
				}


			}
		}

		/// <summary>
		/// Get modified status to apply damage
		/// </summary>
		/// <param name="_damageMultiplier"></param>
		/// <returns></returns>
		protected TemperedEntityProperty getModifiedProperty(float _damageMultiplier = 1)
		{
			return new TemperedEntityProperty(this, _damageMultiplier);
		}


		/// <summary>
		/// recives damage
		/// </summary>
		/// <param name="_b">The bullet</param>
		/// <param name="_damage">Damage to apply</param>
		public virtual bool getDamaged(Bullet _b, float _damage, bool _isPhysical = true)
		{
			// Recorded before subtracting, so an entity already at zero or below is never reported
			// as killed twice.
			bool isAlive = _currentHealth > 0;

			// Health can go negative; the gauge ratio may then be below zero.
			_currentHealth -= _damage;

			if (_damage > 0)
			{
				updateHealth();
			}

			bool isKilled = isAlive && _currentHealth <= 0;

			if (isKilled)
			{
				onDestroyed();
			}
			else
			{
                if (_damage > 0)
                {
                    invulnerabilityDuration = _invulnerabilityWindow;
                    showHitGFX();

                    if (_isPhysical)
                    {
                        playHitSFX();
                    }
                }
			}

			return isKilled;
		}

		/// <summary>
		/// Recives health
		/// </summary>
		/// <param name="_heal">The health to apply</param>
		public virtual void getHealed(float _heal)
		{

			_currentHealth += _heal;

			// Clamped so healing never exceeds maxHealth.
			if (_currentHealth > maxHealth)
			{
				_currentHealth = maxHealth;
			}

			updateHealth();
		}

		/// <summary>
		/// Refresh HP Visual on creation or attack
		/// </summary>
		protected virtual void updateHealth()
		{
			if (healthGauge != null)
			{
				// maxHealth of 0 would divide by zero here.
				healthGauge.setRatio(_currentHealth / maxHealth);
			}
		}
		#endregion
		/// <summary>
		/// called when hp is drained
		/// </summary>
		protected virtual void onDestroyed()
		{
			showDestroyGFX();
			playDeathSFX();
			destroyObject();

		}

		/// <summary>
		/// Forcely destroy this object without being counted as destryed as Kill
		/// </summary>
		public virtual void forceDestroy()
		{
			showDestroyGFX();
			playDeathSFX();
			destroyObject();
		}

		/// <summary>
		/// Destviting own game object
		/// </summary>
		protected virtual void destroyObject()
		{
			//call statics
			GameControl.onDeath(this);

			// With procsOnlyOnKilledByAttack set, forceDestroy on a living entity skips the death
			// procs because health is still above zero.
			if ((!procsOnlyOnKilledByAttack) || currentHealth <= 0)
			{
				foreach (TriggeredEffect te in onDeathProcs)
				{
					te.OnTriggered(this);
				}
			}

			Destroy(gameObject);
		}



		#region visual effect behaviours
		/// <summary>
		/// Shows GFX when dmaged by bullet
		/// </summary>
		protected virtual void showHitGFX() { }

		/// <summary>
		/// Effect on destory, helpfull to write after overriden
		/// </summary>
		protected virtual void showDestroyGFX()
		{
			if (destroyGFXs != null && destroyGFXs.Length > 0)
			{
				// Random.Range with int bounds excludes the upper bound, so any element can be
				// chosen.
				addGFX(destroyGFXs[UnityEngine.Random.Range(0, destroyGFXs.Length)]);
			}
		}

		/// <summary>
		/// add additional GFX 
		/// </summary>
		/// <param name="_prefab"></param>
		protected virtual void addGFX(GameObject _prefab)
		{
			if (_prefab != null)
			{
				VanillaFXConatiner.instantiate(_prefab, transform.position);
			}
		}

		#endregion

		#region SFX behaviours

		/// <summary>
		/// On hit being called
		/// </summary>
		protected virtual void playHitSFX()
		{
			// onHitSFX must not be null; an empty string means no sound.
			if (onHitSFX.Length > 0)
			{
				GameControl.PlaySFX(onHitSFX, 0);
			}
		}
		/// <summary>
		/// On Death being called
		/// </summary>
		protected virtual void playDeathSFX()
		{
			if (onDeathSFX.Length > 0)
			{
				GameControl.PlaySFX(onDeathSFX, 0);
			}
		}
		#endregion
	}
}
