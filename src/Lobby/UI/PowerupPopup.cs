/*
 * Popup that plays a jingle when set up and a close sound before Back.
 */
using UnityEngine;

namespace Lobby.UI
{
	public class PowerupPopup : UIWindow
	{
		protected override void Setup()
		{
			Sound.SoundManager.PlaySFX("jgl_player_enhanced");
		}

		public void CloseScreen()
		{
			Sound.SoundManager.PlaySFX("sfx_ui_popup_close");
			Back();
		}
	}
}
