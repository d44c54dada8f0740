/*
 * Serializable pair of strings, edited in the inspector as list entries.
 */
using UnityEngine;

namespace Lobby.UI
{
	[System.Serializable]
	public class ProfileData
	{
		public string key;
		public string value;
	}
}
