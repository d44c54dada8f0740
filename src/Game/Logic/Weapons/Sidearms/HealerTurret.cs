using System.Linq;
using UnityEngine;

namespace Game.Logic.Weapons.Sidearms {
	/// <summary>
	/// Healer skill turret; its sentry side guns only fire from level 3 on
	/// </summary>
	public class HealerTurret : LeveledTurret {
		protected override void Start() {
			base.Start();
			GameControl.PlaySFX("sfx_skill_green_activate", 1);
		}

		public override void setLevel( int level ) {
			base.setLevel( level );
			if ( level < 3 ) {
				SentryWeapon[] sideGuns = GetComponentsInChildren<SentryWeapon>();
				foreach ( SentryWeapon sideGun in sideGuns ) {
					// A 9999 s startup delay keeps the side guns silent below level 3.
					sideGun.triggerPart.startupDelay = 9999f;
				}
			}
		}
	}
}
