/*
 * Shows the player's health ratio as the fill amount of an image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI{
	public class PlayerHealthGauge : MonoBehaviour {
		public Image targetImage;

		//--------------

		public void UpdateHealth(float ratio){
			targetImage.fillAmount = ratio;
		}
	}
}
