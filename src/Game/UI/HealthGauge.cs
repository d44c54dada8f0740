/*
 * Shows a ratio by setting the x scale of the foreground transform.
 */
using UnityEngine;

namespace Game.UI{
	public class HealthGauge : MonoBehaviour {
		public Transform gaugeForeground;

		//------------------

		public void setRatio(float _r){
			Vector3 locScal = gaugeForeground.transform.localScale;
			// Clamps the ratio, so 1.4 shows a full bar and -0.2 an empty one.
			locScal.x = Mathf.Clamp01(_r);
			gaugeForeground.transform.localScale = locScal;
		}	
	}
}
