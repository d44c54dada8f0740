/*
 * Base weapon whose setLevel does nothing until a subclass overrides it.
 */
using UnityEngine;
using Game.Weaponry;

namespace Game.Logic.Weapons {
	public class LeveledWeapon : Weapon {
		public virtual void setLevel( int level ) {
		}
	}
}
