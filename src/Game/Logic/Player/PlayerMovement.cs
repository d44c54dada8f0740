using UnityEngine;

using Game.Control;

namespace Game.Logic.Player {

	/// <summary>
	/// Moves the player left and right
	/// </summary>
	public class PlayerMovement : MonoBehaviour {

		/// <summary>
		/// The starting position of player
		/// </summary>
		public Vector3 basePosition;

		/// <summary>
		/// The range of movement (basically the number of tile blocks away)
		/// </summary>
		public float range = 14f;

		/// <summary>
		/// Base movement multiplier (legacy feature)
		/// </summary>
		public float rangeMultiplier = 1f;

		/// <summary>
		/// Controls round trip movement speed (higher = longer)
		/// </summary>
		public float desiredPeriod = 10f;

		/// <summary>
		/// Fine tuned to speed of movement when screen touched (normal speed is = 1)
		/// </summary>
		public float slowModeMultiplier = 0.5f;

		// legacy variables
		private float period;
		private float phase;
		private float phaseMultiplier = 1f;

		void Start() {
			// One cycle is four quarters, each a linear run of range - 1 plus a sine arc of π/2.
			// With range 14: 52 + 2π ≈ 58.28.
			this.period = ( range - 1f ) * 4f + Mathf.PI * 2;
			this.phase = 0f;
			// Scales phase speed so a full cycle takes desiredPeriod seconds; with the default,
			// 58.28 / 10 ≈ 5.83.
			phaseMultiplier = period / desiredPeriod;
		}

		void FixedUpdate() {
			if ( GameControl.canInteractWithGame() ) {
				float phaseToApply = 1f;
				if( Input.touchCount > 0 ) {
					// Touch slows movement only on the frame a touch begins; the mouse check below
					// slows it while the button is held.
					if( Input.GetTouch( 0 ).phase == TouchPhase.Began ) {
						if( ScreenTouchPosition.isAccpetableTouch( Input.GetTouch( 0 ).position ) ) {
							phaseToApply = this.slowModeMultiplier;
						}
					}
				}
				// legacy support for mobile testing via console
				if( Input.GetMouseButton( 0 ) && ScreenTouchPosition.isAccpetableTouch( Input.mousePosition ) ) {
					phaseToApply = this.slowModeMultiplier;
				}
				this.phase += Time.fixedDeltaTime * phaseMultiplier * phaseToApply;
				// prevent phase values from becoming too unmanageable to parse
				this.phase = this.phase % this.period;
				UpdatePosition();
			}
		}

		/// <summary>
		/// Unique equations that determine how the player movement is based on time
		/// </summary>
		private void UpdatePosition() {
			float actualValue = phase;
			float dir = 1f;
			// Folds the phase into the first quarter; dir carries the side the ship is on.
			if ( actualValue >= period / 2f ) {
				actualValue = period - actualValue;
				dir = -1f;
			}
			if ( actualValue >= period / 4f ) {
				actualValue = period / 2f - actualValue;
			}
			transform.localPosition = new Vector3( basePosition.x + dir * GetQuarterPhasePosition( actualValue ) * rangeMultiplier, basePosition.y, basePosition.z );
		}

		private float GetQuarterPhasePosition( float _p ) {
			// The position is linear up to range - 1, then a sine arc adds at most 1, so the peak
			// reaches range at the quarter point.
			if ( _p < range - 1f ) {
				return _p;
			} else {
				return ( range - 1f ) + Mathf.Sin( _p - ( range - 1f ) );
			}
		}
	}
}
