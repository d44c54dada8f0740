using System.Collections.Generic;
using UnityEngine;

using Game.FX;
using Game.Objects;
using Util;

namespace Game.Weaponry {
	/// <summary>
	/// Base projectile: lifetime countdown, spin and turn, per-collider hit cooldown, and
	/// durability through life.
	/// </summary>
	public abstract class Bullet : MonoBehaviour {
		[Header("Hit power settings")]
		public float damage = 10;
		public float damageMultiplier = 1;

		[Header("Lifetime settings")]
		public float lifeTime = 4;
		public float life = 1;

		public bool spinChildren = true;

		[Header("Layer settings")]
		public bool isPlayerEntity;

		public float criticalChance;

		[Header("Hit restriction settings")]
		public float nextHitDelay = 0.2f;
		public bool requiresRigidBodyToHit = true;
		public bool destroysSelfOnCollide = true;

		[Header("FX settings")]
		public string onHitSFX = string.Empty;

		public string onDeathSFX = string.Empty;

		public bool destroyFXOnlyOnCollision = true;

		[Header("Turn/spin settings")]
		[Tooltip("This just spins the object")]
		public Vector3 spinEulerAngle;
		public bool randomlyInvertSpinOnStart;

		[Tooltip("This will turn the velocity. Turning angle is per second in degree")]
		public float turnAngle;

		public FusedObject fusedFX;

		public GameObject destroyFX;
		public Vector3 destroyFXOffset;

		public GameObject hitFX;
		public Vector3 hitFXOffset;

		//missile becomes sleep soon when it is mounted on the turret and cannot fly
		//in that case, this sets the bullet returns force update even when asleep
		public bool forceUpdateWhileSleeping;

		[HideInInspector] public Weapon firedWeapon;
		[HideInInspector] public Vector3 firePositionOffset; //need to correct positions

		//----------------

		protected float _lifeTime;
		protected Dictionary<int, float> _nextHitDelayMap;

		protected Rigidbody2D _mainRigidBody;

		//----------------

		protected virtual void Awake(){
			_lifeTime = lifeTime;
			// The map exists only when a delay is set; onCollide uses it only under the same
			// check.
			if(nextHitDelay > 0){
				_nextHitDelayMap = new Dictionary<int, float>();
			}
		}
		// Use this for initialization
		protected virtual void Start(){
			//Listens on start when you instantiate the bullet
			getMainRigidBody();
			var e = gameObject.GetComponent<PhysicsEvents>();
			if(e != null){
				e.onCollision2DStart += onPhysicalCollision;
				e.onTrigger2DStart += onTriggerCollision;
				e.onTrigger2DSustain += onTriggerCollision;
			}

			if(randomlyInvertSpinOnStart){
				// 50% chance to reverse the spin.
				if(Random.Range(0f, 1f) < 0.5f){
					spinEulerAngle = -spinEulerAngle;
				}
			}
		}

		protected void FixedUpdate(){
			if(GameControl.isPlayingGame()){
				// A sleeping body skips updates unless forced; a bullet with no body always
				// updates.
				if(forceUpdateWhileSleeping || _mainRigidBody == null || !_mainRigidBody.IsSleeping()){
					// Skips steps with a zero time step, such as while paused.
					if(Time.fixedDeltaTime > 0){
						onFixedUpdate();
					}
				}
			}
		}

		protected Rigidbody2D getMainRigidBody(){
			if(_mainRigidBody == null){
				_mainRigidBody = gameObject.GetComponent<Rigidbody2D>();
			}
			return _mainRigidBody;
		}

		public Vector2 getBulletVelocity(){
			if(getMainRigidBody() != null){
				return _mainRigidBody.velocity;
			}
			return new Vector2(0, 0);
		}

		public virtual void setBulletVelocity(Vector2 _velocity){
			if(getMainRigidBody() != null){
				_mainRigidBody.velocity = _velocity;
			}
		}

		public void setBulletLife(float _life){
			life = _life;
		}

		public void setBulletLifetime(float _time){
			_lifeTime = _time;
		}

		public void setBulletDamage(float _damage){
			damage = _damage;
		}

		protected float appliedChargeValue = 1f;

		public virtual void applyCharge(float _chargeRatio){
			appliedChargeValue = _chargeRatio;
		}

		public float getRemainingLifetime(){
			return _lifeTime;
		}

		//--------------------

		protected virtual void onFixedUpdate(){
			_lifeTime -= Time.fixedDeltaTime;
			if(_lifeTime < 0){
				destroySelf();
			}else{
				if(spinEulerAngle != Vector3.zero){ //spins the sprite. That's all
					spinBy(spinEulerAngle * Time.fixedDeltaTime, !spinChildren);
				}
				if(turnAngle != 0){
					turnBy(turnAngle * Time.fixedDeltaTime);
				}
			}
		}

		protected void onPhysicalCollision(GameObject _self, PhysicsEvents _evt, Collision2D _collision){
			if(GameControl.isPlayingGame()){
				// Uses the first contact point, or the other collider's position if there are no
				// contacts.
				var pos = _collision.contacts.Length > 0 ? (Vector3)_collision.contacts[0].point : _collision.collider.transform.position;
				onCollide(_collision.collider, _collision.collider.attachedRigidbody, pos);
			}
		}

		protected void onTriggerCollision(GameObject _self, PhysicsEvents _evt, Collider2D _against){
			if(GameControl.isPlayingGame()){
				// Midpoint between the other collider's closest bound point and its centre.
				var pos = (_against.bounds.ClosestPoint(_self.transform.position) + 
					_against.transform.position) / 2; //Gives the closest point to the object on the against object's boundary
				onCollide(_against, _against.attachedRigidbody, pos);
			}
		}

		//This one only stops damaging until delay is over. Still collides.
		//Returns true if the collision is considered successfully.
		protected virtual bool onCollide(Collider2D _againstCollider, Rigidbody2D _againstRigidBody, Vector3 _collidePosition){
			if(_againstCollider != null){
				if(nextHitDelay > 0){ //to prevent multi-collision from multi-colliders
					int colliderId = _againstCollider.GetInstanceID();
					// Keyed by collider ID, so each collider has its own cooldown; a hit inside
					// the window is dropped.
					if(_nextHitDelayMap.ContainsKey(colliderId) && _nextHitDelayMap[colliderId] > Time.fixedTime){
						return false;
					}
					// Example: fixedTime 5.0 and delay 0.2 block that collider until 5.2.
					_nextHitDelayMap[colliderId] = Time.fixedTime + nextHitDelay;
				}
					
				float dmg = damage;

				if(Random.Range(0f, 1f) < criticalChance){
					dmg = onCriticalHit(_againstCollider);
				}

				var against = _againstCollider.GetComponent<Entity>();
				// Falls back to the parent, so child colliders still find their entity.
				if(against == null){
					against = _againstCollider.GetComponentInParent<Entity>();
				}
				if(against != null){ //Some enemies have multiple colliders attached
					// Passes the rolled damage, critical or base, to the entity.
					against.onHitBy(this, dmg, damageMultiplier); //reduces its life
					inflictSpecialEffect(against);
					reportHitToWeapon(against); //reports damage to turret
					// Durability falls by the entity's damageToBullet, or by 1 for a non-entity
					// hit.
					life -= against.damageToBullet;
				}else{
					life -= 1;
				}

				playHitSFX();
				showHitGFX(_collidePosition);
			}
			// Also checked when the collider is null.
			if(life <= 0){
				destroySelfOnCollide(_againstCollider);
			}
			return true;
		}

		//Callback for when its holded by player and mouse/touch is released
		//So that saved bullet can be fired on purpose
		//Optional calls for customization
		public virtual void inflictSpecialEffect(Entity _h){} //serves as extension point
		public virtual void onReleasedHolding(Weapon _w){}

		protected virtual float onCriticalHit(Collider2D _against){
			return damage;
		}

		protected virtual void reportHitToWeapon(Entity _against){
			if(firedWeapon != null){
				firedWeapon.onBulletHit(this, _against);
			}
		}

		protected virtual void destroySelfOnCollide(Collider2D _against){
			// When requiresRigidBodyToHit is set, a bullet is destroyed only with a non-null
			// collider.
			if(!requiresRigidBodyToHit || _against != null){ //if _against is null, collision is triggered by static objet / wall
				destroySelf(true);
			}
		}

		public virtual void destroySelf(bool _byCollision = false){
			if(fusedFX != null){ //if something is fused on the bullet
				// The fused FX is moved off the bullet first so it outlives it and runs its fuse
				// time.
				fusedFX.transform.parent = transform.parent;
				fusedFX.destroyIn(fusedFX.fuseTime);
			}
			if(!destroyFXOnlyOnCollision || _byCollision){
				showDestroyGFX();
			}
			playDeathSFX();
			Destroy(gameObject);
		}

		protected virtual void showDestroyGFX(){
			if(destroyFX != null){
				VanillaFXConatiner.instantiate(destroyFX, transform.position + destroyFXOffset);
			}
		}

		protected virtual void showHitGFX(Vector3 _position){
			if(hitFX != null){
				VanillaFXConatiner.instantiate(hitFX, _position + hitFXOffset);
			}
		}

		public void spinBy(Vector3 _spin, bool _reverseChildren = false){
			transform.Rotate(_spin);
			if(_reverseChildren){
				foreach(Transform t in transform){
					// Children turn the other way, so they keep their world rotation.
					t.Rotate(-_spin);
				}
			}
		}

		public void turnBy(float _angleInDeg, bool _alsoSpin = true){
			Vector2 origVelocity = getBulletVelocity();
			// Rotates velocity; by default also spins the sprite to match.
			setBulletVelocity(origVelocity.rotate(_angleInDeg * Mathf.Deg2Rad, false));
			if(_alsoSpin){
				spinBy(new Vector3(0, 0, _angleInDeg));
			}
		}

		//-------------

		protected virtual GameObject addBulletObject(Bullet _b){
			return LayerManager.Inst.instantiateBullet(_b.gameObject,
				isPlayerEntity ? LayerManager.LAYER_PLAYER_BULLET : LayerManager.LAYER_ENEMY_BULLET);
		}

		protected virtual void playHitSFX(){
			if(onHitSFX.Length > 0){
				GameControl.PlaySFX(onHitSFX, 2);
			}
		}

		protected virtual void playDeathSFX(){
			if(onDeathSFX.Length > 0){
				GameControl.PlaySFX(onDeathSFX,0);
			}
		}
	}
}
