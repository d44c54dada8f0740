using UnityEngine;
using UnityEngine.UI;

using Game.Data;
using Game.FX;
using Sound;
using Ad;
using Loader;

namespace Game.Popups {
	public class GameClearedScreen : UIWindow {
		public Text levelLabel;

		protected override void Setup() {
			// Reads the current selection before NextLevel changes it; the test level has none.
			levelLabel.text = LevelSelectionData.Instance.selectedLevel?.label;

			// play clear jingle
			SoundManager.PlaySFX("jgl_level_clear_popup", 0);
			// show banner ad
			AdController.ShowBannerAd();
			// report event
			if ( LevelSelectionData.Instance.selectedStage != null ) {
				Analytics.AnalyticsController.OnGameClear(
					LevelSelectionData.Instance.selectedStage,
					LevelSelectionData.Instance.selectedLevel
				);
			}
		}

		public void NextLevel() {
			this.Back();

			// The next level is looked up before the selection changes; null means this was the
			// last level or the test level, so the game returns to level select.
			global::Data.StageLevelPair nextLevel = LevelSelectionData.Instance.selectedStage == null ? null : global::Data.InternalDataStore.GetNextLevelOf(LevelSelectionData.Instance.selectedStage, LevelSelectionData.Instance.selectedLevel);

			// hide banner ad
			AdController.HideBannerAd();
			SoundManager.PlaySFX("sfx_ui_popup_close", 0);

			if ( nextLevel != null ) {
				LevelSelectionData.Instance.SelectLevel( nextLevel.stage, nextLevel.level );
				SceneControl.load( SceneControl.GAME_SCENE );
			} else {
				SceneControl.load( SceneControl.SELECT_SCENE );
			}
		}

		public void QuitGame() {
			this.Back();

			// hide banner ad
			AdController.HideBannerAd();
			SoundManager.PlaySFX("sfx_ui_popup_close", 0);

			SceneControl.load( SceneControl.SELECT_SCENE );
		}
	}
}
