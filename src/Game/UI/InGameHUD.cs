/*
 * Shows the game-over and cleared windows, hides or restores the player health gauge around death
 * and revival, and hands that gauge to PlayerEntity. It also spawns timed tooltips under the
 * screen rect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

using Game.FX;
using Game.Objects;
using Game.Data;

namespace Game.UI{
	public class InGameHUD : MonoBehaviour {
		public RectTransform screenRect;
		[Header("Occurring events")]
		public UIWindow gameOverScreen;
		public UIWindow gameClearedScreen;
		public PlayerHealthGauge playerHealthUI;


		//--------------

		public void initialize(int _score, ActiveLevelData _level){

		}

		public void setPlayerHealthGauge(){
			StartCoroutine(registerPlayerHealthGauge());
		}

		IEnumerator registerPlayerHealthGauge(){
			// Registration waits until the end of the current frame instead of happening at once.
			yield return new WaitForEndOfFrame();
			PlayerEntity.registerHealthGauge(playerHealthUI);
		}

		public void onGameClear(){
			gameClearedScreen.Show();
		}

		public void onPlayerDeath(){
			playerHealthUI.gameObject.SetActive(false);
		}

		public void onGameFail(){
			gameOverScreen.Show();
		}

		public void onRevive(){
			playerHealthUI.gameObject.SetActive(true);
			// On revival, the gauge is registered again directly, without the end-of-frame wait.
			PlayerEntity.registerHealthGauge(playerHealthUI);
		}

		//-------------

		public Logic.UI.TooltipBox tooltipBoxPrefab;

		public void AddTooltip(string text, Vector3 position, float duration) {
			// The tooltip is parented under screenRect at the given position with no rotation, and
			// Setup passes it the text and how long it lasts.
			var tooltipBox = Instantiate(tooltipBoxPrefab, position, Quaternion.identity, screenRect);
			tooltipBox.Setup(text, duration);
		}
	}
}
