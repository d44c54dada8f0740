/*
 * Level popup reached through a static instance that Awake sets and OnDestroy clears; Setup titles
 * it from a level resource, and CommencedStart closes it before loading the game scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Lobby.UI
{
	public class LevelSelectPopup : UIWindow
	{
		private static string selectedLevelID = string.Empty;
		private static LevelSelectPopup instance;
		public Text popupTitle;

		void Awake()
		{
			instance = this;
		}

		void OnDestroy()
		{
			instance = null;
		}

		protected override void Setup()
		{
			// The path is LevelData/Level_ plus the ID, and the title changes only if it loads as
			// a GameObject.
			Object resourceFile = Resources.Load("LevelData/Level_" + selectedLevelID);
			if (resourceFile is GameObject)
			{
				Game.Data.LevelData dataComponent = (resourceFile as GameObject).GetComponent<Game.Data.LevelData>();

				popupTitle.text = "Level " + selectedLevelID;
			}
		}

		public void CommencedStart()
		{
			Back();

			Loader.SceneControl.load(Loader.SceneControl.GAME_SCENE);
		}

		/// <summary>
		/// Does nothing when no popup exists in the loaded scenes.
		/// </summary>
		public static void ShowScreen()
		{
			if (instance != null)
			{
				instance.Show();
			}
		}
	}
}
