/*
 * A burst trigger in which each shot fires only with probability chanceToFire. A skipped shot
 * still uses up its slot in the burst, and a chance of 0 or less never fires.
 */
using System;
using UnityEngine;
using DG.Tweening;
using Game.Objects;
using Game.FX;
using Game.Weaponry;
using Util;

namespace Game.Weaponry.Triggers {
    public class ChancedBurstFireTrigger : BurstFireTrigger {
        public float chanceToFire = 1.0f;

        protected override void trigger () {
            if (chanceToFire >= 1f || UnityEngine.Random.Range(0, 1f) < chanceToFire) {
                base.trigger();
            }
        }
	}
}
