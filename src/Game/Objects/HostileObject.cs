using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using Game.Weaponry;
using Game.Objects.StatusEffect;
using DG.Tweening;
using UnityEngine.UI;



namespace Game.Objects
{
    public class HostileObject : MonoBehaviour
    {

        public GameObject originPrefab;
        #region Status and ID
        /// <summary>
        /// The type ID associated to display in game
        /// </summary>
        public int typeID = -1;

        /// <summary>
        /// The category ID associated to display in game
        /// </summary>
        public int categoryID = -1;

        /// <summary>
        /// Toggle if displaying (X/XMax) on the health counter
        /// </summary>
        public bool displayMaxHealth = false;

        // parameters of this object

        /// <summary>
        /// Max health of this object
        /// </summary>
        public float maxHealth = 30;

        /// <summary>
        /// Force multipliers applied to this object on spawned
        /// </summary>
        public Vector2 forceMultiplier = new Vector2(1, 1f);

        /// <summary>
        /// Resist to rotation
        /// </summary>
        public float rotationResist = 1f;

        /// <summary>
        /// Damage to bullet when push over
        /// </summary>
        public float damageToBullet = 1f;

        /// <summary>
        /// flat resistance to damage
        /// </summary>
        public float damageFixedResist = 0f;


        /// <summary>
        /// expressed in [0,1], percentage resistance to damage,
        /// 0 is no resistance, 1 blocks all damage
        /// </summary>
        public float damageRatioResist = 0f;


        /// <summary>
        /// Resist against status effect
        /// </summary>
		[Range(0, 1)]
        public float statusEffectResist = 0f;

        /// <summary>
        /// time to be invulnearble after attack
        /// </summary>
        public float invulnerabilityDuration = 0.2f;

        /// <summary>
        /// invulnerabilityDuration as set before Start; each hit restarts the window with it
        /// </summary>
        protected float _invulnerabilityWindow;

        /// <summary>
        /// Health of this entity
        /// </summary>
        protected float _health = 10;

        /// <summary>
        /// Initial min angular velocity on spown
        /// </summary>
        public float initialAngularVelocityMin = -100;

        /// <summary>
        /// Initial max angular velocity on spown
        /// </summary>
        public float initialAngularVelocityMax = 100;

        /// <summary>
        /// To be suplied to the Game Entity
        /// Bonus score awarded on kill
        /// </summary>
        [Tooltip("Bonus score awarded on kill")]
        public float scoreBonus = 0;

        /// <summary>
        /// Keep running fixed updates while the rigidbody sleeps
        /// </summary>
        public bool forceUpdateWhileSleeping = false;
        

        
        #endregion

        #region Rewarding
        [HeaderAttribute("Bullets awarded on kill")]
        public int bulletBonusOnKill = 0;

        public float bulletBonusRatioOnKill = 0.08f;
        #endregion

        #region FX and UI settings
        [HeaderAttribute("FX and UI settings")]
        /// <summary>
        /// SFX playing on hit
        /// </summary>
        public string onHitSFX = "hit2";
        /// <summary>
        /// SFX playing on death
        /// </summary>
        public string onDeathSFX = "hit";
        /// <summary>
        /// A game object to contain status fx
        /// </summary>
        public GameObject statusFXContainer;
        /// <summary>
        /// FX on death
        /// </summary>
        public GameObject destroyFX;

        [Tooltip("destroyFX is conserved for backward compatibility")]
        public GameObject[] destroyFXRandom;

        /// <summary>
        /// A game object to display the health
        /// </summary>
        public GameObject healthTextContainer;
        public GameObject outOfScreenIndicator;

        [Tooltip("If this object uses child game object to display the image itself, set it here")]
        public GameObject childImageObject;

        public float statusFXScale = 1f;
        public float autoHealthCounterOffset = -20f;

        public float outOfScreenIndicatorThreshold = 33f;
        public float outOfScreenIndicatorDisplayLevel = 30f;

        public float healthDisplayDuration = 0.7f;

        protected static readonly Color TINT_COLOR = Color.red;
        protected List<Image> _initialSprites;
        protected List<Color> _initialSpriteColors;
        protected const float TINT_DURATION = 0.5f;
        #endregion

        #region Status variables
        /// <summary>
        /// Multiplier applied to depth values
        /// </summary>
        public const int DEPTH_MULTIPLIER = 100;

        /// <summary>
        /// The index to display under current depth
        /// </summary>
        protected int _nextDepthIndex = 0;

        /// <summary>
        /// The duration of health being displayed
        /// </summary>
        protected float _healthDisplayTime = 0f;

        /// <summary>
        /// true if position is fixed
        /// </summary>
        protected bool _isPositionLocked = false;

        /// <summary>
        /// Constraints before fixed
        /// </summary>
        protected RigidbodyConstraints2D _physicalConstraints;

        /// <summary>
        /// Object locked it's position
        /// </summary>
        protected GameObject _positionLockedBy;

        /// <summary>
        /// main rigidbody of this object
        /// </summary>
        protected Rigidbody2D _mainRigidBody;

        /// <summary>
        /// contains current active status
        /// </summary>
        protected List<HostileObjectStatusEffect> _statusEffects;

        /// <summary>
        /// The depth of the last object spanwed, increment this every time new object is spawned
        /// </summary>
        [HideInInspector]
        public int depthID = 0;
        #endregion



        /// <summary>
        /// when game object is created
        /// </summary>
        protected virtual void Awake()
        {
            // Called in Awake so health is full before any hit; applyDifficulty later resets it
            // again.
            setMaxHealth(maxHealth);
            updateHealth();

            _statusEffects = new List<HostileObjectStatusEffect>();
        }

        /// <summary>
        /// called on first run of this game object
        /// </summary>
        protected virtual void Start()
        {
            _mainRigidBody = gameObject.GetComponent<Rigidbody2D>();
            _invulnerabilityWindow = invulnerabilityDuration;

            if (_mainRigidBody != null)
            {
                //set angular velocity
                _mainRigidBody.angularVelocity = UnityEngine.Random.Range(initialAngularVelocityMin, initialAngularVelocityMax);
                // Saved so unlockPosition can restore the constraints that existed before locking.
                _physicalConstraints = _mainRigidBody.constraints;
            }

            if (outOfScreenIndicator != null && outOfScreenIndicator.activeSelf)
            {
                outOfScreenIndicator.SetActive(false);
            }

            // Images on this object first, then those under childImageObject; _initialSpriteColors
            // keeps the same order by index.
            _initialSprites = gameObject.GetComponents<Image>().ToList();
            if (childImageObject != null)
            {
                var childSprites = childImageObject.GetComponentsInChildren<Image>().ToList();
                _initialSprites = _initialSprites.Concat(childSprites).ToList();
            }
            _initialSpriteColors = new List<Color>();
            for (int i = 0, max = _initialSprites.Count; i < max; i++)
            {
                _initialSpriteColors.Add(_initialSprites[i].color);
            }
        }


        /// <summary>
        /// Register Health Gauge
        /// </summary>
        /// <param name="_gaugePrefab"></param>
        /// <param name="_isChallengeTarget"></param>
        public void registerHealthGauge(GameObject _gaugePrefab, bool _isChallengeTarget = false)
        {
        }

        /// <summary>
        /// Called by original prefab
        /// </summary>
        /// <param name="_waveDifference"></param>
        public virtual void applyDifficulty(int _waveDifference = 0)
        {
            // Health grows linearly per wave difference and rounds up; e.g. 30 health, ratio 0.1,
            // difference 3 gives ceil(39) = 39.
            float nextHealth = Mathf.CeilToInt(maxHealth * (1f + _waveDifference * healthIncrementRatio));
            setMaxHealth(nextHealth);
        }

        /// <summary>
        /// Increment of health the wave right
        /// </summary>
        [HeaderAttribute("Health increment reatio per wave level diff")]
		public float healthIncrementRatio = 0.1f;


        /// <summary>
        /// Called every frame run
        /// </summary>
        protected void Update()
        {
            if (GameControl.isPlayingGame())
            {
                onUpdate();
            }
        }

        /// <summary>
        /// Executed if gamecontrol is in playing
        /// </summary>
        protected virtual void onUpdate()
        {
            _healthDisplayTime -= Time.deltaTime;
            // Once the display window runs out, the health view is refreshed every frame.
            if (_healthDisplayTime <= 0)
            {
                updateHealth();
            }


            if ((outOfScreenIndicator != null && outOfScreenIndicator.activeSelf) || _healthDisplayTime > 0)
            {
                if (healthTextContainer != null)
                {
                    // Keeps the health text upright while the body spins.
                    healthTextContainer.transform.rotation = Quaternion.identity;
                }
            }

            // Above the threshold the indicator follows x but is pinned at the display level, so
            // it stays on screen.
            if (transform.position.y > outOfScreenIndicatorThreshold)
            {
                if (outOfScreenIndicator != null)
                {
                    if (!outOfScreenIndicator.activeSelf)
                    {
                        outOfScreenIndicator.SetActive(true);
                    }
                    var pos = outOfScreenIndicator.transform.position;
                    pos.x = transform.position.x;
                    pos.y = outOfScreenIndicatorDisplayLevel;
                    outOfScreenIndicator.transform.position = pos;
                }
            }
            else
            {
                if (outOfScreenIndicator != null && outOfScreenIndicator.activeSelf)
                {
                    outOfScreenIndicator.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Called every physics step
        /// </summary>
        protected void FixedUpdate()
        {
            if (GameControl.isPlayingGame() && _mainRigidBody != null)
            {
                // Sleeping bodies skip status and invulnerability ticks unless
                // forceUpdateWhileSleeping is set.
                if (forceUpdateWhileSleeping || (!_mainRigidBody.IsSleeping()))
                {
                    onFixedUpdate();
                }
            }
        }
        /// <summary>
        /// Executed if gamecotrol is in playing
        /// </summary>
        protected virtual void onFixedUpdate()
        {
            invulnerabilityDuration -= Time.fixedDeltaTime;

            // Dead objects stop ticking status effects.
            if (_health > 0)
            {
                //status
                checkForStatusEffects();
            }
        }

        /// <summary>
        /// Calls status if needed
        /// </summary>
        protected void checkForStatusEffects()
        {
            var count = _statusEffects.Count;
            // Iterates backwards so RemoveAt does not skip the next effect.
            for (var i = count - 1; i >= 0; i--)
            {
                _statusEffects[i].onFixedUpdate(this);
                if (_statusEffects[i].isWornOut())
                {
                    // onWornOut runs before removal so the effect can clean up its FX while still
                    // on the list.
                    _statusEffects[i].onWornOut(this);

                    _statusEffects.RemoveAt(i);
                }
            }
        }
        
        /// <summary>
        /// IF this object has any debuff
        /// </summary>
        /// <returns></returns>
        public bool hasStatusEffect()
        {
            return _statusEffects.Count > 0;
        }
        #region HP Behaviours

        /// <summary>
        /// call to change the maximum health
        /// </summary>
        /// <param name="_maxHealth"></param>
        /// <param name="_healUp"></param>
        public void setMaxHealth(float _maxHealth, bool _healUp = true)
        {
            maxHealth = _maxHealth;
            if (_healUp)
            {
                _health = maxHealth;
            }
            updateHealth();
        }

        /// <summary>
        /// Refresh HP Visual on creation or attack
        /// </summary>
        protected void updateHealth()
        {
            //do nothing
        }

        /// <summary>
        /// Called on hit, apply damage
        /// </summary>
        /// <param name="_b"></param>
        /// <param name="_targetBody"></param>
        /// <param name="_modifiedVelocity"></param>
        /// <param name="_damage"></param>
        public virtual void onHitBy(Bullet _b, Rigidbody2D _targetBody, Vector2 _modifiedVelocity, float _damage, float _damageMultiplier = 1)
        {
            if (_health > 0)
            {
                HostileObjectTemperedProperty temperedProperty = getModifiedProperty(_damageMultiplier);

                if (_targetBody != null)
                {
                    // Sets the body velocity to exactly _modifiedVelocity by adding the
                    // difference; this runs even during invulnerability.
                    Vector2 velocityToApply = _modifiedVelocity - _targetBody.velocity;
                    _targetBody.velocity += velocityToApply;
                }

                // Same formula as Entity but statuses can alter the resistances through
                // getModifiedProperty.
                float modifiedDamage = _damage * (1 - temperedProperty.damageRatioResist) - temperedProperty.damageFixedResist;

                //damage cannot be under 0
                if (modifiedDamage <= 0)
                {
                    modifiedDamage = 0;
                }
                else if (modifiedDamage < 1)
                {
                    modifiedDamage = 1;
                }

                modifiedDamage *= temperedProperty.damageMultiplier;

                //only show integer HP
                modifiedDamage = Mathf.Floor(modifiedDamage);



                // Damage is computed before this check, but during invulnerability nothing is
                // applied.
                if (invulnerabilityDuration <= 0)
                {
                    float effectiveDamage = modifiedDamage > _health ? _health : modifiedDamage;

                    getDamaged(_b, modifiedDamage, true);

                    if (effectiveDamage > 0)
                    {
                        // Only real damage releases a lock, and only one held by no source or the
                        // same source as before.
                        unlockPosition(_positionLockedBy);
                    }

                }
            }
        }

        /// <summary>
        /// Get modified status to apply damage
        /// </summary>
        /// <param name="_damageMultiplier"></param>
        /// <returns></returns>
        protected HostileObjectTemperedProperty getModifiedProperty(float _damageMultiplier = 1)
        {
            HostileObjectTemperedProperty temperedProperty = new HostileObjectTemperedProperty(this, _damageMultiplier);

            int count = _statusEffects.Count;
            for (int i = 0; i < count; i++)
            {
                // Effects adjust in insertion order, so later effects see earlier changes.
                _statusEffects[i].temperProperty(this, temperedProperty);
            }

            return temperedProperty;
        }


        /// <summary>
        /// recives damage
        /// </summary>
        /// <param name="_b">The bullet</param>
        /// <param name="_damage">Damage to apply</param>
        public virtual bool getDamaged(Bullet _b, float _damage, bool _isPhysical = true)
        {
            bool isAlive = _health > 0;

            // Clamped to remaining health; a 0 damage hit leaves the display timer untouched.
            float effectiveDamage = (_damage > _health ? _health : _damage);

            _health -= _damage;

            if (effectiveDamage > 0)
            {
                _healthDisplayTime = healthDisplayDuration;
                updateHealth();
            }

            // Also checked against the pre-hit state so only the hit crossing zero reports a kill.
            bool isKilled = isAlive && _health <= 0;

            if (isKilled)
            {
                onDestroyed();
            }
            else
            {
                if (_damage > 0)
                {
                    invulnerabilityDuration = _invulnerabilityWindow;
                    addTintColor();

                    if (_isPhysical)
                    {
                        playHitSFX();
                    }
                }
            }

            return isKilled;
        }



        #endregion

        #region Behaviours

        /// <summary>
        /// Called if this object is destroyed
        /// </summary>
        protected virtual void onDestroyed()
        {
            showDestroyGFX();
            playDeathSFX();
            addRewardCoin();
            // Rewards are granted only on kill; forceDestroy skips sound and rewards.
            Destroy(gameObject);
        }


        /// <summary>
        /// Forcely destroy this object
        /// </summary>
        public virtual void forceDestroy()
        {
            showDestroyGFX();
            Destroy(gameObject);
        }

        /// <summary>
        /// GFx to play on destroy
        /// </summary>
        protected virtual void showDestroyGFX()
        {
            addGFX(destroyFX);

            if (destroyFXRandom != null && destroyFXRandom.Length > 0)
            {
                addGFX(destroyFXRandom[UnityEngine.Random.Range(0, destroyFXRandom.Length)]);
            }
        }

        /// <summary>
        /// add additional GFX 
        /// </summary>
        /// <param name="_prefab"></param>
        protected virtual void addGFX(GameObject _prefab)
        {
            if (_prefab != null)
            {
                Game.FX.VanillaFXConatiner.instantiate(_prefab, transform.position);
            }
        }

        /// <summary>
        /// Called by scriptable object to tell origin path
        /// </summary>
        /// <param name="_prefab"></param>
        public void setOriginPrefab(GameObject _prefab)
        {
            originPrefab = _prefab;
        }

        /// <summary>
        /// Fixes this object's position
        /// </summary>
        public void lockPosition(GameObject _source = null)
        {
            if (_mainRigidBody != null)
            {
                // Captures constraints only when not already locked, so locking twice keeps the
                // ones to restore.
                if (!_isPositionLocked)
                {
                    _physicalConstraints = _mainRigidBody.constraints;
                }
                _mainRigidBody.constraints = RigidbodyConstraints2D.FreezePosition;
                _positionLockedBy = _source;
                _isPositionLocked = true;
            }

        }

        /// <summary>
        /// Unfixes this object's position
        /// </summary>
        public void unlockPosition(GameObject _source = null)
        {
            if (_isPositionLocked && _mainRigidBody != null)
            {
                // A null owner lets any caller unlock.
                if (_positionLockedBy == null || _positionLockedBy == _source)
                {
                    _mainRigidBody.constraints = _physicalConstraints;
                    _isPositionLocked = false;
                }
            }
        }

        /// <summary>
        /// Add specified FX prefab on this object
        /// </summary>
        /// <param name="_fxPrefab"></param>
        /// <param name="_addAnyway"></param>
        /// <param name="_addToBottom"></param>
        /// <returns></returns>
        public GameObject addFX(GameObject _fxPrefab, bool _addAnyway = false, bool _addToBottom = false)
        {
            GameObject FXContainerToShow = statusFXContainer;
            // Without a status container, the object itself is used only when _addAnyway is set;
            // otherwise null is returned.
            if (FXContainerToShow == null && _addAnyway)
            {
                FXContainerToShow = gameObject;
            }

            if (FXContainerToShow != null)
            {
                GameObject g = Instantiate(_fxPrefab, FXContainerToShow.transform);
                if (_addToBottom)
                {
                    // First sibling renders behind later siblings in Unity UI.
                    g.transform.SetAsFirstSibling();
                }
                if (statusFXScale != 1)
                {
                    g.transform.localScale = new Vector3(statusFXScale, statusFXScale, 1);
                }

                return g;
            }
            return null;
        }

        /// <summary>
        /// To be appliied status effect
        /// </summary>
        /// <param name="_s"></param>
        public void addStatusEffect(HostileObjectStatusEffect _s)
        {
            // With Random.Range inclusive of both ends, resist 0 almost always applies and resist
            // 1 blocks everything.
            if (UnityEngine.Random.Range(0f, 1f) > statusEffectResist)
            {
                _statusEffects.Add(_s);

                _s.onApplied(this);
            }
        }

        /// <summary>
        /// search for specific status effect from this object
        /// </summary>
        /// <param name="_t"></param>
        /// <returns></returns>
        public HostileObjectStatusEffect lookForStatusEffect(Type _t)
        {
            int count = _statusEffects.Count;
            for (int i = 0; i < count; ++i)
            {
                // Exact type match; subclasses of _t are not found.
                if (_statusEffects[i].GetType() == _t)
                {
                    return _statusEffects[i];
                }

            }
            return null;
        }

        /// <summary>
        /// Exeute color animation
        /// </summary>
        protected void addTintColor()
        {
        }
        #endregion

        #region SFX behaviours

        /// <summary>
        /// On hit being called
        /// </summary>
        protected virtual void playHitSFX()
        {
            if (onHitSFX.Length > 0)
            {
                GameControl.PlaySFX(onHitSFX, 0);
            }
        }
        /// <summary>
        /// On Death being called
        /// </summary>
        protected virtual void playDeathSFX()
        {
            if (onDeathSFX.Length > 0)
            {
                GameControl.PlaySFX(onDeathSFX, 0);
            }
        }

        #endregion

        #region Rewarding

        protected virtual void addRewardCoin()
        {
           int rewardCount = rewardCoins;
            
        }
        #endregion 

        public int rewardCoins = 1;
    }
}
