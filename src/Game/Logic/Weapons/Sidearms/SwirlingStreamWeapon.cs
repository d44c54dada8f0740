using UnityEngine;

using Game.Weaponry.Casters;

namespace Game.Logic.Weapons.Sidearms {
	/// <summary>
	/// aka the sigil/cypher, requires a multishot caster to work.
	/// </summary>
	public class SwirlingStreamWeapon : LeveledWeapon {

		public MultishotCaster multishotCaster;

		public override void setLevel( int level ) {
			if ( multishotCaster != null ) {
				// One stream up to level 2, two from level 3.
				multishotCaster.ways = level > 2 ? 2 : 1;
			} else {
				throw new System.Exception("SwirlingStreamWeapon requires a multishot caster component.");
			}
		}
	}

}
