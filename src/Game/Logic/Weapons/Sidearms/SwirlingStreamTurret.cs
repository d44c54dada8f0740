/*
 * Levels the weapons, then sets patternDuration to one plus the level.
 */
using UnityEngine;

namespace Game.Logic.Weapons.Sidearms {
	public class SwirlingStreamTurret : LeveledTurret {
		public override void setLevel( int level ) {
			base.setLevel( level );
			patternDuration = 1f + level;
		}
	}
}
