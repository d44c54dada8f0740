/*
 * Registers itself in Awake so a static helper can instantiate prefabs parented under it at a
 * given world position.
 */
using UnityEngine;

namespace Game.FX {
    public class VanillaFXConatiner : MonoBehaviour {
        private static VanillaFXConatiner ME;
        
        private void Awake() {
            ME = this;
        }

        public static GameObject instantiate(GameObject _prefab, Vector3 _position) {
            var go = Instantiate(_prefab);
            go.transform.parent = ME.gameObject.transform;
            go.transform.position = _position;
            return go;
        }
    }
}
