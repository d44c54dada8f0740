using UnityEngine;
using Game.Weaponry;

namespace Game.Objects.StatusEffect
{
    /// <summary>
    /// Circumstances applied to Hostile objects
    /// </summary>
    public abstract class HostileObjectStatusEffect
    {

        /// <summary>
        /// Duration of this status
        /// </summary>
        public float duration = 9999f;

        /// <summary>
        /// Bullet that inflicted this status
        /// </summary>
        public Bullet inflictorBullet;

        /// <summary>
        /// Interval in seconds to be tick
        /// </summary>
        public float tickInterval = 2f;

        /// <summary>
        /// Prefab of status effect
        /// </summary>
        public GameObject statusEffect;

        /// <summary>
        /// Duration that already applied
        /// </summary>
        protected float _appliedDuration = 0f;

        /// <summary>
        /// Time from last onTick action
        /// </summary>
        protected float _thisTickTime = 0f;

        /// <summary>
        /// active FX
        /// </summary>
        protected GameObject _activeFX = null;

        public HostileObjectStatusEffect(Bullet _inflictor, float _tickInterval = 2, float _duration = 9999)
        {
            inflictorBullet = _inflictor;
            tickInterval = _tickInterval;
            duration = _duration;
        }
        public virtual void onApplied(HostileObject _to)
        {
            //do nothing
        }

        public virtual void onFixedUpdate(HostileObject _h)
        {
            _thisTickTime += Time.fixedDeltaTime;
            _appliedDuration += Time.fixedDeltaTime;

            // Subtracting keeps leftover time, so ticks don't drift; e.g. 0.5 overshoot carries
            // into the next interval.
            if (_thisTickTime >= tickInterval)
            {
                _thisTickTime -= tickInterval;
                onTick(_h);
            }
        }

        public abstract void onTick(HostileObject _h);

        /// <summary>
        /// Called when the damage properties of the target are calculated
        /// </summary>
        /// <param name="_o"></param>
        /// <param name="_p"></param>
        public virtual void temperProperty(HostileObject _o, HostileObjectTemperedProperty _p)
        {
        }

        /// <summary>
        /// If this status is finished and not needed anymore
        /// </summary>
        /// <returns>True if wornout</returns>
        public bool isWornOut()
        {
            // Duration is cumulative fixed time since applied; the 9999 default acts as
            // practically permanent.
            return _appliedDuration >= duration;
        }

        /// <summary>
        /// called after this effect is worn out
        /// </summary>
        /// <param name="_h"></param>
        public virtual void onWornOut(HostileObject _h)
        {
            if (_activeFX != null)
            {
                GameObject.Destroy(_activeFX);
            }
        }

        /// <summary>
        /// Adds FX to status target
        /// </summary>
        /// <param name="_prefab"></param>
        /// <param name="_to"></param>
        /// <param name="_addToBottom"></param>
        public virtual void addFX(GameObject _prefab, HostileObject _to, bool _addToBottom = false)
        {
            if (_prefab != null)
            {
                // Replaces the stored FX reference; an earlier FX is no longer destroyed by
                // onWornOut.
                _activeFX = _to.addFX(_prefab, true, _addToBottom);
            }
        }
    }
}
