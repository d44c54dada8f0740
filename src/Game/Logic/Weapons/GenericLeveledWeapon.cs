using UnityEngine;
using Game.Weaponry;
using Game.Weaponry.Triggers;
using Game.Weaponry.Casters;

namespace Game.Logic.Weapons {
	/// <summary>
	/// Adjusts enemy weapons based on level (bullet speed, fire rate, burst size, etc.).
	/// 
	/// Turret Scaling:
	/// - Modifying Turret Delay: fireDelayDiminishingFactor
	/// - Delay Between Individual Bursts: burstDelayDiminishingFactor
	/// - Modifying Burst Size: burstSizeIncrementFactor
	/// - Modifying Bullet Speed: bulletSpeedIncrementFactor
	/// - Modifying Multishot: multishotIncrementFactor
	/// - Modifying Chance to Fire: chanceToFireIncrementFactor
	/// </summary>
	public class GenericLeveledWeapon : LeveledWeapon {
		[Header( "Lower number increases difficulty effect by rank" )]
		public float fireDelayDiminishingFactor = 25;
		public float burstDelayDiminishingFactor = 25;
		public float bulletSpeedIncrementFactor = 50;
		public float burstSizeIncrementFactor = 25;
		public float multishotIncrementFactor = 10;

		[Header( "Higher number increases difficulty effect by rank" )]
		public float chanceToFireIncrementFactor = 0.02f;

		public override void setLevel( int level ) {
			if ( fireDelayDiminishingFactor > 0 ) {
				// Scales the delay by f / (f + level); with f 25 at level 5 that is 25 / 30 ≈
				// 0.83. A factor of 0 or less skips the step.
				this.triggerPart.delayBetweenFire *= fireDelayDiminishingFactor / ( fireDelayDiminishingFactor + level );
			}
			if ( this.triggerPart is BurstFireTrigger ) {
				if ( burstDelayDiminishingFactor > 0 ) {
					( this.triggerPart as BurstFireTrigger ).delayBetweenBurst *= burstDelayDiminishingFactor / ( burstDelayDiminishingFactor + level );
				}
				if ( burstSizeIncrementFactor > 0 ) {
					( this.triggerPart as BurstFireTrigger ).burstSize += (int) ( level / burstSizeIncrementFactor );
				}
			}
			if ( this.casterPart is MultishotCaster && multishotIncrementFactor > 0 ) {
				( this.casterPart as MultishotCaster ).ways += (int) ( level / multishotIncrementFactor );
			}
			// Speed increases linearly based on level
			if ( this.casterPart.bulletSpeed >= 0 && bulletSpeedIncrementFactor != 0 ) {
				// Float division: with factor 50, level 10 gives ×1.2. Values are changed in
				// place, so calling this twice compounds them.
				this.casterPart.bulletSpeed *= ( 1 + level / bulletSpeedIncrementFactor );
			}
			if ( this.triggerPart is ChancedBurstFireTrigger ) {
				( this.triggerPart as ChancedBurstFireTrigger ).chanceToFire += ( chanceToFireIncrementFactor * level );
			}
		}
	}
}
