/*
 * Drives the game through its engine host to check level setup, the seeded pattern generator,
 * player entry and movement, touch control, the block-matching line and the skill sidearms that a
 * run of blocks launches. GameSteps holds steps shared with OutcomeTests: Level boots through
 * Kit.Boot, can swap in a Game scene builder that runs a tweak, selects a level and waits for the
 * player, and the rest read game state, some of it through reflection on non-public members. Each
 * test starts with Kit.Boot, Kit.EnterGame or Engine.Reset, so engine state is rebuilt, and the
 * tests move time forward only with Engine.Step, Engine.Run and Kit.Until.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Host;
using Data;
using Sound;
using Game;
using Game.Control;
using Game.Data;
using Game.FX;
using Game.Logic.Levels;
using Game.Logic.Player;
using Game.Logic.Weapons;
using Game.Logic.Weapons.Sidearms;
using Game.Objects;
using Game.Weaponry;
using Game.Weaponry.Casters;
using Game.Weaponry.Triggers;

namespace Tests
{
	// Steps shared by GameTests and OutcomeTests.
	static class GameSteps
	{
		// Boots with a save, selects a level (stage < 0: none), lets tweak edit the Game scene right after it is built, starts it.
		public static PlayerEntity Level(int stage = 0, int level = 0, string save = null, Action tweak = null)
		{
			Kit.Boot(save);
			if (tweak != null)
			{
				// BuildGame is non-public and static, so it is fetched by reflection and invoked
				// with no target and no arguments; the lambda runs tweak only after it, so a tweak
				// can change the objects the build made before the scene starts.
				MethodInfo build = typeof(Scenes).GetMethod("BuildGame", BindingFlags.NonPublic | BindingFlags.Static);
				// Boot has already reset the engine and registered the scenes, so this replacement
				// of the Game builder has to come after Boot to be the one in effect when the
				// scene loads.
				Engine.AddScene("Game", () => { build.Invoke(null, null); tweak(); });
			}
			// With stage below zero nothing is selected, which lets a test reach the Game scene's
			// own fallback level.
			if (stage >= 0) Select(stage, level);
			SceneManager.LoadScene("Game");
			// The player is created while the scene starts, so the test waits up to 5 simulated
			// seconds for it and fails if it never appears.
			Kit.Until(() => PlayerEntity.hasInstance, 5);
			return PlayerEntity.GetInstance();
		}

		// Kills every live enemy each frame until the kill count is filled.
		public static void KillUntilCleared()
		{
			Kit.Until(() => {
				// Enemies keep spawning, so the list is read again every frame and each living one
				// takes 9999 damage; the wait ends once the kill count is filled or fails after 60
				// seconds.
				foreach (Entity e in Scenes.Layers.getEnemyEntities()) if (e.currentHealth > 0) e.getDamaged(null, 9999);
				return Active.isKillCountFilled();
			}, 60);
		}

		public static void Select(int stage, int level)
		{
			// stage and level are zero-based indexes; ElementAt throws if either is past the end
			// of its list.
			StageInfo s = InternalDataStore.GetStages().ElementAt(stage);
			LevelSelectionData.Instance.SelectLevel(s, Scenes.Get<LinkedList<LevelInfo>>(s, "levels").ElementAt(level));
		}

		/// <summary>
		/// The id of the selected level, such as "1_2" for the second level of the first stage.
		/// </summary>
		public static string Selected => Scenes.Get<string>(LevelSelectionData.Instance.selectedLevel, "id");

		// A save with n cleared levels (of a stage the game does not have).
		public static string Save(int n) => "{\"stages\":[{\"stage_id\":\"x\",\"levels\":["
			+ string.Join(",", Enumerable.Range(0, n).Select(i => "{\"cleared\":1,\"level_id\":\"x" + i + "\"}")) + "]}]}";

		public static ActiveLevelData Active => Scenes.Get<ActiveLevelData>(Scenes.Control, "_currentLevel");
		public static LevelData LevelObject => Scenes.Control.GetComponentInChildren<LevelData>();

		/// <summary>
		/// GetField returns null when no such field exists, and the cast and .transform then throw;
		/// spawned effects sit as children of this transform, so the tests count them there.
		/// </summary>
		public static Transform Fx => ((Component)typeof(VanillaFXConatiner).GetField("ME", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).transform;

		/// <summary>
		/// First throws if the player has no direct child named "Sidearm Container"; the result is
		/// a list of that container's direct children taken at call time.
		/// </summary>
		public static List<Transform> Arms(PlayerEntity p) => p.transform.Cast<Transform>().First(t => t.name == "Sidearm Container").Cast<Transform>().ToList();

		// Leaves only these keys playable, so a busy effect source tells which of them sounded.
		public static void Keep(params string[] keys)
		{
			var map = Scenes.Get<Dictionary<string, SoundData>>(Scenes.Sounds, "soundMap");
			// Keys is copied with ToList first, since removing from a Dictionary while enumerating
			// its own key collection throws.
			foreach (string k in map.Keys.ToList()) if (!keys.Contains(k)) map.Remove(k);
		}

		/// <summary>
		/// Counts only the sources of the first effect channel that are playing at this moment.
		/// </summary>
		public static int Busy => Scenes.Get<List<List<AudioSource>>>(Scenes.Sounds, "sfxChannels")[0].Count(s => s.isPlaying);

		public static AudioSource Bgm => Scenes.Get<AudioSource>(Scenes.Sounds, "bgmChannel");

		public static void Tap(Block b) => b.OnPointerDown(new PointerEventData { pressPosition = new Vector2(540, 300) });
	}

	public class GameTests
	{
		/// <summary>
		/// A list copied from the matcher's blocks in line order, so a tap that changes the line
		/// does not change a list already taken.
		/// </summary>
		static List<Block> Line => Scenes.Get<LinkedList<Block>>(Scenes.Matcher, "blocks").ToList();

		[Fact]
		public void J07_GameSetupBuildsLevelPatternsBackdropAndGradedPlayer()
		{
			// Nine cleared levels in the save and a 1080 x 2400 window set during the scene build.
			PlayerEntity p = GameSteps.Level(save: GameSteps.Save(9), tweak: () => Screen.SetResolution(1080, 2400, false));
			Assert.Equal("Level_1_1(Clone)", GameSteps.LevelObject.name);
			EnemySpawnPattern[] patterns = Scenes.Patterns.GetComponentsInChildren<EnemySpawnPattern>();
			Assert.NotEmpty(patterns);
			// Expected kills are 3 plus repeats + 1 for each pattern, so two patterns with repeats
			// 1 and 2 give 3 + 2 + 3 = 8.
			Assert.Equal(3 + patterns.Sum(x => x.GetComponent<EntityGenerator>().repeats + 1), GameSteps.Active.requiredKills);
			Assert.Equal(Scenes.Tile, Scenes.Control.backgroundTile.tileRenderer.sprite);
			Assert.Equal(-16f, Scenes.Control.backgroundTile.loopSize.y);
			Assert.Equal(new List<Sprite> { Scenes.Art }, Scenes.Control.backgrounObjects.objectPool);
			Assert.Equal(-5.25f, Scenes.Control.backgrounObjects.scrollSpeed.y);
			Assert.NotEqual(0, Scenes.Control.backgrounObjects.transform.childCount);
			Assert.Equal("bgm_game_1", GameSteps.Bgm.clip.name);
			Assert.True(GameSteps.Bgm.isPlaying);
			Assert.Equal(150f, p.maxHealth);
			Assert.Equal(Scenes.Layers.playerEntityLayer, p.transform.parent);
			// One frame first, then 75 of the 150 health points, which should leave the bar at 75
			// / 150 = 0.5.
			Engine.Step();
			p.getDamaged(null, 75);
			Assert.Equal(0.5f, Scenes.HealthBar.targetImage.fillAmount);
			Assert.Equal(10f, Scenes.MainCamera.orthographicSize);
			Assert.Equal(0f, Scenes.Control.GetComponent<AspectRatioManager>().canvasScaler.matchWidthOrHeight);
		}

		[Fact]
		public void J07_SetupFallsBackToTestLevelClampsGradeAndMatchesWideScreens()
		{
			// Stage -1 leaves no level selected, so the Game scene builds the test level prefab,
			// here level "2_1"; the save has 18 cleared levels and the player catalog is cut to
			// its first two entries.
			PlayerEntity p = GameSteps.Level(-1, save: GameSteps.Save(18), tweak: () => {
				Scenes.Control.testLevelPrefab = Scenes.Levels["2_1"];
				Scenes.Control.playerPrefabCatalog = Scenes.Players.Take(2).ToList();
				Screen.SetResolution(1440, 1920, false);
			});
			// Against the previous test, 18 cleared levels give rank 3 and 125 health where 9 gave
			// 150, and the wider 1440 x 1920 window gives camera size 8 and a match value of 1.
			Assert.Equal(3, GameSteps.LevelObject.rank);
			Assert.Equal("bgm_game_2", GameSteps.Bgm.clip.name);
			Assert.Equal(125f, p.maxHealth);
			Assert.Equal(8f, Scenes.MainCamera.orthographicSize);
			Assert.Equal(1f, Scenes.Control.GetComponent<AspectRatioManager>().canvasScaler.matchWidthOrHeight);
			GameSteps.KillUntilCleared();
			Kit.Until(() => Scenes.Cleared.gameObject.activeSelf, 4);   // the test level clears with no level to save
			Scenes.Cleared.NextLevel();
			Kit.Until(() => Kit.Scene == "Select", 10);
		}

		[Fact]
		public void J07_PatternGeneratorIsSeededAndSpacesPatternsByDurationDensityAccelerationAndPauses()
		{
			Engine.Reset();
			Scenes.Register();
			// Builds a fresh generator on a new object and returns each spawned generator's name,
			// lead delay rounded to three decimals so exact comparison works, and time
			// acceleration.
			List<(string name, double delay, float speed)> Gen(int seed, int pool, float duration, float acceleration, float density)
			{
				var g = new GameObject("Generator").AddComponent<LevelPatternGenerator>();
				g.availablePatterns = Scenes.SpawnPatterns;
				g.GeneratePattern(seed, pool, duration, acceleration, density);
				return g.GetComponentsInChildren<EntityGenerator>().Select(e => (e.name, Math.Round(e.leadDelay, 3), e.timeAcceleration)).ToList();
			}
			var a = Gen(7, 2, 60, 1, 1);
			// The same seed and arguments must give the same names, delays and speeds; another
			// seed must change the order of names.
			Assert.Equal(a, Gen(7, 2, 60, 1, 1));
			Assert.NotEqual(a.Select(x => x.name), Gen(8, 2, 60, 1, 1).Select(x => x.name));
			Assert.Equal(2, a.Select(x => x.name).Distinct().Count());
			Assert.All(Gen(7, 1, 60, 1, 1), x => Assert.Equal("Pattern Pair(Clone)", x.name));
			// With duration 60 the first pattern starts at 2 seconds and the last starts at 53 or
			// later but before 60.
			Assert.Equal(2, a[0].delay);
			Assert.InRange(a.Last().delay, 53, 59.999);
			for (int seed = 0; seed < 30; seed++)
			{
				// Seed 7 reuses the duration 60 result; the other seeds use duration 200 so there
				// are more gaps to check.
				var b = seed == 7 ? a : Gen(seed, 2, 200, 1, 1);
				var gaps = b.Zip(b.Skip(1), (x, y) => y.delay - x.delay).ToList();
				Assert.All(gaps, d => Assert.Contains(d, new[] { 5.0, 7.0 }));
				// Each gap is written as n for 5 seconds and p for 7, so five 5-second gaps in a
				// row would show up as "nnnnn".
				Assert.DoesNotContain("nnnnn", string.Concat(gaps.Select(d => d == 5 ? "n" : "p")));
			}
			// With acceleration 2 and density 0.5 the first delay doubles from 2 to 4, each gap
			// doubles from 5 or 7 to 10 or 14, and every generator gets speed 2.
			var fast = Gen(7, 2, 30, 2, 0.5f);
			Assert.Equal(4, fast[0].delay);
			Assert.All(fast, x => Assert.Equal(2f, x.speed));
			Assert.All(fast.Zip(fast.Skip(1), (x, y) => y.delay - x.delay), d => Assert.Contains(d, new[] { 10.0, 14.0 }));
		}

		[Fact]
		public void J08_PlayerEntersThenSweepsSlowerWhilePressedInTheBand()
		{
			Kit.EnterGame();
			PlayerEntity p = PlayerEntity.GetInstance();
			PlayerMovement move = p.GetComponent<PlayerMovement>();
			// While entering, movement is off and the ship uses the Default sorting layer; after
			// reaching y = -5 movement is on and every renderer uses the Player layer.
			Assert.False(move.enabled);
			Assert.Equal("Default", p.GetComponent<SpriteRenderer>().sortingLayerName);
			float y0 = p.transform.position.y;
			Engine.Run(0.2f);
			float y1 = p.transform.position.y;
			Engine.Run(0.2f);
			// The first 0.2 s must cover more height than the second 0.2 s while the ship still
			// rises, which shows the rise slows toward its end.
			Assert.True(y1 - y0 > p.transform.position.y - y1 && p.transform.position.y > y1, "eased rise");
			Kit.Until(() => move.enabled, 2);
			Assert.Equal(-5f, p.transform.position.y, 3);
			Assert.All(p.GetComponentsInChildren<SpriteRenderer>(), r => Assert.Equal("Player", r.sortingLayerName));
			// Sets the pointer, lets one frame take it in, then returns how far the ship moved in
			// x over the next half second.
			float Sweep(bool pressed, float screenY)
			{
				Engine.Pointer(new Vector2(540, screenY), pressed);
				Engine.Step();
				float x = p.transform.position.x;
				Engine.Run(0.5f);
				return p.transform.position.x - x;
			}
			// A press at screen height 1200 roughly halves the sweep, while a press at height 100
			// leaves it as when released.
			float free = Sweep(false, 1200), band = Sweep(true, 1200), below = Sweep(true, 100);
			Assert.InRange(free, 0.65f, 0.8f);
			Assert.InRange(band / free, 0.45f, 0.55f);
			Assert.InRange(below / free, 0.95f, 1.05f);
		}

		[Fact]
		public void J09_HeldPressOpensShuttersSlowsAutoMovementAndSwipesMoveClampedPlayer()
		{
			Kit.EnterGame();
			Transform left = Scenes.Shutters.leftShutter.transform, right = Scenes.Shutters.rightShutter.transform;
			Engine.Pointer(new Vector2(540, 1200), true);
			Engine.Run(0.5f);
			Assert.True(ShutterTouchControl.isShutterOpening());
			// A held press opens the shutters to x = -9 and 9 within half a second; releasing
			// closes both back to 0.
			Assert.Equal(-9f, left.position.x);
			Assert.Equal(9f, right.position.x);
			Engine.Pointer(new Vector2(540, 1200), false);
			Engine.Run(0.5f);
			Assert.False(ShutterTouchControl.isShutterOpening());
			Assert.Equal(0f, left.position.x);
			Assert.Equal(0f, right.position.x);

			var auto = new GameObject("Auto").AddComponent<PlayerAutoMovement>();
			// The region is 8 wide around the origin in x, so x stays within -4 to 4, with a
			// 4-second sine period on x.
			auto.movementRegion = new Bounds(new Vector3(0, 2, 0), new Vector3(8, 0, 0));
			auto.sinePeriods = new Vector3(4, 0, 0);
			// Inverts x = 4 sin(2 pi t / 4) to get t, which only holds while the sine is on its
			// rising quarter, the range of Asin.
			float Phase() => (float)(Math.Asin(auto.transform.position.x / 4) * 4 / (2 * Math.PI));
			float Advance()
			{
				float before = Phase();
				Engine.Run(0.3f);
				return Phase() - before;
			}
			Engine.Step();
			float closed = Advance();
			Engine.Pointer(new Vector2(540, 1200), true);
			Engine.Run(0.1f);
			// The 0.1 s runs after press and release come before any measurement; pressed, the
			// phase advances about half as far in 0.3 s.
			Assert.InRange(Advance() / closed, 0.45f, 0.55f);
			Engine.Pointer(new Vector2(540, 1200), false);
			Engine.Run(0.1f);

			var ship = new GameObject("Ship").AddComponent<Entity>();
			var touch = new GameObject("Touch").AddComponent<PlayerTouchControl>();
			touch.playerObject = ship;
			// The moving space is 6 wide and high around the origin, so the ship is held within -3
			// to 3 on both axes.
			touch.playerMovingSpace = new Bounds(Vector3.zero, new Vector3(6, 6, 0));
			Scenes.Control.controlReceiver = touch;
			Engine.Pointer(new Vector2(660, 960), true);
			Engine.Step();
			Engine.Pointer(new Vector2(780, 960), true);
			Engine.Step();
			// A drag of 120 pixels to the right moves the ship 1 unit, so 120 pixels make one unit
			// here.
			Assert.Equal(new Vector3(1, 0, 0), ship.transform.position);
			Engine.Pointer(new Vector2(1080, 1560), true);
			Engine.Step();
			// The drag from (780, 960) to (1080, 1560) is 300 and 600 pixels, 2.5 and 5 units,
			// which would reach (3.5, 5) and is clamped to (3, 3).
			Assert.Equal(new Vector3(3, 3, 0), ship.transform.position);
		}

		[Fact]
		public void J10_BlockLineRefillsAndATappedRunLaunchesLeveledSkillShieldAndCutIn()
		{
			Kit.EnterGame();
			PlayerEntity p = PlayerEntity.GetInstance();
			Assert.Empty(Line);
			// Only NORMAL_3 blocks can spawn, so the whole line is one type and one tap takes
			// every block.
			foreach (BlockSpawnData s in Scenes.Matcher.blockPool) s.spawnRate = s.block.type == Block.BlockType.NORMAL_3 ? 1 : 0;
			Engine.Run(1.1f);
			Assert.Equal(2, Line.Count);
			Engine.Run(4);
			List<Block> blocks = Line;
			Assert.All(blocks, b => Assert.Equal(Block.BlockType.NORMAL_3, b.type));
			// Eight blocks at 80-unit spacing, placed symmetrically about the middle of the line.
			Assert.Equal(new float[] { -280, -200, -120, -40, 40, 120, 200, 280 }, blocks.Select(b => b.transform.localPosition.x));

			// The eight-block run yields a Healer whose burst size is 45 plus an Overskill Shield,
			// and starts a cut-in that sets time scale to 0 and stops play.
			GameSteps.Tap(blocks[0]);
			Assert.Empty(Line);
			List<Transform> arms = GameSteps.Arms(p);
			Assert.Equal(new[] { "Healer(Clone)", "Overskill Shield(Clone)" }, arms.Select(t => t.name));
			Assert.Equal(45, arms[0].GetComponentInChildren<HealerWeapon>().burstFireTrigger.burstSize);
			Assert.True(Scenes.CutIn.container.activeSelf);
			Assert.Equal(0f, Time.timeScale);
			Assert.False(GameControl.isPlayingGame());
			Engine.Step();
			// One frame after the tap the removed blocks are destroyed and one effect per block
			// appears at y = -7, eight in all.
			Assert.All(blocks, b => Assert.True(b == null));
			Assert.Equal(8, GameSteps.Fx.Cast<Transform>().Count(t => Math.Abs(t.position.y + 7) < 0.01f));
			Engine.Run(0.25f);
			// A quarter second in, the cut-in is still between its start and end positions; after
			// one second in all it is hidden, reset to x = 0, and time runs at scale 1 again.
			Assert.InRange(Scenes.CutIn.tweenTarget.localPosition.x, -1079f, -1f);
			Engine.Run(0.75f);
			Assert.False(Scenes.CutIn.container.activeSelf);
			Assert.Equal(0f, Scenes.CutIn.tweenTarget.localPosition.x);
			Assert.Equal(1f, Time.timeScale);
			Assert.False(GameControl.isPlayingGame());
			Engine.Run(0.35f);
			// Play comes back only after a further 0.35 s, not when the cut-in ends.
			Assert.True(GameControl.isPlayingGame());
		}

		[Fact]
		public void J10_TapRemovesOnlyTheContiguousSameTypeRunAcrossBothSides()
		{
			Kit.EnterGame();
			PlayerEntity p = PlayerEntity.GetInstance();
			BlockMatcherLine m = Scenes.Matcher;
			// Both side limits at 0 keep the line from refilling, so only the blocks added below
			// are in it.
			m.maxBlocksForLeftSide = m.maxBlocksForRightSide = 0;
			Block B(int type) => UnityEngine.Object.Instantiate(Scenes.Blocks[type], m.transform);
			// Adding at the head reverses the order, giving 1, 0, 0, 2, then adding at the end
			// gives 1, 0, 0, 2, 2, 2, 0.
			foreach (int t in new[] { 2, 0, 0, 1 }) m.AddBlockToHead(B(t));
			foreach (int t in new[] { 2, 2, 0 }) m.AddBlockToLast(B(t));
			Engine.Step();
			// Tapping a type 0 block takes only the two adjacent 0s and not the last 0 beyond the
			// 2s, giving one Swirling Stream of duration 3 and no cut-in.
			GameSteps.Tap(Line[2]);
			Assert.Equal(new[] { 1, 2, 2, 2, 0 }, Line.Select(b => (int)b.type));
			Assert.Equal("Swirling Stream(Clone)", GameSteps.Arms(p).Single().name);
			Assert.Equal(3f, GameSteps.Arms(p)[0].GetComponent<Turret>().patternDuration);
			Assert.False(Scenes.CutIn.container.activeSelf);
			// A block that is not in the line changes nothing when tapped.
			GameSteps.Tap(B(1));
			Assert.Equal(5, Line.Count);
			// Tapping a 2 takes the three 2s now joined in the middle, adding Healer and Overskill
			// Shield as the eight NORMAL_3 blocks did, with a cut-in.
			GameSteps.Tap(Line[3]);
			Assert.Equal(new[] { 1, 0 }, Line.Select(b => (int)b.type));
			Assert.Equal(new[] { "Swirling Stream(Clone)", "Healer(Clone)", "Overskill Shield(Clone)" }, GameSteps.Arms(p).Select(t => t.name));
			Assert.True(Scenes.CutIn.container.activeSelf);
		}

		[Fact]
		public void J10_RefillTakesTheSideWithRoomAndWaitsForSpaceThenTheInterval()
		{
			Kit.EnterGame();
			BlockMatcherLine m = Scenes.Matcher;
			// Only NORMAL_2 blocks spawn; the left side allows none and the right one, so the
			// first block goes right at x = 40.
			foreach (BlockSpawnData s in m.blockPool) s.spawnRate = s.block.type == Block.BlockType.NORMAL_2 ? 1 : 0;
			m.maxBlocksForLeftSide = 0;
			m.maxBlocksForRightSide = 1;
			Engine.Run(2);
			Assert.Equal(new float[] { 40 }, Line.Select(b => b.transform.localPosition.x));
			m.maxBlocksForLeftSide = 1;
			Engine.Run(2);
			// Once the left side has room, the next block goes there at x = -40.
			Assert.Equal(new float[] { -40, 40 }, Line.Select(b => b.transform.localPosition.x));
			GameSteps.Tap(Line[0]);
			Assert.Empty(Line);
			// After the tap empties the line, one block comes back on the next frame and the
			// second waits until between 0.4 and 0.55 s later.
			Engine.Step();
			Assert.Single(Line);
			Engine.Run(0.4f);
			Assert.Single(Line);
			Engine.Run(0.15f);
			Assert.Equal(2, Line.Count);
		}

		[Fact]
		public void J11_SkillSidearmsRunTheirPatternsThenLeaveThePlayer()
		{
			Kit.EnterGame();
			PlayerEntity p = PlayerEntity.GetInstance();
			Engine.Step();
			// Half health first, so the Healer's effect shows as health above 50.
			p.getDamaged(null, 50);
			foreach (Block.BlockType t in new[] { Block.BlockType.NORMAL_1, Block.BlockType.NORMAL_2, Block.BlockType.NORMAL_3, Block.BlockType.NORMAL_4 })
				Scenes.SkillCtl.ProcessSkill(t, 2, Vector3.zero);
			List<Transform> arms = GameSteps.Arms(p);
			Assert.Equal(new[] { "Swirling Stream(Clone)", "Shield(Clone)", "Healer(Clone)", "Heart Missile(Clone)" }, arms.Select(t => t.name));
			Engine.Run(1);
			Assert.True(p.currentHealth > 50, "healed");
			var shots = Scenes.Layers.playerBulletLayer.Cast<Transform>().Select(t => t.name).ToList();
			Assert.Contains("Bomb(Clone)", shots);
			Assert.Contains("HeartMissile(Clone)", shots);
			// The shield's particle emission is off after one second, matching its level 2 stop
			// time of 1.8 - 1.1 = 0.7 s.
			Assert.False(arms[1].GetComponentInChildren<ParticleSystem>().emission.enabled);
			Assert.Equal(4, GameSteps.Arms(p).Count);
			Engine.Run(2.2f);
			// After 3.2 s in all every sidearm is gone and destroyed, past the longest level 2
			// duration checked elsewhere, 3 s for the red one.
			Assert.Empty(GameSteps.Arms(p));
			Assert.All(arms, a => Assert.True(a == null));

			Scenes.SkillCtl.ProcessSkill(Block.BlockType.NORMAL_2, 2, Vector3.zero);
			Engine.Run(0.3f);   // past the ship's short invulnerability
			float health = p.currentHealth;
			// The shot starts 1.6 above the ship and falls at 10 per second, covering 2 units in
			// 0.2 s, so it would reach the ship unless the shield stops it.
			Bullet shot = LayerManager.Inst.instantiateBullet(Scenes.EnemyShot, LayerManager.LAYER_ENEMY_BULLET, p.transform.position + new Vector3(0, 1.6f, 0));
			shot.setBulletVelocity(new Vector2(0, -10));
			Engine.Run(0.2f);
			Assert.True(shot == null, "the shield stopped the shot");
			Assert.Equal(health, p.currentHealth);
		}

		[Fact]
		public void J11_SkillLevelsScaleAcrossTheLevelThreeThreshold()
		{
			Kit.EnterGame();
			PlayerEntity p = PlayerEntity.GetInstance();
			// The invulnerability is set to 5 before setLevel, so a later value of 0.2 can only
			// come from setLevel.
			T Arm<T>(LeveledTurret prefab, int level) where T : LeveledTurret
			{
				var t = UnityEngine.Object.Instantiate(prefab);
				PlayerEntity.addSideTurret(t);
				p.invulnerabilityDuration = 5;
				t.setLevel(level);
				return (T)t;
			}
			foreach (int lv in new[] { 2, 3 })
			{
				var red = Arm<SwirlingStreamTurret>(Scenes.RedSkill, lv);
				// At level 2 the duration is 3, one way and a burst of 3; at level 3 it is 4, two
				// ways and a burst of 5.
				Assert.Equal(1f + lv, red.patternDuration);
				Assert.Equal(lv > 2 ? 2 : 1, red.GetComponentInChildren<SwirlingStreamWeapon>().multishotCaster.ways);
				Assert.Equal(2 * lv - 1, red.GetComponentInChildren<MultiBurstWeapon>().burstFireTrigger.burstSize);

				var blue = Arm<ShieldTurret>(Scenes.BlueSkill, lv);
				Assert.Equal(lv < 3 ? 1.8 : 5.1, blue.patternDuration, 3);
				// The stop time stays 1.1 s before the end: 0.7 at level 2 and 4.0 at level 3.
				Assert.Equal(blue.patternDuration - 1.1, blue.emissionStopper.stopEmissionTime, 3);
				Assert.Equal(0.2f, p.invulnerabilityDuration);
				Assert.All(blue.GetComponentsInChildren<SentryWeapon>(), s => {
					// Below level 3 the sentries wait 9999 s to start, at level 3 they start after
					// 0.3 s; bullet life is 4 s at level 2 and 6 s at level 3.
					Assert.Equal(lv < 3 ? 9999f : 0.3f, s.triggerPart.startupDelay);
					Assert.Equal(2f * lv, s.casterPart.bulletLifeTime);
					Assert.Equal(1, s.burstFireTrigger.burstSize);
				});

				var green = Arm<HealerTurret>(Scenes.GreenSkill, lv);
				Assert.Equal(lv < 3 ? 6 : 10, green.GetComponentInChildren<HealerWeapon>().burstFireTrigger.burstSize);
				Assert.All(green.GetComponentsInChildren<SentryWeapon>(), s => Assert.Equal(lv < 3 ? 9999f : 0.3f, s.triggerPart.startupDelay));

				var yellow = Arm<HeartMissileTurret>(Scenes.YellowSkill, lv);
				Assert.Equal(lv < 3 ? 1.6 : 3.9, yellow.patternDuration, 3);
				Assert.Equal(lv < 3 ? 2 : 3, yellow.GetComponentInChildren<HeartMissileWeapon>().burstFireTrigger.burstSize);
				HomingBurstWeapon homing = yellow.GetComponentInChildren<HomingBurstWeapon>();
				// Level 3 trades ways and damage for bursts: 5 ways, bursts of 2 and 12 damage at
				// level 2 against 3 ways, bursts of 30 and 4 damage at level 3.
				Assert.Equal(lv < 3 ? 5 : 3, homing.multishotCaster.ways);
				Assert.Equal(lv < 3 ? 2 : 30, homing.burstFireTrigger.burstSize);
				Assert.Equal(lv < 3 ? 12f : 4f, homing.multishotCaster.bulletDamage);
			}
			var guard = Arm<OverskillShieldTurret>(Scenes.OverskillShield, 3).GetComponentInChildren<GenericLeveledWeapon>();
			Assert.Equal(0.2f, p.invulnerabilityDuration);
			var trigger = (BurstFireTrigger)guard.triggerPart;
			// Both delays are scaled by 25/28, about 0.1786 s and 0.7143 s, and bullet speed by
			// 1.06, giving 9.54.
			Assert.Equal(0.2 * 25 / 28, trigger.delayBetweenFire, 4);
			Assert.Equal(0.8 * 25 / 28, trigger.delayBetweenBurst, 4);
			Assert.Equal(3, trigger.burstSize);
			Assert.Equal(9 * 1.06, guard.casterPart.bulletSpeed, 4);
		}
	}
}
