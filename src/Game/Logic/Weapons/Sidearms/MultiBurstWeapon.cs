/*
 * Sizes the assigned BurstFireTrigger's burst by level and throws if none is assigned.
 */
using UnityEngine;
using Game.Weaponry.Triggers;

namespace Game.Logic.Weapons.Sidearms {
	/// <summary>
	/// Flash leveling similar to HomingBurstWeapon
	/// </summary>
	public class MultiBurstWeapon : LeveledWeapon {
		public BurstFireTrigger burstFireTrigger;

		public override void setLevel( int level ) {
			if ( this.burstFireTrigger != null ) {
				// Twice the level minus one: level 1 gives 1 shot, level 3 gives 5.
				burstFireTrigger.burstSize = ( level * 2 ) - 1;
			} else {
				throw new System.Exception("MultiBurstWeapon requires a burst fire trigger component.");
			}
		}
	}
}
