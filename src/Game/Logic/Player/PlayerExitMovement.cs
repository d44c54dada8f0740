using UnityEngine;

using Game.Movement;

namespace Game.Logic.Player {

	/// <summary>
	/// Moves the player out of the screen
	/// </summary>
	public class PlayerExitMovement : EasedMovement {
	}
}
