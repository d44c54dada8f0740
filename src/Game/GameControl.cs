/*
 * Runs a level from scene start to clear or failure. Start loads the selected level, or the test
 * prefab when none loads, builds its pattern and kill target, sets up background, player prefab
 * and music, then starts play after a frame. Touch input reaches the control receiver only while
 * playing, and static hooks route hits and deaths from game objects into scoring and clear or
 * game-over handling. Pausing, unpausing and revival switch the playing flag together with 2D
 * physics auto simulation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Sound;
using Data;
using Util;
using Loader;
using Game.Control;
using Game.Data;
using Game.Objects;
using Game.UI;
using Game.Logic.Player;
using Game.Logic.Levels;
using Game.Logic.FX;
using Game.Weaponry;

namespace Game {
	public class GameControl : MonoBehaviour {
		public LevelData testLevelPrefab;
		public ControlReceiver controlReceiver;
        public InGameHUD uiControl;
        
        public PlayerEntity playerPrefab;
        public List<PlayerEntity> playerPrefabCatalog;
        public Vector3 playerSpawnPosition;
        public Transform playerSpawnLayer;
        public Turret playerReviveBonusTurret;

        public LevelPatternGenerator randomPatternGenerator;
        public LoopingBackground backgroundTile;
        public RandomObjectSpawner backgrounObjects;

        public GameObject gameFinishFX;

		public int score { get; private set; }

        /// <summary>
        /// Gates touch forwarding, the duration timers and the static queries; pause and unpause
        /// switch physics simulation alongside it.
        /// </summary>
        private bool _playingGame;
        /// <summary>
        /// Set on clear and not cleared by reset(), so a second clear cannot fire and pausing stays
        /// blocked afterward.
        /// </summary>
        private bool _gameCleared;

        private float _gameDuration;
        private float _nonTouchDuration;

        private ActiveLevelData _currentLevel;

        private static GameControl ME;

        private void Start() {
            ME = this;
            setup();
            setupUI();

            StartCoroutine(autoStart());
        }

        private void setup() {
            _currentLevel = null;

            // Instantiated under this transform; null when no level is selected or its resource is
            // missing.
            GameObject levelObj = LevelSelectionData.Instance.getResource(transform);

            if(levelObj == null) {
                levelObj = Instantiate(testLevelPrefab, transform).gameObject;
            }
            else {
                Debug.Log("Level was properly selected");
            }

            if(levelObj != null) {
                LevelData level = levelObj.GetComponent<LevelData>();
                if(level != null) {
					// The pattern is generated before ActiveLevelData is built, so generators it
					// places among its children are counted in the kill target.
					randomPatternGenerator.GeneratePattern(level);

                    _currentLevel = new ActiveLevelData(level, randomPatternGenerator);

					score = 0;
                    backgroundTile.Setup(level.backgroundTile, level.backgroundScrollSpeed);
                    backgrounObjects.Setup(level.backgroundObjects, level.backgroundScrollSpeed, level.backgroundObjectMinSpawnDelay, level.backgroundObjectMaxSpawnDelay, level.doNotSpawnBackgroundObjectInCenter);

                    int lastPlayerGrade = InternalDataStore.GetPlayerGrade();
                    // The grade is clamped to the last catalog entry, e.g. grade 5 with three
                    // prefabs selects index 2.
                    if (lastPlayerGrade >= playerPrefabCatalog.Count) {
                        lastPlayerGrade = playerPrefabCatalog.Count - 1;
                    }
                    playerPrefab = playerPrefabCatalog[lastPlayerGrade];

                }
            }

            if(_currentLevel != null) {
                SoundManager.PlayBGM(_currentLevel.bgmKey);
            }

            // 2D auto simulation is a global setting that pause and game over switch off, so it is
            // turned back on for each new level.
            Physics2D.autoSimulation = true;
        }

        private void setupUI() {
			uiControl.initialize(score, _currentLevel);
        }

        public IEnumerator autoStart() {
            // Waits to the end of the first frame before spawning the player and starting play.
            yield return new WaitForEndOfFrame();
            reset();
        }

        private void pause() {
            _playingGame = false;
            Physics2D.autoSimulation = false;
        }

        private void requestUnpause(float delay = 0.3f) {
            // A zero or negative delay unpauses at once; otherwise a coroutine waits that many
            // seconds.
            if(delay > 0) {
                StartCoroutine(unpause(delay));
            }
            else {
                actuallyUnpause();
            }
        }

        private void spawnPlayer() {
            // Spawns only when no player instance exists, so reset and revive do not add a second
            // player.
            if(PlayerEntity.GetInstance() == null) {
                Instantiate(playerPrefab, playerSpawnPosition, Quaternion.identity, playerSpawnLayer);
                uiControl.setPlayerHealthGauge();
            }
        }

        private IEnumerator unpause(float delay) {
            yield return new WaitForSeconds(delay);

            actuallyUnpause();
        }

        private void actuallyUnpause() {
            _playingGame = true;
            Physics2D.autoSimulation = true;
        }
        
        public void reset() {
            _gameDuration = 0;
            _nonTouchDuration = 0;

            _playingGame = true;

            spawnPlayer();
        }

        private void FixedUpdate() {
            // Durations advance only during play and while the fixed timestep is positive.
            if(_playingGame && Time.fixedDeltaTime > 0) {
                _gameDuration += Time.fixedDeltaTime;
                _nonTouchDuration += Time.fixedDeltaTime;
            }
        }

        private void onGameOver() {
            _playingGame = false;
            // Play stops at once, but physics keeps running for two seconds before it is frozen
            // and the fail UI appears.
            StartCoroutine(processGameOver(2f));

            Debug.Log("Game over!");
        }

        private IEnumerator processGameOver(float _timer) {
            yield return new WaitForSeconds(_timer);

            Physics2D.autoSimulation = false;

            uiControl.onGameFail();
        }

        private void onGameClear() {
            _gameCleared = true;

            // The test level fallback has no selected level to save.
            if(LevelSelectionData.Instance.selectedStage != null) {
                // Records the clear with the current score under the selected stage and level ids.
                InternalDataStore.OnLevelCleared(LevelSelectionData.Instance.selectedStage.id, LevelSelectionData.Instance.selectedLevel.id, score);
            }

            PlayerEntity.GetInstance().invulnerabilityDuration = 9999;
            var exitMovement = PlayerEntity.GetInstance().GetComponent<PlayerExitMovement>();
            if(exitMovement != null) {
                // The exit movement's lead delay grows by the level's end delay, the same offset
                // added to both clear coroutines below.
                exitMovement.leadDelay += _currentLevel.endOfLevelDelay;
                exitMovement.enabled = true;
            }

            Debug.Log("Level clear?");
            // With an end delay of 2, the clear effect plays at 3 seconds and the clear UI appears
            // at 4.5 seconds.
            StartCoroutine(processGameClearFX(1f + _currentLevel.endOfLevelDelay));
            StartCoroutine(processGameClear(2.5f + _currentLevel.endOfLevelDelay));
        }

        private IEnumerator processGameClearFX(float _timer) {
            yield return new WaitForSeconds(_timer);

            PlaySFX("jgl_level_clear");
            if(gameFinishFX != null) {
                FX.VanillaFXConatiner.instantiate(gameFinishFX, Vector3.zero);
            }
            
        }

        private IEnumerator processGameClear(float _timer) {
            yield return new WaitForSeconds(_timer);

            // Play, and so touch forwarding, continues through the exit until the clear UI
            // appears.
            _playingGame = false;
            uiControl.onGameClear();
        }

        public void onRevive() {
            Debug.Log(">> game revived!");
            spawnPlayer();
            StartCoroutine(addReviveBonus());
            // Play and physics resume after 0.3 seconds, while the bonus turret is attached after
            // the next fixed update.
            StartCoroutine(unpause(0.3f));
        }

        private IEnumerator addReviveBonus() {
            yield return new WaitForFixedUpdate();

            // Skipped if no turret is configured or the player is gone by then.
            if(playerReviveBonusTurret != null && PlayerEntity.GetInstance() != null) {
                PlayerEntity.GetInstance().addSidearm(Instantiate(playerReviveBonusTurret));
            }
        }

        public void onTouchStart(Vector3 _worldPoint, Vector2 _screenPoint) {
            if(_playingGame == true) {
                // Touch start and sustain reset the idle timer; touch end does not.
                _nonTouchDuration = 0;
                controlReceiver.onTouchStart(_worldPoint, _screenPoint);
            }
        }

        public void onTouchSustain(Vector3 _worldPoint, Vector2 _screenPoint, Vector3 _swipeAmount) {
            if(_playingGame == true) {
                _nonTouchDuration = 0;
                controlReceiver.onTouchSustain(_worldPoint, _screenPoint, _swipeAmount);
            }
        }

        public void onTouchEnd(Vector3 _worldPoint, Vector2 _screenPoint) {
            if(_playingGame == true) {
                controlReceiver.onTouchEnd(_worldPoint, _screenPoint);
            }
        }

        private void onHitAction(Bullet _b, Entity _e, float _dealtDamage, bool _isKillingBlow, bool _isPhysical = true) {
            // Only killing blows from player-owned bullets add the victim's score value.
            if(_isKillingBlow == true && _b.isPlayerEntity == true) {
                score += _e.score;
            }
        }

        private void onDeathAction(Entity _e) {
            if(_e.isPlayerEntity == true) {
                onGameOver();
            }
            else {
                // Every non-player death is passed on; only kills flagged to count advance the
                // tally.
                _currentLevel.onEnemyKilled(_e);

                // Only the counted kill that first fills the count clears the level.
                if(_e.countKill == true && _gameCleared == false && _currentLevel.isKillCountFilled() == true) {
                    onGameClear();
                }
            }
        }

        public static void onHit(Bullet _b, Entity _e, float _dealtDamage, bool _isKillingBlow, bool _isPhysical = true) {
            ME.onHitAction(_b, _e, _dealtDamage, _isKillingBlow, _isPhysical);
        }

        public static void onDeath(Entity _e) {
            ME.onDeathAction(_e);
        }

        public static bool isPlayingGame() {
            return ME._playingGame;
        }

        public static bool canInteractWithGame() {
            // Stricter than isPlayingGame: also requires the level uncleared and a live player.
            return ME._playingGame && ME._gameCleared == false && PlayerEntity.hasInstance;
        }

        public static void pauseGame() {
            // Ignored without a player, when already paused, or after the level is cleared.
            if(PlayerEntity.hasInstance && ME._playingGame && ME._gameCleared == false) {
                ME.pause();
            }
        }

        public static void unpauseGame(float delay = 0.3f) {
            ME.requestUnpause(delay);
        }

        public static void reviveGame() {
            ME.onRevive();
        }

        public static int getCurrentRank() {
            // Rank 0 when no level data was loaded.
            return (ME._currentLevel == null) ? 0 : ME._currentLevel.rank;
        }

        public static void PlaySFX(string _key, int _channel = 0) {
            SoundManager.PlaySFX(_key, _channel);
        }

        public static void ShowTooltip(string text, Vector3 position, float duration) {
            ME.uiControl.AddTooltip(text, position, duration);
        }

    }
}
