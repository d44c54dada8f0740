using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Game.Logic;
using Game.Objects;

namespace Game {
	/// <summary>
	/// Encapsulates the logic that links block matching to skills.
	/// </summary>
	public class MainScript : MonoBehaviour {
		/// <summary>
		/// Triggers relevant match events when tiles getting destroyed
		/// </summary>
		public BlockMatcherLine blockMatcher;
		public Game.Logic.BlockSkillController skillController;
		public Camera mainCamera;

		void Awake() {
			// The frame rate is capped at 60 before any Start runs.
			Application.targetFrameRate = 60;
		}

		// Connects BlockMatcher with BlockSkillController.
		void Start() {
			this.blockMatcher.OnBlocksRemoved += this.ProcessBlockRemoval;
		}

		private void ProcessBlockRemoval( List<Block> blocks, Vector2 screenClickPoint ) {
			// While interaction is blocked or there is no player, removed blocks are neither used
			// nor disposed.
			if ( GameControl.canInteractWithGame() && PlayerEntity.hasInstance ) {
				if ( blocks.Count > 0 ) {
					// The skill type comes from the first block; the count sets its strength and
					// the click is converted to world space.
					this.skillController.ProcessSkill( blocks[ 0 ].type, blocks.Count, this.mainCamera.ScreenToWorldPoint( screenClickPoint ) );
				}
				blocks.ForEach( b => { b.Dispose(); } );
			}
		}

		// Deactivates the game connection between BlockMatcher and BlockSkillController
		void OnDestroy() {
			// Unsubscribes so the matcher does not call into a destroyed object.
			this.blockMatcher.OnBlocksRemoved -= this.ProcessBlockRemoval;
		}
	}
}
