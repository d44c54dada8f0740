/*
 * Holds a fuse time and destroys its own GameObject after a given delay in seconds.
 */
using UnityEngine;

namespace Game.FX {
    public class FusedObject : MonoBehaviour {
        public float fuseTime = 1;

        public virtual void destroyIn(float _fuseTime) {
            Destroy(gameObject, _fuseTime);
        }
    }
}
