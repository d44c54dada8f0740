/*
 * Holds a per-hit copy of a HostileObject's damage resistances plus a multiplier;
 * getModifiedProperty builds one and lets each active status effect adjust it before onHitBy
 * computes damage.
 */
using UnityEngine;

namespace Game.Objects
{
    /// <summary>
    /// Tempered property for hostile objects.
    /// </summary>
    public class HostileObjectTemperedProperty
    {
        public float damageFixedResist;
        public float damageRatioResist;
        public float damageToBullet = 1;
        /// <summary>
        /// Applied after resistances, then floored: 10 damage, 0.5 ratio, 2 fixed gives 3, doubled
        /// to 6.
        /// </summary>
        public float damageMultiplier = 1f;
        public HostileObjectTemperedProperty(HostileObject _o, float _damageMultiplier = 1)
        {
            damageFixedResist = _o.damageFixedResist;
            damageRatioResist = _o.damageRatioResist;
            damageToBullet = _o.damageToBullet;
            damageMultiplier = _damageMultiplier;
        }
    }
}
