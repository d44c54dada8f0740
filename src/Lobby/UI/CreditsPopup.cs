/*
 * Credits popup: plays a click sound when set up and a close sound before Back.
 */
using UnityEngine;

namespace Lobby.UI
{
	public class CreditsPopup : UIWindow
	{
		protected override void Setup()
		{
			Sound.SoundManager.PlaySFX("sfx_ui_click");
		}

		public void CloseScreen()
		{
			Sound.SoundManager.PlaySFX("sfx_ui_popup_close");
			Back();
		}
	}
}
