using UnityEngine;

using Game.Logic;

namespace Game.Logic.Util {
	/// <summary>
	/// if in-game music is a thing, use this script
	/// </summary>
	public class ScheduledBGMPlay : ScheduledJob {
		/// <summary>
		/// what music is played
		/// </summary>
		public string bgmKey;
		/// <summary>
		/// Adjusts how the music should start
		/// </summary>
		public float crossFadeDuration;

		/// <summary>
		/// Every repeat restarts the same track with the crossfade.
		/// </summary>
		protected override void OnStart() {
			PlayBGM();
		}

		protected override void OnRepeat() {
			PlayBGM();
		}

		/// <summary>
		/// Plays the designated music
		/// Assumes that gameplay will be looped
		/// </summary>
		private void PlayBGM() {
			Sound.SoundManager.PlayBGM( bgmKey, crossFadeDuration );
		}
	}
}
