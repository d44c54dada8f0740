using UnityEngine;

/// <summary>
/// A screen or popup that opens with Show and closes with Back; subclasses fill it in Setup.
/// </summary>
public class UIWindow : MonoBehaviour
{
	public void Show()
	{
		gameObject.SetActive(true);
		Setup();
	}

	public void Back()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Runs on every Show, after the window is active.
	/// </summary>
	protected virtual void Setup()
	{
	}
}
