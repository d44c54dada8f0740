using UnityEngine;
using Game.Weaponry.Triggers;

namespace Game.Logic.Weapons.Sidearms {
	/// <summary>
	/// Wing missile
	/// Essentially infinite firing
	/// Relies heavily on scripted burst fire trigger
	/// </summary>
	public class SentryWeapon : LeveledWeapon {

		public BurstFireTrigger burstFireTrigger;

		public override void setLevel( int level ) {
			if ( burstFireTrigger != null ) {
				burstFireTrigger.burstSize = 1;
			} else {
				throw new System.Exception("SentryWeapon requires a burst fire trigger component.");
			}
			// Level 0 gives bullets a lifetime of 0.
			this.casterPart.bulletLifeTime = level * 2;
		}
	}
}
