/*
 * Runs a test HUD: text labels for score, kills against required kills, and time, plus clear and
 * fail dialogs that are turned on at the end of a game.
 */
using UnityEngine.UI;
using UnityEngine;
using Game.Data;

//This is just a testing menu UI

namespace Game.Test {
	public class TestUI : MonoBehaviour {
		public Text scoreLabel;
		public Text timeLabel;
		public Text killsLabel;

		public RectTransform gameClearDialog;
		public RectTransform gameFailDialog;

		//--------------

		//Some of these are looking useless but for now there's nothing to improve

		public void initialize(int _score, ActiveLevelData _level){
			// Resets every label and hides both dialogs, so a later onGameClear or onGameFail
			// starts from a hidden state.
			updateScore(_score);
			updateKillCount(_level);
			updateTime(0);
			gameClearDialog.gameObject.SetActive(false);
			gameFailDialog.gameObject.SetActive(false);
		}

		public void updateScore(int _score){
			scoreLabel.text = _score.ToString();
		}

		public void updateKillCount(ActiveLevelData _level){
			killsLabel.text = _level.currentKills.ToString() + " / " + _level.requiredKills.ToString();
		}

		public void updateTime(float _time){
			// Shows one decimal place, so 12.345 displays as 12.3.
			timeLabel.text = _time.ToString("F1");
		}

		public void onGameClear(){
			gameClearDialog.gameObject.SetActive(true);
		}

		public void onGameFail(){
			gameFailDialog.gameObject.SetActive(true);
		}
	}
}
