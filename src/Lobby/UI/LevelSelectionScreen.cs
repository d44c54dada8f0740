/*
 * Stage browser over the data store's linked list of stages. Start opens the last stage in the
 * unbroken run of stages whose first level is playable, or the first stage if none is. ShowStage
 * fills the buttons from the stage's levels and keeps the neighbouring list nodes, which drive the
 * arrow buttons and the previous and next handlers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Lobby.UI
{
	public class LevelSelectionScreen : MonoBehaviour
	{
		[SerializeField]
		private List<LevelSelectButton> levelButtons;
		[SerializeField]
		private Text stageLabel;
		[SerializeField]
		private Button previousStageButton;
		[SerializeField]
		private Button nextStageButton;
		private Data.StageInfo currentShowingStage;
		private LinkedListNode<Data.StageInfo> previousStageNode;
		private LinkedListNode<Data.StageInfo> nextStageNode;

		private void Start()
		{
			Data.StageInfo lastUnlockedStage = null;
			// The loop stops at the first locked stage, so a playable stage after a locked one is
			// never chosen.
			foreach (Data.StageInfo stage in Data.InternalDataStore.GetStages())
			{
				if (Data.InternalDataStore.CanPlayLevel(stage.id, stage.levels.First.Value.id))
				{
					lastUnlockedStage = stage;
				}
				else
				{
					break;
				}
			}
			if (lastUnlockedStage == null)
			{
				ShowStage(Data.InternalDataStore.GetStages().First.Value);
			}
			else
			{
				ShowStage(lastUnlockedStage);
			}
		}

		public void ShowStage(Data.StageInfo stage)
		{
			LinkedListNode<Data.StageInfo> stageNode = Data.InternalDataStore.GetStages().Find(stage);
			// Find returns null for a stage that is not in the list, which leaves both neighbours
			// null and both arrows disabled.
			previousStageNode = stageNode?.Previous;
			nextStageNode = stageNode?.Next;
			int index = 0;
			// The last level always goes on the last button and the others fill from the start: 3
			// levels with 5 buttons use buttons 0, 1 and 4, and the loop below hides 2 and 3.
			foreach (Data.LevelInfo level in stage.levels)
			{
				if (stage.levels.Last != null && level == stage.levels.Last.Value)
				{
					levelButtons[levelButtons.Count - 1].Setup(stage, level);
				}
				else
				{
					levelButtons[index].Setup(stage, level);
				}
				++index;
			}
			// Spare buttons between the other levels and the last button are hidden; the last button
			// stays active because it holds the final level.
			for (var i = index - 1; i < levelButtons.Count - 1; ++i)
			{
				levelButtons[i].gameObject.SetActive(false);
			}
			stageLabel.text = stage.label;
			previousStageButton.interactable = previousStageNode != null;
			nextStageButton.interactable = nextStageNode != null;
		}

		/// <summary>
		/// Depends on the arrow being interactable only when the node exists, as ShowStage sets it.
		/// </summary>
		public void SelectPreviousStage()
		{
			ShowStage(previousStageNode.Value);
			Sound.SoundManager.PlaySFX("sfx_ui_click");
		}
		public void SelectNextStage()
		{
			ShowStage(nextStageNode.Value);
			Sound.SoundManager.PlaySFX("sfx_ui_click");
		}
	}
}
