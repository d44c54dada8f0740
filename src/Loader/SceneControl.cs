/*
 * Persistent scene loader: in Start the component becomes the static instance, survives scene
 * changes and copies its inspector scene names into static properties that callers read. load
 * shows the loading screen and starts a coroutine that waits, may show an interstitial ad, loads
 * asynchronously, activates additive scenes and hides the screen. loadSync loads at once. Both do
 * nothing and return false until Start has run.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

namespace Loader
{
	public class SceneControl : MonoBehaviour
	{
		public static string LOBBY_SCENE { get; private set; }
		public static string GAME_SCENE { get; private set; }
		public static string RESULT_SCENE { get; private set; }
		public static string SELECT_SCENE { get; private set; }
		public string lobbyScene;
		public string gameScene;
		public string resultScene;
		public string selectScene;
		public SceneLoadingScreen loadingScreen;
		public Ad.InterstitialAdController interstitialAdController;
		public float sceneMovementLockTime = 0.2f;
		private static SceneControl Instance;

		void Start()
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
			LOBBY_SCENE = lobbyScene;
			GAME_SCENE = gameScene;
			RESULT_SCENE = resultScene;
			SELECT_SCENE = selectScene;
		}

		/// <summary>
		/// Returns true as soon as the coroutine starts, before the scene has loaded.
		/// </summary>
		public static bool load(string _sceneName, LoadSceneMode _mode = LoadSceneMode.Single)
		{
			if (Instance != null)
			{
				if (Instance.loadingScreen != null)
				{
					Instance.loadingScreen.ShowScreen();
				}
				Instance.StartCoroutine(loadScene(_sceneName, _mode));
				return true;
			}
			return false;
		}

		public static bool loadSync(string _sceneName, LoadSceneMode _mode = LoadSceneMode.Single)
		{
			if (Instance != null)
			{
				SceneManager.LoadScene(_sceneName, _mode);
				if (_mode == LoadSceneMode.Additive)
				{
					Instance.StartCoroutine(activateScene(_sceneName));
				}
				// The screen is hidden right after LoadScene is requested, without waiting for the
				// load to finish.
				if (Instance.loadingScreen != null)
				{
					Instance.loadingScreen.HideScreen();
				}
				return true;
			}
			return false;
		}

		static IEnumerator activateScene(string _sceneName)
		{
			// LoadScene completes on the next frame, so the scene is made active after it.
			yield return null;
			SceneManager.SetActiveScene(SceneManager.GetSceneByName(_sceneName));
		}

		static IEnumerator loadScene(string _sceneName, LoadSceneMode _mode = LoadSceneMode.Single)
		{

			// Uses a real-time wait, so it still passes when Time.timeScale is zero; with 0.2,
			// loading begins 0.2 s after the screen is shown.
			if(Instance.sceneMovementLockTime > 0f)
			{
				yield return new WaitForSecondsRealtime(Instance.sceneMovementLockTime);
			}

			if (Instance.interstitialAdController != null)
			{
				Instance.interstitialAdController.TryToShowInterstitial(_sceneName);
			}

			yield return SceneManager.LoadSceneAsync(_sceneName, _mode);

			if (_mode == LoadSceneMode.Additive)
			{
				SceneManager.SetActiveScene(SceneManager.GetSceneByName(_sceneName));
			}

			if (Instance.loadingScreen != null)
			{
				Instance.loadingScreen.HideScreen();
			}
		}
	}
}
