/*
 * Passes a level to each LeveledWeapon among the turret's _weapons; other weapons are skipped.
 */
using Game.Weaponry;
using UnityEngine;

namespace Game.Logic.Weapons {
	public class LeveledTurret : Turret {
		public virtual void setLevel( int level ) {
			foreach ( Weapon weapon in _weapons ) {
				if ( weapon is LeveledWeapon ) {
					( weapon as LeveledWeapon ).setLevel( level );
				}
			}
		}
	}
}
