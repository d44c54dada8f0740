using UnityEngine;

using Game.Logic;

namespace Game.Logic.Weapons {
	/// <summary>
	/// Need a way to do <i>this</i> for all weapons as some mechanics are better represented this way
	/// at the cost of human designers easyness.
	/// </summary>
	public class ScheduledJobRunnerTurret : Game.Weaponry.Turret {
		private ScheduledJob[] childrenJobs;
		protected override void Awake() {
			base.Awake();
			// Jobs are gathered once in Awake and held off until the turret is enabled.
			this.childrenJobs = this.GetComponentsInChildren<ScheduledJob>();
			foreach ( ScheduledJob job in this.childrenJobs ) {
				job.enabled = false;
			}
		}

		public override void onTurretEnabled() {
			base.onTurretEnabled();
			foreach ( ScheduledJob job in this.childrenJobs ) {
				// Reset runs before enabling, so each activation starts its schedules from the
				// beginning.
				job.Reset();
				job.enabled = true;
			}
		}

		public override void onTurretDisabled() {
			base.onTurretDisabled();
			foreach ( ScheduledJob job in this.childrenJobs ) {
				job.enabled = false;
			}
		}
	}
}
