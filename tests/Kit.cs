using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Host;
using Game.Objects;

namespace Tests
{
	// Shared steps: a fresh engine with the start's scenes, and waits in simulated frames.
	static class Kit
	{
		public static string Scene => SceneManager.GetActiveScene().name;

		// Fresh engine, the start's scenes registered, the Loader scene loaded and the Lobby shown.
		public static void Boot(string save = null)
		{
			Engine.Reset();
			Scenes.Register();
			if (save != null) PlayerPrefs.SetString("sv_player_data", save);
			SceneManager.LoadScene("Loader");
			Until(() => Scene == "Lobby" && !Scenes.LoadingScreen.gameObject.activeSelf, 5);
		}

		// From the lobby to the Game scene of the first level, with the player in place.
		public static void EnterGame(string save = null)
		{
			Boot(save);
			Scenes.Title.moveToGame();
			Until(() => Scene == "Select" && !Scenes.LoadingScreen.gameObject.activeSelf, 5);
			Scenes.LevelButtons[0].SelectLevel();
			Until(() => Scene == "Game" && PlayerEntity.hasInstance && !Scenes.LoadingScreen.gameObject.activeSelf, 10);
		}

		// Steps frames until the condition holds; fails the test after maxSeconds of frames.
		public static void Until(Func<bool> condition, float maxSeconds)
		{
			for (float t = 0; !condition(); t += 1f / 60f)
			{
				Assert.True(t < maxSeconds, "condition not met within " + maxSeconds + " s");
				Engine.Step();
			}
		}
	}
}
