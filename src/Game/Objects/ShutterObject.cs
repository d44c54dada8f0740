using UnityEngine;

namespace Game.Objects
{
	/// <summary>
	/// Shutter object to move laterally
	/// </summary>
	public class ShutterObject : MonoBehaviour
	{
		/// <summary>
		/// Position to close
		/// </summary>
		public float closePosition;

		/// <summary>
		/// Velocity going to open
		/// </summary>
		public float openVelocity = -40f;

		/// <summary>
		/// Position to open
		/// </summary>
		public float openPosition = -9f;

		/// <summary>
		/// Velocity going to close
		/// </summary>
		public float closeVelocity = 40f;


		/// <summary>
		/// Called to move to open position
		/// </summary>
		/// <param name="_time"></param>
		public void open(float _time)
		{
			capPosition(transform.position.x + openVelocity * _time);
		}

		/// <summary>
		/// Called to move to close position
		/// </summary>
		/// <param name="_time"></param>
		public void close(float _time)
		{
			capPosition(transform.position.x + closeVelocity * _time);
		}

		/// <summary>
		/// Cap the position of this
		/// </summary>
		/// <param name="_positionValue"></param>
		private void capPosition(float _positionValue)
		{

			Vector3 position = transform.position;
			// Handles either direction of travel, so open can sit on either side of close.
			if (openPosition < closePosition)
			{
				// Each step moves by velocity*time then clamps, so the shutter stops exactly at an
				// end.
				position.x = Mathf.Clamp(_positionValue, openPosition, closePosition);
			}
			else
			{
				position.x = Mathf.Clamp(_positionValue, closePosition, openPosition);
			}
			transform.position = position;

		}

	}

}
