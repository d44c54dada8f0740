using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

namespace Game.Logic.UI {
	/// <summary>
	/// A small textbox for tutorials
	/// </summary>
	public class TooltipBox : MonoBehaviour {
		/// <summary>
		/// Where the text should be displayed
		/// </summary>
		public Text tooltipText;
		public CanvasGroup canvasGroup;

		/// <summary>
		/// Sets all the text, animation, and removal
		/// </summary>
		/// <param name="text">What the text should say</param>
		/// <param name="duration">How long the text should stay</param>
		public void Setup( string text, float duration ) {
			canvasGroup.alpha = 0f;
			tooltipText.text = text;

			// With a duration of 0 or less the box is never destroyed.
			if ( duration > 0 ) {
				global::Util.SelfDestructiveComponent selfDestruct = gameObject.AddComponent<global::Util.SelfDestructiveComponent>();
				selfDestruct.lifeTime = duration;
			}
			// fades in
			canvasGroup.DOFade( 1f, 0.4f );
			// then fades out, unless it stays
			if ( duration > 0 ) {
				canvasGroup.DOFade( 0f, 0.4f ).SetDelay( duration - 0.8f );
			}
		}
	}
}
