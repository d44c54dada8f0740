/*
 * Steers a bullet toward an enemy on each fixed step. A target is chosen in Start, or later by
 * retargeting, by one of three rules: nearest, lowest on screen, or random. The chosen
 * HomingMethod then either turns the velocity by a bounded angle, pushes it toward the target with
 * a capped speed, or does both. While no target exists, a countdown can search again, and
 * ACCELERATE bullets keep gaining speed along their heading. The base bullet update runs last on
 * every step.
 */
using Util;
using Game.Objects;
using UnityEngine;

namespace Game.Weaponry.Bullets {
    public class HomingBullet : Bullet {
        public enum HomingMethod {ROTATE, ACCELERATE, HYBRID};
        public enum TargetingMethod {NEAREST, LOWEST, RANDOM }

        /// <summary>
        /// Used only when setTarget runs. NEAREST ignores enemies below y -4.5, and LOWEST ignores
        /// those below y -100.
        /// </summary>
        public TargetingMethod targetingMethod;
        public HomingMethod homingMethod;
		/// <summary>
		/// Seconds to wait without a target before searching again. Any negative value turns
		/// retargeting off, and 0 searches on every fixed step that has no target.
		/// </summary>
		public float retargetInterval = -1;

        [Header("For homing method ROTATE, must be non-negative")]
        public float searchAngle = 0.05f;    // in radian
        [Header("For homing method ACCELERATE, must be non-negative")]
        public float searchAcceleration = 2f;
        public float maxVelocity = 60f;

        /// <summary>
        /// Unity's overloaded null check treats a destroyed target as null, which sends the bullet
        /// into the no-target branch.
        /// </summary>
        private GameObject _homingTarget;
		private float _retargetDelay;

        protected override void Start() {
            base.Start();
			// Skipping the search keeps a target given through setTarget(GameObject) before Start.
			// In that case _retargetDelay stays 0, so a lost target is searched for again after
			// one step.
			if (_homingTarget == null) {
				setTarget();
			}
        }

        /** Find a target using specific targeting method */
		protected void setTarget() {
			Entity[] enemyCandidates = LayerManager.Inst.getEnemyEntities();
            /* BY NEAREST */
            if (targetingMethod == TargetingMethod.NEAREST) { // cap at bottom of stage
                _homingTarget = findNearestEnemy(enemyCandidates, -4.5f);
            }
            /* BY LOWEST */
            else if (targetingMethod == TargetingMethod.LOWEST) {
                _homingTarget = findLowestEnemy(enemyCandidates, -100);
            }
            /* BY PSUEDO-RANDOM */
            else if (targetingMethod == TargetingMethod.RANDOM) {
                _homingTarget = findRandomEnemy(enemyCandidates);
            }
			// The countdown restarts whether or not a target was found, so a failed search waits a
			// full interval before trying again.
			_retargetDelay = retargetInterval;
        }

        protected GameObject findNearestEnemy (Entity[] _enemies, float _floorCap = -100f) {
            float nearestDistance = float.MaxValue;
			GameObject foundEnemy = null;
			Vector2 thisPos = transform.position;
			foreach (Entity e in _enemies) {
				// remove those too low first
				if (e.transform.position.y >= _floorCap) {
					float dist = ((Vector2)e.transform.position - thisPos).magnitude;
					if (dist < nearestDistance) {
						foundEnemy = e.gameObject;
						nearestDistance = dist;
					}
				}
			}
			return foundEnemy;
        }

        /// <summary>
        /// Finds the smallest y at or above _floorCap. For y values 3, -2 and -150 with a cap of
        /// -100 it picks -2. Ties keep the first entry.
        /// </summary>
        public GameObject findLowestEnemy(Entity[] _enemies, float _floorCap = -100f) {
            float lowestY = float.MaxValue;
			GameObject foundEnemy = null;
			foreach (Entity e in _enemies) {
				if (e.transform.position.y < lowestY) {
                    if (e.transform.position.y >= _floorCap) { 
				        foundEnemy = e.gameObject;
				        lowestY = e.transform.position.y;
                    }
				}
			}
			return foundEnemy;
        }

        public GameObject findRandomEnemy (Entity[] _enemies) {
            if (_enemies.Length > 0) {
                // The integer Random.Range excludes its upper bound, so every index from 0 to
                // Length-1 can be chosen.
                return _enemies[Random.Range(0, _enemies.Length)].gameObject;
            }
            return null;
        }

        public void setTarget(GameObject _target) {
            _homingTarget = _target;
        }

        protected override void onFixedUpdate() {
			if (_homingTarget != null) {
				Vector2 directionToTarget = _homingTarget.transform.position - transform.position;
				Vector2 currentDirection = getBulletVelocity();

				// find the signed angle (CCW is positive) between vector currentDirection moving to directionToTarget
				if (homingMethod == HomingMethod.ROTATE) {
                    // calculate the angle between the current direction and actual direction
                    // percentage = angle / search angle
                    float angleAC = Mathf.Atan2(directionToTarget.y, directionToTarget.x);
                    float angleCC = Mathf.Atan2(currentDirection.y, currentDirection.x);
					// Adding 2π and taking the remainder maps the counter-clockwise gap into [0,
					// 2π). A target at +90° with a heading of 0° gives π/2, and a target at -90°
					// gives 3π/2.
					float angleDiff = (angleAC - angleCC + Mathf.PI * 2) % (Mathf.PI * 2);
                    // now calculate the actual turn needed based on search angle
                    float actualTurnAngle = searchAngle;
                    
					// Below π the target lies counter-clockwise. The turn is the whole gap when
					// that is smaller than searchAngle, otherwise searchAngle, so a gap of π/2
					// with searchAngle 0.05 turns 0.05 rad.
					if (angleDiff < Mathf.PI) {
						if (angleDiff < searchAngle) {
                            actualTurnAngle = angleDiff;
                        }
						else {
							actualTurnAngle = searchAngle;
						}
					}
                    else {
                        // Above π the target lies clockwise. A gap just under 2π is used as is,
                        // because turning by 2π-ε reaches the same heading as turning by -ε. Any
                        // other gap turns by -searchAngle.
                        if (angleDiff > Mathf.PI * 2 - searchAngle) {
                            actualTurnAngle = angleDiff;
                        }
						else {
							actualTurnAngle = -searchAngle;
						}
                    }
					// The same turn is applied to the transform in degrees, relative to its
					// current facing.
					setBulletVelocity(currentDirection.rotate(actualTurnAngle));
					// also rotate the facing of the bullet
					transform.Rotate(new Vector3(0, 0, actualTurnAngle * Mathf.Rad2Deg));
				}
				else if (homingMethod == HomingMethod.ACCELERATE) {
                    // A target at exactly the bullet's position would divide by zero below, so
                    // that step does no steering.
                    if (directionToTarget.magnitude > 0) {
                        // determine the acceleration component along the direction towards target
                        Vector2 accelDirection = directionToTarget * (searchAcceleration / directionToTarget.magnitude);
						float normalizationRatio = 1;
						float denominator = accelDirection.magnitude * currentDirection.magnitude;
						if (denominator != 0) {
							// Dot product over both lengths gives the cosine between the push and
							// the velocity. It stays 1 when the bullet is at rest.
							normalizationRatio = (accelDirection.x * currentDirection.x + accelDirection.y * currentDirection.y) / denominator;
						}
                        if (normalizationRatio < 0) {
				            // A target behind the bullet enlarges the push by up to double. A
				            // cosine of -1 gives a factor of 2, so a searchAcceleration of 2
				            // becomes a push of 4.
				            accelDirection *= 1 - normalizationRatio;
                        }
                        // calculate new velocity
                        Vector2 newVelocity = currentDirection + accelDirection;

                        // if new velocity exceeds limit restrict it.
                        if (newVelocity.magnitude > maxVelocity) {
                            // Keeps the direction and caps the speed. A length of 75 with
                            // maxVelocity 60 is scaled by 0.8.
                            newVelocity *= maxVelocity / newVelocity.magnitude;
                        }
						// set new velocity
						setBulletVelocity(newVelocity);
						// also rotate the facing of the bullet
						transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, Mathf.Atan2(newVelocity.y, newVelocity.x) * Mathf.Rad2Deg - 90));
					}
                }
                else if (homingMethod == HomingMethod.HYBRID && directionToTarget.magnitude > 0) {
                    // determine the acceleration component along the direction towards target
                    Vector2 accelDirection = directionToTarget * (searchAcceleration / directionToTarget.magnitude);
					float normalizationRatio = 1;
					float denominator = accelDirection.magnitude * currentDirection.magnitude;
					if (denominator != 0) {
						normalizationRatio = (accelDirection.x * currentDirection.x + accelDirection.y * currentDirection.y) / denominator;
					}
                    if (normalizationRatio < 0) {
				        accelDirection *= 1 - normalizationRatio;
                    }
                    // calculate new velocity
                    Vector2 newVelocity = currentDirection + accelDirection;
                    // if new velocity exceeds limit restrict it.
                    if (newVelocity.magnitude > maxVelocity) {
                        newVelocity *= maxVelocity / newVelocity.magnitude;
                    }
					// now determine rotation
					float angleAC = Mathf.Atan2(directionToTarget.y, directionToTarget.x);
                    // HYBRID applies the ACCELERATE push and clamp first. It then measures the
                    // remaining gap from the new velocity and turns it by at most searchAngle,
                    // using the same rules as ROTATE.
                    float angleCC = Mathf.Atan2(newVelocity.y, newVelocity.x);
					float angleDiff = (angleAC - angleCC + Mathf.PI * 2) % (Mathf.PI * 2);
                    // now calculate the actual turn needed based on search angle
                    float actualTurnAngle = searchAngle;
                    
					if (angleDiff < Mathf.PI) {
						if (angleDiff < searchAngle) {
                            actualTurnAngle = angleDiff;
                        }
						else {
							actualTurnAngle = searchAngle;
						}
					}
                    else {
                        if (angleDiff > Mathf.PI * 2 - searchAngle) {
                            actualTurnAngle = angleDiff;
                        }
						else {
							actualTurnAngle = -searchAngle;
						}
                    }
					newVelocity = newVelocity.rotate(actualTurnAngle);
					// set new velocity
					setBulletVelocity(newVelocity);
					// also rotate the facing of the bullet
					transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, Mathf.Atan2(newVelocity.y, newVelocity.x) * Mathf.Rad2Deg - 90));
                }
			}
			else {
				// This countdown runs only while there is no target.
				if (retargetInterval >= 0) {
					_retargetDelay -= Time.fixedDeltaTime;
					if (_retargetDelay < 0) {
						setTarget();
					}
				}
                
				// Without a target, ACCELERATE keeps the heading and adds searchAcceleration to
				// the speed each step, so a speed of 10 with 2 becomes 12, up to maxVelocity. A
				// bullet at rest stays at rest, because the ratio stays 1.
				if (homingMethod == HomingMethod.ACCELERATE) {
					// acceleration behaviour is continuing in the absence of target - forever increasing speed throught the level
					Vector2 currentDirection = getBulletVelocity();
					float normalizationRatio = 1;
					if (currentDirection.magnitude > 0) {
						normalizationRatio = (currentDirection.magnitude + searchAcceleration) / currentDirection.magnitude;
					}
					Vector2 newVelocity = currentDirection * normalizationRatio;
                    // if new velocity exceeds limit restrict it.
                    if (newVelocity.magnitude > maxVelocity) {
                        newVelocity *= maxVelocity / newVelocity.magnitude;
                    }
					// set new velocity
					setBulletVelocity(newVelocity);
				}
			}

            base.onFixedUpdate();
        }
    }
}
