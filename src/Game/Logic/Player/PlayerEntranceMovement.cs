using UnityEngine;

using Game.Movement;

namespace Game.Logic.Player {

	/// <summary>
	/// Moves the player into the screen, then hands control back to the regular movement
	/// </summary>
	public class PlayerEntranceMovement : EasedMovement {

		/// <summary>
		/// The regular movement that is paused while entering
		/// </summary>
		public PlayerMovement mainMovement;

		public SpriteRenderer playerSprite;

		/// <summary>
		/// Regular movement is switched off for the entrance, otherwise it would fight the eased
		/// move.
		/// </summary>
		protected override void OnStart() {
			base.OnStart();
			if ( mainMovement != null ) {
				mainMovement.enabled = false;
			}
		}

		protected override void OnComplete() {
			base.OnComplete();
			// Every child sprite is moved to the "Player" layer only after entering, before normal
			// movement resumes.
			SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
			foreach ( SpriteRenderer spriteRenderer in renderers ) {
				spriteRenderer.sortingLayerName = "Player";
			}
			if ( mainMovement != null ) {
				mainMovement.enabled = true;
			}
		}
	}
}
