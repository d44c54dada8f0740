using UnityEngine;

using Game.Logic;

namespace Game.Logic.UI {
	/// <summary>
	/// Sets the tutorial stuffs schedule
	/// </summary>
	public class ScheduledTooltip : ScheduledJob {
		/// <summary>
		/// What the tooltip should say
		/// </summary>
		[TextArea( 3, 5 )]
		public string tooltipText;

		/// <summary>
		/// Where the textbox should be displaed
		/// </summary>
		public Vector3 tooltipPosition;

		/// <summary>
		/// Sets how long the text should last
		/// </summary>
		public float tooltipLifetime = 10f;

		/// <summary>
		/// Start and each repeat show the same tooltip, so a repeating job re-shows it every cycle.
		/// </summary>
		protected override void OnStart() {
			GameControl.ShowTooltip( tooltipText, tooltipPosition, tooltipLifetime );
		}

		protected override void OnRepeat() {
			GameControl.ShowTooltip( tooltipText, tooltipPosition, tooltipLifetime );
		}
	}
}
