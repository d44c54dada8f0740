/*
 * Lobby entry: starts the lobby music and the banner ad, and opens the power-up popup if the
 * player grade has risen since the lobby was last shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Lobby.UI
{
	public class MainLobbyScreen : MonoBehaviour
	{
		private static int lastCheckedPlayerGrade = -1;
		public UIWindow powerUpPopup;

		void Start()
		{
			Sound.SoundManager.PlayBGM("bgm_lobby", 0f);
			Ad.AdController.ShowBannerAd();
			int playerGrade = Data.InternalDataStore.GetPlayerGrade();
			// -1 marks the first visit in this run, so that grade is only recorded; a later rise
			// from 2 to 3 shows the popup.
			if (lastCheckedPlayerGrade != -1
				&& lastCheckedPlayerGrade < playerGrade)
			{
				StartCoroutine(ShowPowerUpPopup());
			}
			lastCheckedPlayerGrade = playerGrade;
		}

		IEnumerator ShowPowerUpPopup()
		{
			yield return new WaitForEndOfFrame();
			powerUpPopup.Show();
		}
	}
}
