using UnityEngine;

//Gives initial forces on start. For some reason, checks sleeping because starting velocity
//does wake up the body itself

namespace Game{
	public class RigidbodySetup : MonoBehaviour {
		public Vector3 initialVelocity = new Vector3();
		public bool forceAwake;

		//-----------------

		// Use this for initialization
		void Start () {
			var r = gameObject.GetComponent<Rigidbody>();
			if(r != null){
				// A sleeping body keeps its resting state unless forceAwake is set.
				if(!r.IsSleeping() || forceAwake){
					r.velocity = initialVelocity;
				}
			}
			var r2 = gameObject.GetComponent<Rigidbody2D>();
			if(r2 != null){
				if(!r2.IsSleeping() || forceAwake){
					// Rigidbody2D takes only x and y; the z of initialVelocity is ignored.
					r2.velocity = new Vector2(initialVelocity.x, initialVelocity.y);
				}
			}
		}
	}
}
