// Stand-in for DOTween (namespace DG.Tweening): a small working tween library for the calls the
// scripts make — Transform.DOLocalMove, CanvasGroup.DOFade, DOKill, OnComplete, SetUpdate(true), SetDelay.
// Tweens advance each frame from a hidden runner behaviour kept across scene loads.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public class Tweener
	{
		internal readonly UnityEngine.Object target;
		private readonly float duration;
		private readonly Action begin;
		private readonly Action<float> apply;
		private float delay;
		private float elapsed;
		private bool started;
		private bool unscaled;
		private Action onComplete;

		internal Tweener(UnityEngine.Object target, float duration, Action begin, Action<float> apply)
		{
			this.target = target;
			this.duration = duration;
			this.begin = begin;
			this.apply = apply;
			TweenRunner.Add(this);
		}

		public Tweener OnComplete(Action action)
		{
			onComplete = action;
			return this;
		}

		/// <summary>With true the tween runs on unscaled time, so it moves while timeScale is 0.</summary>
		public Tweener SetUpdate(bool isIndependentUpdate)
		{
			unscaled = isIndependentUpdate;
			return this;
		}

		/// <summary>A negative delay counts as none.</summary>
		public Tweener SetDelay(float delay)
		{
			this.delay = Math.Max(0f, delay);
			return this;
		}

		/// <summary>Advances one frame; false once the tween has ended or its target is destroyed.</summary>
		internal bool Advance()
		{
			if (target == null)
			{
				return false;
			}
			elapsed += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
			if (elapsed < delay)
			{
				return true;
			}
			if (!started)
			{
				started = true;
				begin();
			}
			// A small tolerance, so summed frame times that fall a hair short still end on time.
			float run = elapsed - delay;
			if (run < duration - 0.0001f)
			{
				// OutQuad, the default ease.
				float t = run / duration;
				apply(t * (2f - t));
				return true;
			}
			apply(1f);
			onComplete?.Invoke();
			return false;
		}
	}

	/// <summary>The hidden runner; recreated when missing (e.g. after Engine.Reset destroyed it).</summary>
	internal class TweenRunner : MonoBehaviour
	{
		private static TweenRunner instance;
		private readonly List<Tweener> tweens = new List<Tweener>();

		internal static void Add(Tweener tween)
		{
			if (instance == null)
			{
				GameObject runnerObject = new GameObject("[DOTween]");
				DontDestroyOnLoad(runnerObject);
				instance = runnerObject.AddComponent<TweenRunner>();
			}
			instance.tweens.Add(tween);
		}

		/// <summary>Drops the target's tweens where they stand, without their OnComplete.</summary>
		internal static void Kill(UnityEngine.Object target)
		{
			if (instance != null)
			{
				instance.tweens.RemoveAll(tween => tween.target == target);
			}
		}

		void Update()
		{
			// A snapshot, since an OnComplete may start new tweens.
			foreach (Tweener tween in tweens.ToArray())
			{
				if (!tween.Advance())
				{
					tweens.Remove(tween);
				}
			}
		}
	}

	public static class ShortcutExtensions
	{
		public static void DOKill(this Component target)
		{
			TweenRunner.Kill(target);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
		{
			Vector3 from = Vector3.zero;
			return new Tweener(target, duration, () => from = target.localPosition,
				t => target.localPosition = t < 1f ? from + (endValue - from) * t : endValue);
		}

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			float from = 0f;
			return new Tweener(target, duration, () => from = target.alpha,
				t => target.alpha = t < 1f ? from + (endValue - from) * t : endValue);
		}
	}
}
