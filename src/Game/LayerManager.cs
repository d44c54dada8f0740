/*
 * Maps five integer layer ids to parent transforms and instantiates bullets and entities under
 * them, returning null for an unknown id. A static reference set in Start gives other code access
 * to the instance. Bullets placed through the positioned overload are offset in z by layer, so
 * player and enemy bullets end up on opposite sides of their spawn depth.
 */
using UnityEngine;

using Game;
using Game.Weaponry;
using Game.Objects;

namespace Game {
    public class LayerManager : MonoBehaviour {
        public Transform playerEntityLayer;
            /// <summary>
            /// Each id is a case of getLayerById; any id outside 0 to 4 yields no parent and no
            /// instance.
            /// </summary>
            public const int LAYER_PLAYER = 0;
        public Transform enemyEntityLayer;
            public const int LAYER_ENEMY = 1;
        public Transform playerBulletLayer;
        	public const int LAYER_PLAYER_BULLET = 2;
		public Transform enemyBulletLayer;
            public const int LAYER_ENEMY_BULLET = 3;
        public Transform alwaysCollisionLayer;
            public const int LAYER_ALL_COLLISION = 4;

		public static LayerManager Inst;

        private void Start() {
            Inst = this;
        }

        public Bullet instantiateBullet(Bullet _b, int _layer) {
            Transform t = getLayerById(_layer);
            if(t != null) {
                return Instantiate(_b, t);
            }
			return null;
        }

        public Bullet instantiateBullet(Bullet _b, int _layer, Vector3 _position) {
            Transform t = getLayerById(_layer);
            if(t != null) {
                if(_layer == LAYER_PLAYER_BULLET) {
                    // Player bullets get z + 0.1 and enemy bullets z - 0.1; e.g. spawn z 0 gives
                    // 0.1 and -0.1, while other layers keep z.
                    _position = new Vector3(_position.x, _position.y, _position.z + 0.1f);
                }
                else if (_layer == LAYER_ENEMY_BULLET) {
                    _position = new Vector3(_position.x, _position.y, _position.z - 0.1f);
                }
               return Instantiate(_b, _position, Quaternion.identity, t);
            }
			return null;
        }

        /// <summary>
        /// Takes the prefab's own position as a position relative to the layer transform, since no
        /// position is given.
        /// </summary>
        public GameObject instantiateBullet(GameObject _b, int _layer) {
            Transform t = getLayerById(_layer);
            if(t != null) {
                return Instantiate(_b.gameObject, t);
            }
            return null;
        }

        public GameObject instantiateEntity(GameObject _prefab, int _layer, Vector3 _position) {
            Transform t = getLayerById(_layer);
			if (t != null) {
				return Instantiate(_prefab, _position, Quaternion.identity, t);
			}
			return null;
        }

        /// <summary>
        /// Returns active children only, as GetComponentsInChildren does by default.
        /// </summary>
        public Entity[] getEnemyEntities() {
            return enemyEntityLayer.GetComponentsInChildren<Entity>();
        }

        private Transform getLayerById(int _layerID) {
            switch(_layerID) {
                case LAYER_PLAYER:
                    return playerEntityLayer;
                case LAYER_ENEMY:
                    return enemyEntityLayer;
                case LAYER_PLAYER_BULLET:
                    return playerBulletLayer;
                case LAYER_ENEMY_BULLET:
                    return enemyBulletLayer;
                case LAYER_ALL_COLLISION:
                    return alwaysCollisionLayer;
            }
            // Unknown ids fall through to null, which each instantiate method turns into a null
            // result.
            return null;
        }
    }
}
