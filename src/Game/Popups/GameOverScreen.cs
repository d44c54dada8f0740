/*
 * Game-over popup that picks which ad can pay for a revive and offers revive, retry or quit. Setup
 * fills the title, plays a jingle, shows a banner, chooses currentAdMode and reports the game
 * over. Revive shows the chosen ad and, only when it completes, closes the popup, reports the
 * revive and calls GameControl.reviveGame. Retry and QuitGame close the popup, hide the banner and
 * load a scene.
 */
using UnityEngine;
using UnityEngine.UI;

using Game.Data;
using Game.FX;
using Sound;
using Ad;

namespace Game.Popups {
	public class GameOverScreen : UIWindow {
		/// <summary>
		/// Which ad type a revive will show; NONE leaves the revive button disabled.
		/// </summary>
		private enum AdMode {
			REWARD,
			INTERSTITIAL,
			NONE
		}

		public Text levelTitle;
		public Button reviveButton;

		private AdMode currentAdMode = AdMode.NONE;

		protected override void Setup() {
			levelTitle.text = LevelSelectionData.Instance.selectedLevel.label;
			// play fail jingle
			SoundManager.PlaySFX("jgl_level_fail_popup", 0);
			// show banner ad
			AdController.ShowBannerAd();
			// pick the available ad type
			if ( AdController.CanShowRewardAd() ) {
				this.currentAdMode = AdMode.REWARD;
			} else if ( AdController.CanShowInterstitialAd() ) {
				this.currentAdMode = AdMode.INTERSTITIAL;
			} else {
				this.currentAdMode = AdMode.NONE;
			}

			this.reviveButton.interactable = (this.currentAdMode != AdMode.NONE);

			// report event
			Analytics.AnalyticsController.OnGameOver(
				LevelSelectionData.Instance.selectedStage,
				LevelSelectionData.Instance.selectedLevel
			);
		}

		public void Revive() {
			if( this.currentAdMode == AdMode.REWARD ) {
				// When ShowRewardAd returns false, the mode is picked again from what AdController
				// reports as available now, so a later tap may try an interstitial, or the button
				// is disabled.
				if ( !AdController.ShowRewardAd( completed => {
					if ( completed ) {
						this.Back();

						Analytics.AnalyticsController.OnGameRevive(
							LevelSelectionData.Instance.selectedStage,
							LevelSelectionData.Instance.selectedLevel,
							true
						);

						// hide banner ad
						AdController.HideBannerAd( );
						// Resurrect those who are naturally borned unto failure ;D
						GameControl.reviveGame();
					}
				} ) ) {
					// Preload availability incorrect cache
					if ( AdController.CanShowInterstitialAd() ) {
						this.currentAdMode = AdMode.INTERSTITIAL;
					} else {
						this.currentAdMode = AdMode.NONE;
					}
					this.reviveButton.interactable = ( this.currentAdMode != AdMode.NONE );
				}
			} else if( this.currentAdMode == AdMode.INTERSTITIAL ) {
				AdController.ShowInterstitialAd(completed => {
					// Revive only happens if the ad finished; otherwise the popup stays open.
					if ( completed ) {
						this.Back();

						Analytics.AnalyticsController.OnGameRevive(
							LevelSelectionData.Instance.selectedStage,
							LevelSelectionData.Instance.selectedLevel,
							false
						);

						// hide banner ad
						AdController.HideBannerAd();
						// Resurrect those who are naturally borned unto failure ;D
						GameControl.reviveGame();
					}
				});
			}
		}

		public void Retry() {
			// Records the failure for the selected stage and level before reloading the game
			// scene.
			global::Data.InternalDataStore.OnLevelFailed( LevelSelectionData.Instance.selectedStage.id, LevelSelectionData.Instance.selectedLevel.id );

			this.Back();

			// hide banner ad
			AdController.HideBannerAd();
			SoundManager.PlaySFX("sfx_ui_popup_close", 0);

			Loader.SceneControl.load( Loader.SceneControl.GAME_SCENE );
		}

		public void QuitGame() {
			this.Back();

			// hide banner ad
			AdController.HideBannerAd();
			SoundManager.PlaySFX("sfx_ui_popup_close", 0);

			Loader.SceneControl.load( Loader.SceneControl.SELECT_SCENE );
		}
	}
}
