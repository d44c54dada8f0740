/*
 * Plays an activation sound on start and, when leveled, sets how long the shield pattern lasts,
 * silences side guns below level 3, and times particle emission to stop early.
 */
using UnityEngine;
using Game.Weaponry;
using Util;

namespace Game.Logic.Weapons.Sidearms {
	/// <summary>
	/// Shield skill turret.
	/// 
	/// Level Perk:
	/// - Below Lv 3 the side guns stay silent
	/// </summary>
	public class ShieldTurret : LeveledTurret {
		public Transform shieldEntity;
		public ParticleEmissionStopper emissionStopper;

		protected override void Start() {
			base.Start();
			GameControl.PlaySFX("sfx_skill_blue_activate", 1);
		}

		public override void setLevel( int level ) {
			base.setLevel( level );
			if ( level < 3 ) {
				patternDuration = ( level * 0.6f ) + 0.6f;
				Weapon[] sideGuns = GetComponentsInChildren<Weapon>();
				foreach ( Weapon sideGun in sideGuns ) {
					sideGun.triggerPart.startupDelay = 9999f;
				}
			} else {
				float lifeTime = ( level * 1f ) + 2f;
				patternDuration = lifeTime + 0.1f;
			}
			turretHoldingEntity.invulnerabilityDuration = 0.2f;
			// Emission stops 1.1 seconds before the pattern ends: level 3 gives patternDuration
			// 5.1 and a stop time of 4.0.
			emissionStopper.stopEmissionTime = patternDuration - 1.1f;
		}
	}
}
