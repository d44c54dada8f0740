using System.Collections;

using DG.Tweening;

using UnityEngine;

using Sound;

namespace Game.Logic.FX {
	/// <summary>
	/// Responsible for displaying skill cut-in animation and pausing game.
	/// </summary>
	public class SkillCutIn : MonoBehaviour {

		/// <summary>
		/// A container for UI components that together makes up the cut-in visual.
		/// </summary>
		public GameObject container;
		/// <summary>
		/// A target that will receive slide-in animation.
		/// </summary>
		public Transform tweenTarget;
		/// <summary>
		/// Define from where will the slide-in happened.
		/// </summary>
		public Vector3 tweenResetPosition;
		/// <summary>
		/// The position of the target in which animation will end.
		/// </summary>
		public Vector3 tweenTargetPosition;

		/// <summary>
		/// Only one cut-in is reachable; the last one to run Start wins, and Show does nothing when
		/// none exists.
		/// </summary>
		private static SkillCutIn instance;

		void Start() {
			instance = this;
		}

		void OnDestroy() {
			instance = null;
		}

		/// <summary>
		/// Shows the skill cut-in animation
		/// </summary>
		private void _Show() {
            if (tweenTarget != null)
            {
                tweenTarget.localPosition = tweenResetPosition;
                // SetUpdate(true) makes the slide use unscaled time, since timeScale is set to 0
                // below.
                tweenTarget.DOLocalMove(tweenTargetPosition, 0.5f).SetUpdate(true);
            }
			container.SetActive( true );
			GameControl.pauseGame();
			// The hide coroutine waits in realtime, so it still ends after 1 s while the game is
			// frozen.
			StartCoroutine( this.hideAfterDelay() );
			Time.timeScale = 0f;

			Sound.SoundManager.PlaySFX("sfx_skill_cutin", 1);
		}

		/// <summary>
		/// Stop showing the skill cut-in animation
		/// </summary>
		private void _Hide() {
			this.container.SetActive( false );
			// Resets to exactly 1, not to whatever timeScale was before the cut-in.
			Time.timeScale = 1f;
			GameControl.unpauseGame();
		}

		private IEnumerator hideAfterDelay() {
			yield return new WaitForSecondsRealtime( 1.0f );
			this._Hide();
		}

		/// <summary>
		/// Wrapper method for Show, used when the event that triggers the animation is caused by another scene object.
		/// </summary>
		public static void Show() {
			if ( instance != null ) {
				instance._Show();
			}
		}

	}
}
