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
			var body = gameObject.GetComponent<Rigidbody>();
			if(body != null){
				// A sleeping body keeps its resting state unless forceAwake is set.
				if(!body.IsSleeping() || forceAwake){
					body.velocity = initialVelocity;
				}
			}
			var body2D = gameObject.GetComponent<Rigidbody2D>();
			if(body2D != null){
				if(!body2D.IsSleeping() || forceAwake){
					// Rigidbody2D takes only x and y; the z of initialVelocity is ignored.
					body2D.velocity = new Vector2(initialVelocity.x, initialVelocity.y);
				}
			}
		}
	}
}
