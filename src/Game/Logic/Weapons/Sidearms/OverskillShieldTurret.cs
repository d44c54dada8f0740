/*
 * Levels the weapons, then always sets the holder's invulnerability duration to 0.2 seconds.
 */
using UnityEngine;

namespace Game.Logic.Weapons.Sidearms {
	public class OverskillShieldTurret : LeveledTurret {
		public override void setLevel( int level ) {
			base.setLevel( level );
			turretHoldingEntity.invulnerabilityDuration = 0.2f;
		}
	}
}
