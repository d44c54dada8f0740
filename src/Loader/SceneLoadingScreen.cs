using UnityEngine;
using DG.Tweening;

namespace Loader
{
	public class SceneLoadingScreen : MonoBehaviour
	{
		public Transform tweenTarget;
		public Vector3 tweenResetPosition;
		public Vector3 tweenTargetPosition;
		public Vector3 tweenLeavePosition;
		public float tweenDuration = 0.3f;

		/// <summary>
		/// Snaps the cover to its start point before sliding in, so repeated shows always animate
		/// from the same place.
		/// </summary>
		public void ShowScreen()
		{
			// A slide-out still running would hide the cover when it ends, so it is killed.
			tweenTarget.DOKill();
			tweenTarget.localPosition = tweenResetPosition;
			tweenTarget.DOLocalMove(tweenTargetPosition, tweenDuration);
			gameObject.SetActive(true);
		}

		public void HideScreen()
		{
			// Deactivation waits for the slide-out.
			tweenTarget.DOLocalMove(tweenLeavePosition, tweenDuration).OnComplete(
				() => {
					gameObject.SetActive(false);
				});
		}
	}
}
