/*
 * Ends an entity once its countdown lifetime drops below zero. When area restriction is on, it
 * also ends the entity as soon as its position leaves the bounds.
 */
using UnityEngine;

namespace Game.Objects{
	public class TimedEntity : Entity {
		[Header("Lifetime settings")]
		public float lifeTime = 10;

		public bool useAreaRestriction;
		public Bounds areaRestriction;

		public bool showFXOnExpire;

		//-------------------

		protected override void onFixedUpdate(){
			base.onFixedUpdate();
			lifeTime -= Time.fixedDeltaTime;
			if(lifeTime < 0){
				destroyByExpiry();
			}else if(useAreaRestriction){
				if(!areaRestriction.Contains(transform.position)){
					destroyByExpiry();
				}
			}
		}

		/// <summary>
		/// Goes through onDestroyed when showFXOnExpire is set, and straight to destroyObject
		/// otherwise.
		/// </summary>
		protected void destroyByExpiry(){
			if(showFXOnExpire){
				onDestroyed();
			}else{
				destroyObject();
			}
		}
	}
}
