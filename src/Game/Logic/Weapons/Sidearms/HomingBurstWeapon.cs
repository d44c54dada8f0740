using UnityEngine;
using Game.Weaponry.Triggers;
using Game.Weaponry.Casters;

namespace Game.Logic.Weapons.Sidearms {
	public class HomingBurstWeapon : LeveledWeapon {

		public BurstFireTrigger burstFireTrigger;

		public MultishotCaster multishotCaster;

		public override void setLevel( int level ) {
			if ( this.burstFireTrigger != null && this.multishotCaster ) {
				if ( level <= 2 ) {
					aimerPart.fireAngleJittering = 0f;
					multishotCaster.ways = 5;
					// At level 0 the burst is 0. From level 3 on, the burst is level × 5 + 15, so
					// level 3 gives 30.
					burstFireTrigger.burstSize = level;
					burstFireTrigger.delayBetweenFire = 0.3f;
				} else {
					// damage is divided across the much larger burst
					// this is necessary because by default this skill deals really high damage.
					multishotCaster.bulletDamage /= 3f;
					multishotCaster.ways = 3;
					burstFireTrigger.burstSize = ( level * 5 ) + 15;
				}
			} else {
				throw new System.Exception("HomingBurstWeapon requires a burst fire trigger and a multishot caster component.");
			}
		}
	}
}
