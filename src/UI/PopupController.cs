using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens a popup by index and answers its buttons: Confirm and Cancel close it and run the callback
/// given to Show.
/// </summary>
public class PopupController : MonoBehaviour
{
	public List<UIWindow> popups;

	private int shownIndex;
	private Action onConfirm;
	private Action onCancel;
	private bool cancelable;

	public void Show(int index, Action onConfirm, Action onCancel, bool cancelable)
	{
		shownIndex = index;
		this.onConfirm = onConfirm;
		this.onCancel = onCancel;
		this.cancelable = cancelable;
		popups[index].Show();
	}

	public void Confirm()
	{
		Action callback = onConfirm;
		Close();
		callback?.Invoke();
	}

	/// <summary>
	/// Does nothing when the popup was shown not cancelable.
	/// </summary>
	public void Cancel()
	{
		if (!cancelable)
		{
			return;
		}
		Action callback = onCancel;
		Close();
		callback?.Invoke();
	}

	/// <summary>
	/// The callbacks are dropped first, so one popup answer runs at most one callback.
	/// </summary>
	private void Close()
	{
		onConfirm = null;
		onCancel = null;
		popups[shownIndex].Back();
	}
}
