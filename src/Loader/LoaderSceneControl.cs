/*
 * Boot scene: sets the frame rate to 60, turns off Unity logging and reports the launch, then
 * loads the lobby once the first frame has ended and the Start methods have run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Loader
{
	public class LoaderSceneControl : MonoBehaviour
	{
		void Start()
		{
			StartCoroutine(initLoader());
			Application.targetFrameRate = 60;
			Debug.unityLogger.logEnabled = false;
			Analytics.AnalyticsController.OnAppLaunch();
		}

		IEnumerator initLoader()
		{
			yield return new WaitForEndOfFrame();
			SceneControl.loadSync(SceneControl.LOBBY_SCENE);
		}
	}
}
