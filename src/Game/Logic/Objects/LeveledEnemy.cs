using UnityEngine;

using Game.Logic;

namespace Game.Logic.Objects {
	/// <summary>
	/// Adjusts enemy based on level: its leveled turrets get the current rank and its health grows per rank.
	/// </summary>
	public class LeveledEnemy : Game.Objects.TimedEntity {
		// Scaling health code - uses parent class code
		public float bonusHealthPerRank;

		protected override void Start() {
			foreach( Game.Weaponry.Turret turret in this.turrets ) {
				if ( turret is Game.Logic.Weapons.LeveledTurret ) {
					( turret as Game.Logic.Weapons.LeveledTurret ).setLevel( GameControl.getCurrentRank() );
				}
			}
			// Runs before base.Start so the base class sees the scaled maxHealth. For example,
			// rank 4 × 10 adds 40.
			this.maxHealth += GameControl.getCurrentRank() * bonusHealthPerRank;
			base.Start();
		}
	}
}
