using UnityEngine;
using Game.Logic;

namespace Game.Logic.Levels {
	/// <summary>
	/// This is just a blank object with a scheduler. A list of spawn schedulers can be randomized, and they will all do what ever
	/// each spawn pattern instructed to. Ensure that these scripts are disabled and the process is instead delegated to the level instantiator.
	/// </summary>
	public class EnemySpawnPattern : MonoBehaviour {
		/// <summary>
		/// Defines how long will this game object exists before being destroyed.
		/// </summary>
		public float duration = 5f;

		/// <summary>
		/// Adds to leadDelay on every ScheduledJob on this object, so repeated calls accumulate.
		/// </summary>
		public void PostponeSpawners( float delay ) {
			ScheduledJob[] schedulers = GetComponents<ScheduledJob>();
			foreach ( ScheduledJob scheduler in schedulers ) {
				scheduler.leadDelay += delay;
			}
		}

		/// <summary>
		/// Overwrites rather than multiplies any earlier acceleration.
		/// </summary>
		public void AccelerateSpawners( float acceleration ) {
			ScheduledJob[] schedulers = GetComponents<ScheduledJob>();
			foreach ( ScheduledJob scheduler in schedulers ) {
				scheduler.timeAcceleration = acceleration;
			}
		}
	}
}
