/*
 * Title-screen button handlers: three of them overwrite or delete the saved player data under the
 * sv_player_data PlayerPrefs key using test text assets, and one reports entry to the lobby and
 * loads the select scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Lobby
{
	public class TitleScreenCallbacks : MonoBehaviour
	{
		public TextAsset testSaveDataLv2;
		public TextAsset testSaveDataLvMax;

		public void TestSaveCheat2()
		{
			PlayerPrefs.SetString("sv_player_data", testSaveDataLv2.text);
		}

		public void TestSaveCheatMax()
		{
			PlayerPrefs.SetString("sv_player_data", testSaveDataLvMax.text);
		}

		public void TestSaveCheatClear()
		{
			if(PlayerPrefs.HasKey("sv_player_data"))
			{
				PlayerPrefs.DeleteKey("sv_player_data");
			}
		}

		public void moveToGame()
		{
			Analytics.AnalyticsController.OnEnterLobby();
			Loader.SceneControl.load(Loader.SceneControl.SELECT_SCENE);
		}
	}
}
