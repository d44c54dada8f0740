/*
 * Component that holds one Text reference for a profile row.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lobby.UI
{
	public class ProfileItem : MonoBehaviour
	{
		public Text textarea;
	}
}
