/*
 * A single level button: Setup fills the label and description, swaps in an image prefab from
 * Resources under LevelButton/ and enables the button only when the data store allows the level.
 * SelectLevel records the choice, plays a sound, logs analytics and loads the game scene.
 */
using UnityEngine.UI;
using UnityEngine;

namespace Lobby.UI
{
	public class LevelSelectButton : MonoBehaviour
	{
		[SerializeField]
		private Button buttonPart;
		[SerializeField]
		private Text buttonText;
		[SerializeField]
		private Text descriptionText;
		private Data.StageInfo stage;
		private Data.LevelInfo level;
		private GameObject currentButtonImage;

		public void Setup(Data.StageInfo stage, Data.LevelInfo level)
		{
			gameObject.SetActive(true);
			this.stage = stage;
			this.level = level;
			buttonText.text = level.buttonLabel;
			// Buttons are reused across stages, so the image from the previous Setup is destroyed
			// first.
			if (currentButtonImage != null)
			{
				Destroy(currentButtonImage);
				currentButtonImage = null;
			}
			// With an empty key the button has no image, and a resource that is not a GameObject
			// is ignored.
			if (level.imageResourceKey != string.Empty)
			{
				Object loadResult = Resources.Load("LevelButton/" + level.imageResourceKey);
				if (loadResult is GameObject)
				{
					currentButtonImage = Instantiate(loadResult as GameObject, transform);
				}
			}
			if (descriptionText != null)
			{
				descriptionText.text = level.descriptionLabel;
				// Making it the last sibling draws it over the newly added image.
				descriptionText.transform.SetAsLastSibling();
			}
			buttonPart.interactable = Data.InternalDataStore.CanPlayLevel(stage.id, level.id);
		}

		public void SelectLevel()
		{
			Game.Data.LevelSelectionData.Instance.SelectLevel(stage, level);
			Sound.SoundManager.PlaySFX("sfx_ui_commence");
			Analytics.AnalyticsController.OnGameStart(stage, level);
			Loader.SceneControl.load(Loader.SceneControl.GAME_SCENE);
		}
	}
}
