/*
 * Turns Unity's 2D collision-enter, trigger-enter and trigger-stay callbacks into C# events. Each
 * event passes the host object, this component and the contact data, so components such as bullets
 * can subscribe to another object's physics.
 */
using UnityEngine;

namespace Game{
	public delegate void PhysicsCollision2DEvent(GameObject _object, PhysicsEvents _events, Collision2D _collision);
	public delegate void PhysicsCollider2DEvent(GameObject _object, PhysicsEvents _events, Collider2D _collider);

	public class PhysicsEvents : MonoBehaviour{
		public event PhysicsCollision2DEvent onCollision2DStart;
		public event PhysicsCollider2DEvent onTrigger2DStart;
		public event PhysicsCollider2DEvent onTrigger2DSustain;

		//----------------

		private void OnCollisionEnter2D(Collision2D _coll){
			// The null check skips raising the event when nobody has subscribed.
			if(onCollision2DStart != null){
				onCollision2DStart(gameObject, this, _coll);
			}
		}

		private void OnTriggerEnter2D(Collider2D _coll){
			if(onTrigger2DStart != null){
				onTrigger2DStart(gameObject, this, _coll);
			}
		}

		/// <summary>
		/// Unity calls this on every physics step while an overlap lasts, so subscribers get
		/// repeated calls for one contact.
		/// </summary>
		private void OnTriggerStay2D(Collider2D _coll){
			if(onTrigger2DSustain != null){
				onTrigger2DSustain(gameObject, this, _coll);
			}
		}
	}
}
