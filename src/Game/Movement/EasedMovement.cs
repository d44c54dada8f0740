/*
 * Moves an object by a fixed offset from the position captured at start or repeat, scaled each
 * step by an eased progress value. It moves the transform, in world or local space, or else the 2D
 * rigidbody, and the completion hook applies the full offset. The start, step, repeat and
 * completion hooks and phaseRatio come from the scheduled job base.
 */
using UnityEngine;

namespace Game.Movement {
    public class EasedMovement : ScheduledMovement {
        public enum EasingMode {
            LINEAR,
            QUADRATIC_IN,
            QUADRATIC_OUT,
            QUADRATIC_IN_OUT,
            SINE,
        }

        public EasingMode easeType = EasingMode.QUADRATIC_OUT;

        public Vector2 moveAmount;
        public bool useTransformInstead = false;
        public bool useLocalTransformPosition = false;

        protected Vector3 basePosition;

        protected override void Start() {
            base.Start();
        }

        protected override void OnStart() {
            SetInitialPosition();
        }

        protected override void OnRepeat() {
            SetInitialPosition();
        }

        protected override void OnStep() {
            UpdatePosition(GetEasedPhase());
        }

        protected override void OnComplete() {
            UpdatePosition(1f);
        }

        protected virtual void UpdatePosition(float ratio = 1f) {
            if(useTransformInstead == true) {
                if(useLocalTransformPosition == true) {
                    // Position is base plus offset times ratio, e.g. base (1,0), offset (4,2) and
                    // ratio 0.5 give (3,1).
                    transform.localPosition = (Vector3)moveAmount * ratio + basePosition;
                }
                else {
                    transform.position = (Vector3)moveAmount * ratio + basePosition;
                }
            }
            else {
                // The rigidbody path sets only x and y; the base z is dropped by the cast.
                rigid2D.position = moveAmount * ratio + (Vector2)basePosition;
            }
            
        }

        protected void SetInitialPosition() {
            if(useTransformInstead == true) {
                if(useLocalTransformPosition == true) {
                    basePosition = transform.localPosition;
                }
                else {
                    basePosition = transform.position;
                }
            }
            else {
                basePosition = rigid2D.position;
            }
            
        }

        protected float GetEasedPhase() {
            float p = phaseRatio;
            switch(easeType) {
                case EasingMode.LINEAR: {
                    return p;
                }
                case EasingMode.QUADRATIC_IN: {
                    return p * p;
                }
                case EasingMode.QUADRATIC_OUT: {
                    // p 0.5 gives 0.75: fast start, slow finish.
                    return p * (2 - p);
                }
                case EasingMode.QUADRATIC_IN_OUT: {
                    float d = p * 2;
                    // The first half eases in: p 0.25 gives d 0.5 and a result of 0.125.
                    if(d < 1) return d * d / 2;
                    
                    d--;
                    // The second half eases out: p 0.75 gives d 0.5 after the decrement and a
                    // result of 0.875.
                    return -((d * (d - 2)) - 1) / 2;
                }
                case EasingMode.SINE: {
                    // One full sine cycle over the phase: 0 at both ends, 1 at p 0.25 and -1 at p
                    // 0.75, so the motion swings out and back through the base.
                    return Mathf.Sin(p * 2 * Mathf.PI);
                }
            }

            return p;
        }
    }
}
