using UnityEngine;
using Game.Weaponry.Triggers;
using Game.FX;

namespace Game.Logic.Weapons.Sidearms {
	/// <summary>
	/// Heals the holding entity every time it fires.
	/// </summary>
	public class HealerWeapon : LeveledWeapon {
		public BurstFireTrigger burstFireTrigger;
		[Header( "This amount is healed every time this weapon fires" )]
		public float healPerTick;
		public GameObject healEffect;

		public override void setLevel( int level ) {
			if ( this.burstFireTrigger != null ) {
				// burst count grows as a triangular number of the level
				burstFireTrigger.burstSize = ( level + 1 ) * ( level + 2 ) / 2;
			} else {
				throw new System.Exception("HealerWeapon requires a burst fire trigger component.");
			}
		}

		public override void fire(Vector3 _worldPoint) {
			// Each shot heals the holder instead of spawning a bullet.
			this.weaponHoldingEntity.getHealed(healPerTick);
			this.playHealGFX(_worldPoint);
		}

		private void playHealGFX( Vector3 _position ) {
			if( this.healEffect != null ) {
				VanillaFXConatiner.instantiate(this.healEffect, _position);
			}
		}
	}
}
