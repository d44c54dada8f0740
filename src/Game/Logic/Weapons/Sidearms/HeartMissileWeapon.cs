using UnityEngine;
using Game.Weaponry.Triggers;

namespace Game.Logic.Weapons.Sidearms {
	/// <summary>
	/// Heart seeker - difficulty incremented by number of missiles (forwards)
	/// </summary>
	public class HeartMissileWeapon : LeveledWeapon {
		public BurstFireTrigger burstFireTrigger;

		public override void setLevel( int level ) {
			if ( this.burstFireTrigger != null ) {
				if ( level < 3 ) {
					// Level 0 sets a burst of 0.
					burstFireTrigger.burstSize = level;
				} else {
					// max 3 to prevent 4+ line-up future bugs
					burstFireTrigger.burstSize = 3;
				}
			} else {
				throw new System.Exception("HeartMissileWeapon requires a burst fire trigger component.");
			}
		}
	}
}
