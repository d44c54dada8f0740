using Game.FX;
using Game.Procs;
using Game.UI;
using Game.Weaponry;
using System;
using UnityEngine;

namespace Game.Objects
{
    /// <summary>
    /// Child class of entity that triggers damage and death animations
    /// </summary>
    public class AnimatedBossEntity : Entity
    {

        /// <summary>
        /// Animator to trigger an animation
        /// </summary>
        public Animator targetAnimator;

        /// <summary>
        /// Key of the shortcut to trigger damage animation
        /// </summary>
        public string damageAnimationTrigger;

        /// <summary>
        /// Key of the shortcut to trigger death animation
        /// </summary>
        public string deathAnimationTrigger;


        /// <summary>
        /// Key of the shortcut to trigger attack animation
        /// </summary>
        public string attackAnimationTrigger;


        /// <summary>
        /// Key of the shortcut to trigger attack external animation
        /// </summary>
        public string attackFinishAnimationTrigger;

        /// <summary>
        /// damage will be recored until accum. reaches this value
        /// </summary>
        public float damageAnimationHealth;


        /// <summary>
        /// GameObject to instantiate when damaged
        /// </summary>
        public GameObject damageGFX;

        /// <summary>
        /// FX on death
        /// </summary>
        public FusedObject fusedFX;

        /// <summary>
        /// Scheduled job enabled on death
        /// </summary>
        public ScheduledJob deathScheduledAction;

        /// <summary>
        /// Health untill damage animation treggered
        /// </summary>
        protected float healthUntilDmageAnimation;



        protected override void Start()
        {
            base.Start();

            healthUntilDmageAnimation = damageAnimationHealth;
        }

        /// <summary>
        /// Called before damaging target
        /// </summary>
        /// <param name="_b"></param>
        /// <param name="_damage"></param>
        /// <param name="_isPhysical"></param>
        /// <returns></returns>
        public override bool getDamaged(Bullet _b, float _damage, bool _isPhysical = true)
        {
            // invulnerabilityDuration counts down every physics step, so zero or below means the
            // entity can be hurt; hits during the window do not advance the animation counter.
            if (invulnerabilityDuration <= 0)
            {
                // Damage accumulates across hits; e.g. with damageAnimationHealth 50, hits of 20,
                // 20 and 15 fire the damage animation on the third hit.
                healthUntilDmageAnimation -= _damage;

                if (healthUntilDmageAnimation <= 0)
                {

                    // Resets to the full threshold rather than carrying the overshoot, so in the
                    // example above the 5 extra points are discarded.
                    healthUntilDmageAnimation = damageAnimationHealth;

                    triggerAnimation(damageAnimationTrigger);

                    if (damageGFX != null)
                    {
                        VanillaFXConatiner.instantiate(damageGFX, transform.position);
                    }

                }

            }

            // Runs after the animation bookkeeping, so a killing blow that also crosses the
            // threshold plays the damage trigger before the death trigger.
            return base.getDamaged(_b, _damage, _isPhysical);
        }

        /// <summary>
        /// Triggers  the destroy animation of this target
        /// </summary>
        protected override void showDestroyGFX()
        {
            base.showDestroyGFX();
            if (fusedFX != null)
            {
                // Reparenting to this object's parent keeps the death FX alive when this game
                // object is destroyed right after.
                fusedFX.transform.parent = transform.parent;
                fusedFX.destroyIn(fusedFX.fuseTime);
            }
            triggerAnimation(deathAnimationTrigger);

            //schefuled stuff
            if (deathScheduledAction != null)
            {
                // Enabling the job here ties its start to the moment of death.
                deathScheduledAction.enabled = true;
            }
        }

        /// <summary>
        /// Triggers the external animation of this target
        /// </summary>
        public void triggerAnimation(string key)
        {
            // Missing animator or empty key is a no-op, so bosses without that animation can leave
            // the trigger blank.
            if (targetAnimator != null && !String.IsNullOrEmpty(key))
            {
                targetAnimator.SetTrigger(key);
            }
        }
    }
}
