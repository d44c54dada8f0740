using UnityEngine;

namespace Game.Objects
{
	/// <summary>
	/// Force moves gameboject in the Lissajous curve
	/// </summary>
	public class PlayerAutoMovement : MonoBehaviour
	{
		/// <summary>
		/// Bounds to move
		/// </summary>
		public Bounds movementRegion;
		
		/// <summary>
		/// periods
		/// </summary>
		public Vector3 sinePeriods;
		
		/// <summary>
		/// phase 
		/// </summary>
		float _phase = 0;
		
		/// <summary>
		/// Moves along the curve every physics step
		/// </summary>
		void FixedUpdate()
		{
			// Time runs at half speed while the shutter opens, slowing the path.
			var dt = Control.ShutterTouchControl.isShutterOpening() ? Time.fixedDeltaTime / 2 : Time.fixedDeltaTime;
			_phase += dt;
			
			// t advances 2π per second of phase, so a period value is in seconds per cycle.
			var t = Mathf.PI * 2 * _phase;
			
			// A period of zero or less pins that axis to the center, avoiding division by zero.
			var x = sinePeriods.x > 0 ? movementRegion.extents.x * Mathf.Sin(t / sinePeriods.x) : 0;
			var y = sinePeriods.y > 0 ? movementRegion.extents.y * Mathf.Sin(t / sinePeriods.y) : 0;
			var z = sinePeriods.z > 0 ? movementRegion.extents.z * Mathf.Sin(t / sinePeriods.z) : 0;
			
			// Motion stays inside movementRegion since sine is within ±1 of the extents.
			Vector3 nextPos = new Vector3(movementRegion.center.x + x, movementRegion.center.y + y, movementRegion.center.z + z);
			
			transform.position = nextPos;
		}
	}
}
