using UnityEngine;

/// <summary>
/// The scene's window holder; reached through Instance, which the latest one to wake sets.
/// </summary>
public class WindowsController : MonoBehaviour
{
	public static WindowsController Instance { get; private set; }

	public PopupController PopupController;

	void Awake()
	{
		Instance = this;
	}
}
