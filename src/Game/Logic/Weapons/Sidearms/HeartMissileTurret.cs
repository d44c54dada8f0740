/*
 * Levels the weapons, then sets patternDuration by level: level 2 gives 1.6, level 3 gives 3.9.
 */
using UnityEngine;

namespace Game.Logic.Weapons.Sidearms {
	public class HeartMissileTurret : LeveledTurret {
		public override void setLevel( int level ) {
			base.setLevel( level );
			if ( level < 3 ) {
				patternDuration = 1f + ( level * 0.3f );
			} else {
				patternDuration = 1.5f + ( level * 0.8f );
			}
		}
	}
}
