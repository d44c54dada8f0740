/*
 * Exercises the game's sound manager, FX and layer helpers, utility functions and test-only
 * components inside a simulated engine. Each test first builds a scene with Kit.Boot,
 * Kit.EnterGame or Engine.Reset, then advances simulated time with Engine.Run or Engine.Step
 * before checking state. Scenes.Get reads named private fields from scene singletons, so
 * assertions can inspect channels, sound maps and level data directly. Tag.made is static and
 * shared, so a test must reset it before counting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Host;
using Sound;
using Util;
using Game;
using Game.Data;
using Game.FX;
using Game.Logic.Util;
using Game.Objects;
using Game.Test;
using Game.Weaponry;

namespace Tests
{
	public class SystemTests
	{
		// Counts the copies a spawner makes at the scene root.
		public class Tag : MonoBehaviour
		{
			public static int made;
			/// <summary>
			/// Counts every Awake, so each instantiated copy of a prefab carrying Tag adds one.
			/// </summary>
			void Awake() { made++; }
		}

		/// <summary>
		/// Reads the field on every call, so after a crossfade it returns the newly active source;
		/// comparing it to a cached reference tells which source now holds the track.
		/// </summary>
		static AudioSource Bgm => Scenes.Get<AudioSource>(Scenes.Sounds, "bgmChannel");
		/// <summary>
		/// Counts the playing sources in sfx channel group i.
		/// </summary>
		static int Busy(int i) { return Scenes.Get<List<List<AudioSource>>>(Scenes.Sounds, "sfxChannels")[i].Count(s => s.isPlaying); }
		static Vector3 P(float x, float y, float z = 0) { return new Vector3(x, y, z); }

		// ---- J20 sound ----

		[Fact]
		public void J20_MusicCrossfadesAndSoundTogglesWork()
		{
			Kit.Boot();
			AudioSource lobby = Bgm;
			Assert.True(lobby.clip.name == "bgm_lobby" && lobby.isPlaying);
			var music = new GameObject("Music").AddComponent<ScheduledBGMPlay>();
			music.bgmKey = "bgm_game_1";
			music.crossFadeDuration = 0.5f;
			// At 0.25 s of a 0.5 s fade both tracks should sit near half volume, within the 0.1
			// tolerance.
			Engine.Run(0.25f);
			AudioSource game = Bgm;
			Assert.Equal("bgm_game_1", game.clip.name);
			Assert.True(Math.Abs(game.volume - 0.5f) < 0.1f && Math.Abs(lobby.volume - 0.5f) < 0.1f);
			// 0.6 s in total exceeds the 0.5 s fade, so it must be complete.
			Engine.Run(0.35f);
			Assert.True(game.volume == 1 && !lobby.isPlaying);
			SoundManager.PlayBGM("bgm_lobby", 0.5f);
			Engine.Run(0.1f);
			SoundManager.PlayBGM("bgm_game_1", 0.5f);   // before the last fade is over
			Engine.Run(0.6f);
			// Returning to the interrupted track must land on the same AudioSource at full volume.
			Assert.True(Bgm == game && game.isPlaying && game.volume == 1);
			var busy = new List<int>();
			foreach (bool on in new[] { true, false, true })
			{
				SoundManager.isSFXEnabled = on;
				SoundManager.PlaySFX("sfx_ui_click", 1);
				// Sampled straight after each play, giving one value per toggle state.
				busy.Add(Busy(1));
			}
			Assert.Equal(new[] { 1, 0, 1 }, busy);   // disabling stops what plays and drops new ones
			SoundManager.isBGMEnabled = false;
			SoundManager.PlayBGM("bgm_lobby");
			Assert.False(Bgm.isPlaying);
			SoundManager.isBGMEnabled = true;
			// Re-enabling resumes the last track that played, not the one requested while music
			// was off.
			Assert.True(Bgm.isPlaying && Bgm.clip.name == "bgm_game_1");
		}

		[Fact]
		public void SameTrackNotRestartedClipLessKeyStops()
		{
			Kit.Boot();
			AudioSource lobby = Bgm;
			SoundManager.PlayBGM("bgm_lobby", 1f);
			Assert.True(Bgm == lobby && lobby.volume == 1);   // no crossfade onto itself
			// An unknown key leaves the current track playing.
			SoundManager.PlayBGM("no_such_key");
			Assert.True(lobby.isPlaying);
			// An empty SoundData gives a key with no clip, and playing it stops the current track.
			Scenes.Get<Dictionary<string, SoundData>>(Scenes.Sounds, "soundMap")["silence"] = new SoundData();
			SoundManager.PlayBGM("silence");
			Assert.False(lobby.isPlaying);
		}

		[Fact]
		public void BusyEffectChannelDropsTheEffect()
		{
			Kit.Boot();
			// Six plays fill the six sources of group 2.
			for (int i = 0; i < 6; i++) SoundManager.PlaySFX("sfx_enemy_hit", 2);
			Assert.Equal(6, Busy(2));
			Engine.Run(0.1f);
			SoundManager.PlaySFX("sfx_enemy_hit", 2);   // all six busy: dropped, none stretched
			Engine.Run(0.2f);
			SoundManager.PlaySFX("sfx_enemy_hit", 4);
			SoundManager.PlaySFX("sfx_enemy_hit", -1);
			// The sum covers groups 0 to 3 only, so the hits on group 2 must be over after 0.3 s
			// and the plays on 4 and -1 must not start anything there.
			Assert.Equal(0, Enumerable.Range(0, 4).Sum(Busy));
			SoundManager.PlaySFX("sfx_enemy_hit", 2);
			// A group that has gone idle accepts a new effect again.
			Assert.Equal(1, Busy(2));
		}

		// ---- J23 utilities and FX ----

		[Fact]
		public void J23_FxContainerLayersAndSelfRemovingFx()
		{
			Kit.EnterGame();
			// Parented under the FX object at the given position, and it should remove itself
			// somewhere between 0.4 s and 0.6 s.
			GameObject fx = VanillaFXConatiner.instantiate(Scenes.Fx, P(1, 2));
			Assert.True(fx.transform.parent.name == "FX" && fx.transform.position == P(1, 2));
			Engine.Run(0.4f);
			Assert.True(fx != null);
			Engine.Run(0.2f);
			Assert.True(fx == null);
			LayerManager layers = LayerManager.Inst;
			// Player shots are pushed to z 1.1 and enemy shots to z 0.9 from the requested z of 1.
			Bullet mine = layers.instantiateBullet(Scenes.PlayerShot, 2, P(30, 30, 1)), theirs = layers.instantiateBullet(Scenes.EnemyShot, 3, P(30, 30, 1));
			Assert.True(mine.transform.parent == layers.playerBulletLayer && mine.transform.position == P(30, 30, 1.1f));
			Assert.True(theirs.transform.parent == layers.enemyBulletLayer && theirs.transform.position == P(30, 30, 0.9f));
			Assert.Null(layers.instantiateBullet(Scenes.EnemyShot, 7, Vector3.zero));
			Assert.Contains(layers.instantiateEntity(Scenes.Enemy.gameObject, 1, P(30, 30)).GetComponent<Entity>(), layers.getEnemyEntities());
			var smoke = new GameObject("Smoke");
			// Kept inactive until every component is configured, so they all start with their
			// final settings.
			smoke.SetActive(false);
			var first = smoke.AddComponent<ParticleSystem>();
			smoke.AddComponent<ParticleEmissionStopper>().stopEmissionTime = 0.3f;
			smoke.AddComponent<SelfDestructiveComponent>().lifeTime = 0;
			smoke.SetActive(true);
			// One step lets the stopper start before the Late child exists.
			Engine.Step();
			var late = new GameObject("Late").AddComponent<ParticleSystem>();
			late.transform.SetParent(smoke.transform);
			var fuse = new GameObject("Fuse").AddComponent<FusedObject>();
			fuse.destroyIn(0.05f);
			// At about 0.25 s the 0.3 s stop time has not passed, while the 0.05 s fuse has.
			Engine.Run(0.25f);
			Assert.True(first.emission.enabled && fuse == null);
			Engine.Run(0.1f);
			Assert.False(first.emission.enabled || late.emission.enabled);   // children found after the wait too
			Assert.True(smoke != null);   // lifetime 0 keeps it
		}

		[Fact]
		public void UtilityPngTimeSpritesAndShuffle()
		{
			Engine.Reset();
			// A unique temporary path that is deleted once the bytes are read.
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
			Utility.SaveAsFile(new Texture2D(3, 2), path);
			byte[] png = File.ReadAllBytes(path);
			File.Delete(path);
			Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 3, 0, 0, 0, 2 }, png.Take(24));   // signature, IHDR 3 x 2
			// 125.456 s is 2 minutes, 5 seconds and 45.6 hundredths, shown as 46; 3600 s shows as
			// 60 minutes because there is no hours field.
			Assert.Equal(new[] { "02:05:46", "60-00-00" }, new[] { Utility.formatMMSSMS(125.456f), Utility.formatMMSSMS(3600, "-") });
			var a = new GameObject("A").AddComponent<SpriteRenderer>();
			var b = new GameObject("B").AddComponent<SpriteRenderer>();
			b.transform.SetParent(a.transform);
			b.color = new Color(1, 1, 1, 0.5f);
			// A goes 1 - 0.4 = 0.6. Child B goes 0.5 - 0.4 = 0.1, which is clamped up to the 0.2
			// floor.
			Utility.modifyU2DSpriteAlpha(a.gameObject, -0.4f, 0.2f, 0.8f);
			Utility.bringSpriteTo(a.gameObject, 5);
			Assert.Equal(new[] { 0.6f, 0.2f, 5, 5 }, new[] { (float)Math.Round(a.color.a, 4), b.color.a, a.sortingOrder, b.sortingOrder });
			Assert.Contains(nameof(UtilityPngTimeSpritesAndShuffle), Utility.getStackTrace());
			Vector2 w = Utility.randomRange(new Vector2(0, 5), new Vector2(1, 6));
			Assert.True(w.x >= 0 && w.x <= 1 && w.y >= 5 && w.y <= 6);
			var list = Enumerable.Range(0, 20).ToList();
			// With 20 items an unchanged order has odds of 1 in 20!, and the sorted check shows
			// that no element was lost.
			typeof(Utility).Assembly.GetType("Util.ClassExtensions").GetMethod("Shuffle").MakeGenericMethod(typeof(int)).Invoke(null, new[] { list });   // internal
			Assert.NotEqual(Enumerable.Range(0, 20), list);
			Assert.Equal(Enumerable.Range(0, 20), list.OrderBy(x => x));
		}

		// ---- J24 test helpers and legacy parts ----

		[Fact]
		public void J24_TestHelpersAndTurretManagerWork()
		{
			Kit.EnterGame();
			Tag.made = 0;
			var gen = new GameObject("Spawner").AddComponent<TestEnemyGenerator>();
			gen.enemyPrefab = Engine.Prefab("Drone");
			gen.enemyPrefab.AddComponent<Tag>();
			gen.generationInterval = 0.19f;
			gen.accelerationFactor = 0.5f;
			var counts = new List<int>();
			// Steps of 0.02 s reach 0.19 s on the tenth step (index 9). The halved 0.095 s
			// interval then needs five more steps, reaching index 14.
			for (int i = 0; i < 15; i++) { Engine.Step(0.02f); counts.Add(Tag.made); }
			Assert.Equal(new[] { 9, 14 }, new[] { counts.IndexOf(1), counts.IndexOf(2) });   // after 0.19 s, then 0.095 s
			var ui = new GameObject("TestUI").AddComponent<TestUI>();
			ui.scoreLabel = ui.gameObject.AddComponent<Text>();
			// Time and kills share one Text, so the kill count later overwrites the time.
			ui.timeLabel = ui.killsLabel = new GameObject("Kills").AddComponent<Text>();
			ui.gameClearDialog = ui.gameFailDialog = new GameObject("Dialog", typeof(RectTransform)).GetComponent<RectTransform>();
			var level = Scenes.Get<ActiveLevelData>(Scenes.Control, "_currentLevel");
			// Should show the score and 0.0 for the time, and hide the dialogs.
			ui.initialize(120, level);
			Assert.Equal(new[] { "120", "0.0" }, new[] { ui.scoreLabel.text, ui.timeLabel.text });
			Assert.False(ui.gameFailDialog.gameObject.activeSelf);
			ui.updateKillCount(level);
			ui.onGameFail();
			Assert.True(ui.killsLabel.text == level.currentKills + " / " + level.requiredKills && ui.gameFailDialog.gameObject.activeSelf);
			var sandbox = new GameObject("Sandbox").AddComponent<global::Test.Sandbox>();
			sandbox.targetAnimator = sandbox.gameObject.AddComponent<Animator>();
			sandbox.TriggerAnimation("wave");
			Assert.Equal(new[] { "wave" }, sandbox.targetAnimator.triggers);
			// Registers the prefab under the path that setTurret loads from.
			Engine.AddResource("Turrets/Laser", Engine.Prefab("Laser").AddComponent<Turret>().gameObject);
			var tm = new GameObject("Turrets").AddComponent<TurretManager>();
			tm.turretParent = tm.objectParent = new GameObject("Shots");
			tm.lowerObjectParent = new GameObject("Missiles");
			tm.autoRareTurret = new GameObject("Rare").AddComponent<Turret>();
			tm.setTurret("Turrets/Laser", 1, 1);
			// The loaded turret takes slot 0 and autoRareTurret is appended after it.
			Assert.True(tm.turrets.Length == 2 && tm.turrets[1] == tm.autoRareTurret);
			tm.onFixedUpdate();
			// A single fixed update advances the pattern by 0.02 s.
			Assert.Equal(0.02f, tm.turrets[0].elapsedPatternTime);
			new GameObject("Old").transform.SetParent(tm.lowerObjectParent.transform);
			tm.reset(false);
			Engine.Step();
			// reset(false) empties objectParent, which is also turretParent, but leaves the
			// Missiles child. The step lets the queued destruction happen.
			Assert.Equal(new[] { 0, 1 }, new[] { tm.objectParent.transform.childCount, tm.lowerObjectParent.transform.childCount });
			GameControl before = Scenes.Control;
			new GameObject("Reloader").AddComponent<TestSceneReloader>().reloadScene();
			// Waits up to the 3 limit for a new GameControl and a player to appear after the
			// reload.
			Kit.Until(() => Scenes.Control != before && PlayerEntity.hasInstance, 3);
		}
	}
}
