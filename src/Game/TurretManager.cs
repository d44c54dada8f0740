/*
 * Holds the active turret list as a scene singleton and forwards touches, fixed updates, enable
 * requests and bullet hits to each turret in it. setTurret loads a turret prefab from Resources,
 * creates it under the turret parent and rebuilds the list, adding an auto turret for rarity 1 or
 * 3. The manager also owns the parents that fired objects live under, so reset, stopRigidBody and
 * destroyAllObjects can clear or freeze them in bulk. Inst is assigned in Start, so code that
 * reaches it must run after this component starts.
 */
using UnityEngine;
using Util;
using Game.Weaponry;
using Game.Objects;
using Game.Data;

//DO NOT USE unity's call to the turret's start or progarm will break

namespace Game {
	public class TurretManager : MonoBehaviour {
		public static TurretManager Inst;

		public GameObject turretParent;
		public GameObject objectParent;
		public GameObject lowerObjectParent;

		public Weaponry.Turret autoRareTurret;
		public Weaponry.Turret autoEpicTurret;

		/// <summary>
		/// setTurret must succeed before reset, onTouch, onTouchEnd or onFixedUpdate run, because
		/// Array.ForEach throws on a null array.
		/// </summary>
		public Weaponry.Turret[] turrets = null;

		/// <summary>
		/// Keeps the point from onTouch for requestTouch and requestTouchEnd, because the
		/// Array.ForEach delegates take only the turret.
		/// </summary>
		private Vector3 _touchPoint;
		private int _currentWaveNumber;

		//-------------

		void Start () {
			Inst = this;
		}

		public void reset(bool _resetLowerMissiles=true){
			// Lower objects are cleared too unless the caller opts out; afterwards every listed
			// turret is re-enabled.
			objectParent.transform.destroyAllChildren();
			if(_resetLowerMissiles){
				lowerObjectParent.transform.destroyAllChildren();
			}
			System.Array.ForEach(turrets, requestTurretEnable);
		}

		public void setTurret(string _assetPath, int _weaponID, int _rarity){
			var turretAsset = Resources.Load(_assetPath) as GameObject;
			if(turretAsset != null){
				Weaponry.Turret extraTurret = null;
				// Rarity 1 adds the rare auto turret and 3 adds the epic one; any other value
				// gives a single-turret list.
				if(_rarity == 1){
					extraTurret = autoRareTurret;
				}else if(_rarity == 3){
					extraTurret = autoEpicTurret;
				}
				GameObject turret = Instantiate(turretAsset, turretParent.transform);
				Weaponry.Turret turrettComp = turret.GetComponent<Weaponry.Turret>();
				if(turrettComp != null){
					// The list is replaced, not appended to, so it has length 2 with an extra
					// turret and 1 without. If the prefab has no Turret component, the previous
					// list stays as it was.
					turrets = new Weaponry.Turret[1 + (extraTurret != null ? 1 : 0)];
					turrets[0] = turrettComp;

					if(extraTurret != null){
						turrets[1] = extraTurret;
					}
				}
			}else{
				Debug.Log("Weapon asset is not found: " + _assetPath);
			}
		}

		public void onTouch(Vector3 _worldPoint){
			_touchPoint = _worldPoint;
			System.Array.ForEach(turrets, requestTouch);
		}

		public void onTouchEnd(Vector3 _worldPoint){
			// Turrets get the last point stored by onTouch, not this method's argument.
			System.Array.ForEach(turrets, requestTouchEnd);
		}
		
		public void onFixedUpdate(){
			System.Array.ForEach(turrets, requestFixedUpdate);
		}

		public void onBulletHit(Bullet _b, HostileObject _h, float _dealtDamage, bool _isKillingBlow, bool _isPhysical = true){
			for(int i = 0, l = turrets.Length; i < l; ++i){
				turrets[i].onBulletHit(_b, _h, _dealtDamage, _isKillingBlow, _isPhysical);
			}
		}

		//-----------

		private void requestTouch(Turret _t){
			_t.onTouchInput(_touchPoint);
		}

		private void requestTouchEnd(Turret _t){
			_t.onTouchEnd(_touchPoint);
		}

		private void requestFixedUpdate(Turret _t){
			_t.onFixedUpdate();
		}

		private void requestTurretEnable(Turret _t){
			_t.onTurretEnabled();
		}

		public void stopRigidBody(){
			// Clears forced updates on each bullet, then destroys every Rigidbody2D under both
			// parents, so physics stops moving them. Destroy takes effect at the end of the frame.
			var bullets = objectParent.GetComponentsInChildren<Bullet>();
			foreach(var b in bullets){
				b.forceUpdateWhileSleeping = false;
			}
			var rigids = objectParent.GetComponentsInChildren<Rigidbody2D>();
			foreach(var r in rigids){
				Destroy(r);
			}

			bullets = lowerObjectParent.GetComponentsInChildren<Bullet>();
			foreach(var b in bullets){
				b.forceUpdateWhileSleeping = false;
			}
			rigids = lowerObjectParent.GetComponentsInChildren<Rigidbody2D>();
			foreach(var r in rigids){
				Destroy(r);
			}
		}

		public void destroyAllObjects(){
			var bullets = objectParent.GetComponentsInChildren<Bullet>();
			foreach(var b in bullets){
				// Goes through destroySelf rather than Destroy, so fused effects are released and
				// death sounds play, as in Bullet.destroySelf with _byCollision false.
				b.destroySelf();
			}
			bullets = lowerObjectParent.GetComponentsInChildren<Bullet>();
			foreach(var b in bullets){
				b.destroySelf();
			}
		}

		//----------------
		//	FIRE EFFECTS
		//----------------

		public Bullet instantiateBullet(Bullet _b){
			// Returns null when objectParent is unset, so callers must check the result.
			if(objectParent != null){
				return Instantiate(_b, objectParent.transform);
			}
			return null;
		}

		public GameObject instantiateBullet(GameObject _b){
			if(objectParent != null){
				return Instantiate(_b.gameObject, objectParent.transform);
			}
			return null;
		}
	}
}
