/*
 * Starts a one-time init coroutine; its static flag survives scene reloads, so later visits skip
 * it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Lobby
{
	public class TitleControl : MonoBehaviour
	{
		private static bool _isInitiated = false;

		void Start()
		{
			if (!_isInitiated)
			{
				StartCoroutine(initGame());
			}
		}

		IEnumerator initGame()
		{
			yield return new WaitForEndOfFrame();
			_isInitiated = true;
		}
	}
}
