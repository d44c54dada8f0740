/*
 * Restarts the current scene by loading it again by name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Test {
	public class TestSceneReloader : MonoBehaviour {

		public void reloadScene(){
			SceneManager.LoadScene(SceneManager.GetActiveScene().name);
		}
	}
}
