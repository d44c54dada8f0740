/*
 * Caches this object's 2D and 3D rigidbodies, either possibly null, before the base job's Start
 * runs, for derived movements.
 */
using UnityEngine;

namespace Game.Movement {
    public abstract class ScheduledMovement : ScheduledJob {
        protected Rigidbody2D rigid2D;
        protected Rigidbody rigid3D;

        protected override void Start() {
            rigid2D = GetComponent<Rigidbody2D>();
            rigid3D = GetComponent<Rigidbody>();

            base.Start();
        }
    }
}
