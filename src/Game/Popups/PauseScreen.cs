/*
 * Pause popup: opening it pauses the game, shows a banner ad and syncs the sound toggles; closing
 * schedules an unpause after 0.3 seconds and hides the ad. Each sound setting has an enable and a
 * disable button, of which only the one matching the current state is shown. Quitting, directly or
 * through a confirmation popup, hides the ad and loads the selection scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Sound;
using Util;
using Ad;
using Data;
using Loader;


namespace Game.Popups {
    public class PauseScreen : UIWindow {
        public Button bgmEnableButton;
        public Button bgmDisableButton;
        public Button sfxEnableButton;
        public Button sfxDisableButton;

        protected override void Setup() {
            GameControl.pauseGame();

            // Update button visibilities
            UpdateButtonVisibility();

            SoundManager.PlaySFX("sfx_ui_click", 0);

            AdController.ShowBannerAd();
        }

        private void UpdateButtonVisibility() {
            // The enable button shows only while the setting is off, the disable button only while
            // it is on.
            bgmEnableButton.gameObject.SetActive(SoundManager.isBGMEnabled == false);
            bgmDisableButton.gameObject.SetActive(SoundManager.isBGMEnabled == true);

            sfxEnableButton.gameObject.SetActive(SoundManager.isSFXEnabled == false);
            sfxDisableButton.gameObject.SetActive(SoundManager.isSFXEnabled == true);
        }

        public void CloseScreen() {
            GameControl.unpauseGame(0.3f);
            SoundManager.PlaySFX("sfx_ui_popup_close", 0);
            AdController.HideBannerAd();
            Back();
        }

        public void EnableBGM() {
            SoundManager.isBGMEnabled = true;
            SoundManager.PlaySFX("sfx_ui_click", 0);
            UpdateButtonVisibility();
        }
        public void EnableSFX() {
            SoundManager.isSFXEnabled = true;
            SoundManager.PlaySFX("sfx_ui_click", 0);
            UpdateButtonVisibility();
        }
        public void DisableBGM() {
            SoundManager.isBGMEnabled = false;
            SoundManager.PlaySFX("sfx_ui_click", 0);
            UpdateButtonVisibility();
        }
        public void DisableSFX() {
            SoundManager.isSFXEnabled = false;
            UpdateButtonVisibility();
        }

        public void QuitGame() {
            QuitGameConfirmed();
        }

        public void AskQuitGame() {
            SoundManager.PlaySFX("sfx_ui_click", 0);

            // Passes QuitGameConfirmed to the popup as its confirm action; the game stays paused
            // while the popup is shown.
            WindowsController.Instance.PopupController.Show(0, QuitGameConfirmed, null, true);
        }

        private void QuitGameConfirmed() {
            SoundManager.PlaySFX("sfx_ui_popup_close", 0);
            AdController.HideBannerAd();
            // 2D physics stays switched off from the pause; the game scene's setup turns it back
            // on.
            SceneControl.load(SceneControl.SELECT_SCENE);
        }
    }
}
