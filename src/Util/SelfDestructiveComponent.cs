/*
 * Destroys its game object lifeTime seconds after Start; a zero or negative lifeTime keeps it
 * alive.
 */
using UnityEngine;

namespace Util
{
    public class SelfDestructiveComponent : MonoBehaviour
    {
        public float lifeTime = 1f;

        void Start()
        {
            if (lifeTime > 0) Destroy(gameObject, lifeTime);
        }
    }
}
