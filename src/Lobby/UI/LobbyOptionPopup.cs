/*
 * Sound options popup: Setup refreshes the toggle buttons on opening, the enable and disable
 * handlers write the SoundManager flags and refresh them, and a quit button exits the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Lobby.UI
{
	public class LobbyOptionPopup : UIWindow
	{
		public Button bgmEnableButton;
		public Button bgmDisableButton;
		public Button sfxEnableButton;
		public Button sfxDisableButton;

		protected override void Setup()
		{
			UpdateButtonVisibility();
			Sound.SoundManager.PlaySFX("sfx_ui_click");
		}

		/// <summary>
		/// Shows one button of each pair: the enable button while that sound is off and the disable
		/// button while it is on, so the visible button always switches the current state.
		/// </summary>
		void UpdateButtonVisibility()
		{
			bgmEnableButton.gameObject.SetActive(!Sound.SoundManager.isBGMEnabled);
			bgmDisableButton.gameObject.SetActive(Sound.SoundManager.isBGMEnabled);
			sfxEnableButton.gameObject.SetActive(!Sound.SoundManager.isSFXEnabled);
			sfxDisableButton.gameObject.SetActive(Sound.SoundManager.isSFXEnabled);
		}

		/// <summary>
		/// The flag is set before the refresh so the visible button matches the new state.
		/// </summary>
		public void EnableBGM()
		{
			Sound.SoundManager.isBGMEnabled = true;
			UpdateButtonVisibility();
			Sound.SoundManager.PlaySFX("sfx_ui_click");
		}

		public void EnableSFX()
		{
			Sound.SoundManager.isSFXEnabled = true;
			UpdateButtonVisibility();
			Sound.SoundManager.PlaySFX("sfx_ui_click");
		}

		public void DisableBGM()
		{
			Sound.SoundManager.isBGMEnabled = false;
			UpdateButtonVisibility();
			Sound.SoundManager.PlaySFX("sfx_ui_click");
		}

		public void DisableSFX()
		{
			Sound.SoundManager.isSFXEnabled = false;
			UpdateButtonVisibility();
		}

		public void QuitApp()
		{
			Sound.SoundManager.PlaySFX("sfx_ui_click");
			// Application.Quit has no effect inside the Unity editor.
			Application.Quit();
		}

		public void CloseScreen()
		{
			Sound.SoundManager.PlaySFX("sfx_ui_popup_close");
			Back();
		}
	}
}
