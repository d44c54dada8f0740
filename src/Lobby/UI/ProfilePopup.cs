/*
 * Profile popup that keeps inspector lists of rows and key/value data; it plays click and close
 * sounds and goes back.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Lobby.UI
{
	public class ProfilePopup : UIWindow
	{
		public List<ProfileItem> profileItems;
		public List<ProfileData> profileData;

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
