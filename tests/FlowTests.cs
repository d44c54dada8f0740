/*
 * Drives whole scene flows through the booted engine: loads through SceneControl with their
 * sliding cover and interstitial roll, lobby music and popups, level selection paging and locking,
 * and starting a game. Private statics such as the interstitial rate are read and written by
 * reflection, and other fields through Scenes.Get. Engine.Run, Engine.Step and Kit.Until advance
 * time between steps. Plays first waits for effect channels to fall silent, so the count of
 * playing sources afterwards reflects only the action taken. Some tests reset static fields of
 * MainLobbyScreen and TitleControl before booting, so the lobby behaves as on a first visit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Host;
using Ad;
using Data;
using Loader;
using Lobby;
using Lobby.UI;
using Sound;
using Game.Data;
using SimpleJSON;
using Dorteria.Ads;
using Dorteria.Analytics;

namespace Tests
{
	public class FlowTests
	{
		/// <summary>
		/// Finds only non-public static fields; a wrong name returns null, and the callers then
		/// fail on GetValue or SetValue.
		/// </summary>
		static FieldInfo Static(Type t, string name) { return t.GetField(name, BindingFlags.NonPublic | BindingFlags.Static); }
		static float Rate() { return (float)Static(typeof(InterstitialAdController), "currentAdRate").GetValue(null); }
		static void Rate(float r) { Static(typeof(InterstitialAdController), "currentAdRate").SetValue(null, r); }
		static AudioSource Bgm() { return Scenes.Get<AudioSource>(Scenes.Sounds, "bgmChannel"); }
		/// <summary>
		/// Counts playing sources only in the first effect channel group, which is the group these
		/// tests check.
		/// </summary>
		static int Busy() { return Scenes.Get<List<List<AudioSource>>>(Scenes.Sounds, "sfxChannels")[0].Count(s => s.isPlaying); }
		static bool Active(Component c) { return c.gameObject.activeSelf; }

		// Waits until no effect sounds, runs the action, checks how many effects it started.
		static void Plays(Action action, int effects = 1)
		{
			Kit.Until(() => Busy() == 0, 3);
			action();
			Assert.Equal(effects, Busy());
		}

		static void ToSelect(string save)
		{
			// A null save is passed straight to Kit.Boot. The wait ends only once Select is
			// current and the loading cover has gone inactive.
			Kit.Boot(save);
			Scenes.Title.moveToGame();
			Kit.Until(() => Kit.Scene == "Select" && !Active(Scenes.LoadingScreen), 5);
		}

		[Fact]
		public void J02_GameSceneLoadSlidesCoverRollsInterstitialAndHidesCover()
		{
			Kit.Boot(DataTests.Save("1_1", "1_2"));
			AdmobManager.bannerLoaded = AdmobManager.interstitialLoaded = true;
			AdController.ShowBannerAd();
			// A rate of 2 is set ahead of the load; the trace below then shows one interstitial on
			// entering Game.
			Rate(2f);
			// 0.4 seconds pass before the load starts; the timing asserts that follow are measured
			// from after this run.
			Engine.Run(0.4f);
			Transform cover = Scenes.LoadingScreen.tweenTarget;
			Assert.True(SceneControl.load(SceneControl.GAME_SCENE));
			Assert.True(Active(Scenes.LoadingScreen));
			// The cover is activated at y 1920 and slides down. After 0.15 seconds it sits between
			// 1 and 1900 and Lobby is still current, with the banner still shown.
			Assert.Equal(1920f, cover.localPosition.y);
			Engine.Run(0.15f);
			Assert.Equal("Lobby", Kit.Scene);
			Assert.InRange(cover.localPosition.y, 1f, 1900f);
			Assert.True(AdmobManager.bannerShown);
			Assert.Equal(0, AdmobManager.interstitialsShown);
			Kit.Until(() => Kit.Scene == "Game", 1);
			// The interstitial appears only once Game is current; showing it hides the banner and
			// sets the rate back to baseAdRate.
			Assert.Equal(1, AdmobManager.interstitialsShown);
			Assert.False(AdmobManager.bannerShown);
			Assert.Equal(Scenes.Interstitials.baseAdRate, Rate());
			Assert.True(Active(Scenes.LoadingScreen));
			Kit.Until(() => !Active(Scenes.LoadingScreen), 1);
			// The cover ends at -1920, sliding out the far side rather than back up.
			Assert.Equal(-1920f, cover.localPosition.y);
		}

		[Fact]
		public void InterstitialRollsOnlyForGameAboveThresholdRampsPerMissAndResetsOnceShown()
		{
			Kit.Boot(DataTests.Save("1_1", "1_2"));
			AdmobManager.bannerLoaded = AdmobManager.interstitialLoaded = true;
			AdController.ShowBannerAd();
			InterstitialAdController ad = Scenes.Interstitials;
			ad.baseAdRate = 0.1f;
			ad.adRateIncrement = 2f;
			Rate(0f);
			// Loads to Select never roll, so the rate stays 0 and the banner stays up.
			ad.TryToShowInterstitial(SceneControl.SELECT_SCENE);
			Assert.True(AdmobManager.bannerShown);
			Assert.Equal(0f, Rate());
			ad.playerProgressThreshold = 3;
			// With two levels cleared and a threshold of 3 there is no roll and the rate stays 0.
			// A Game load still hides the banner.
			ad.TryToShowInterstitial(SceneControl.GAME_SCENE);
			Assert.False(AdmobManager.bannerShown);
			Assert.Equal(0f, Rate());
			ad.playerProgressThreshold = 2;
			// Trace with increment 2: starting at -2, a miss raises the rate to 0, and a second
			// miss raises it to 2. At 2 the ad shows, and the rate resets to the base of 0.1.
			Rate(-2f);
			ad.TryToShowInterstitial(SceneControl.GAME_SCENE);
			Assert.Equal(0f, Rate());
			ad.TryToShowInterstitial(SceneControl.GAME_SCENE);
			Assert.Equal(2f, Rate());
			Assert.Equal(0, AdmobManager.interstitialsShown);
			ad.TryToShowInterstitial(SceneControl.GAME_SCENE);
			Assert.Equal(0.1f, Rate());
			Assert.Equal(1, AdmobManager.interstitialsShown);
		}

		[Fact]
		public void SceneLoadWaitsRealtimeLockEvenWhilePaused()
		{
			Kit.Boot();
			// With timeScale 0 the load still completes: not at 0.15 seconds but by 0.25, so the
			// lock runs on real time.
			Time.timeScale = 0f;
			Assert.True(SceneControl.load(SceneControl.SELECT_SCENE));
			Engine.Run(0.15f);
			Assert.Equal("Lobby", Kit.Scene);
			Engine.Run(0.1f);
			Assert.Equal("Select", Kit.Scene);
			Time.timeScale = 1f;
			// A lock time of 0 lets a load finish within one step.
			Scenes.SceneCtl.sceneMovementLockTime = 0f;
			SceneControl.load(SceneControl.LOBBY_SCENE);
			Engine.Step();
			Assert.Equal("Lobby", Kit.Scene);
		}

		[Fact]
		public void SceneControlNeedsInstanceLoadsAdditiveAndLoadSyncHidesCover()
		{
			// With scenes registered but no SceneControl instance, both load calls return false
			// and no scene becomes current.
			Engine.Reset();
			Scenes.Register();
			Assert.False(SceneControl.load("Lobby"));
			Assert.False(SceneControl.loadSync("Lobby"));
			Engine.Step();
			Assert.Equal("", Kit.Scene);

			Kit.Boot();
			TitleScreenCallbacks title = Scenes.Title;
			// An additive load keeps the title object alive next to Select.
			Assert.True(SceneControl.load(SceneControl.SELECT_SCENE, LoadSceneMode.Additive));
			Kit.Until(() => Kit.Scene == "Select" && !Active(Scenes.LoadingScreen), 2);
			Assert.True(title != null && title.gameObject.activeInHierarchy);
			LevelSelectionScreen selection = Scenes.Selection;
			Scenes.LoadingScreen.ShowScreen();
			// A single-mode loadSync destroys the Select and title objects, which then compare
			// equal to null, and the visible cover is hidden afterwards.
			Assert.True(SceneControl.loadSync(SceneControl.LOBBY_SCENE));
			Engine.Step();
			Assert.Equal("Lobby", Kit.Scene);
			Assert.True(selection == null && title == null);
			Kit.Until(() => !Active(Scenes.LoadingScreen), 1);
			Assert.True(SceneControl.loadSync(SceneControl.SELECT_SCENE, LoadSceneMode.Additive));
			Engine.Step();
			Assert.Equal("Select", Kit.Scene);
		}

		[Fact]
		public void J03_LobbyPlaysMusicShowsBannerPowerupAfterGradeRiseAndMovesToSelect()
		{
			// Setting lastCheckedPlayerGrade to -1 and _isInitiated to false makes this boot
			// behave as the first lobby visit; the boot then sets _isInitiated.
			Static(typeof(MainLobbyScreen), "lastCheckedPlayerGrade").SetValue(null, -1);
			Static(typeof(TitleControl), "_isInitiated").SetValue(null, false);
			Kit.Boot();
			Assert.True((bool)Static(typeof(TitleControl), "_isInitiated").GetValue(null));
			Assert.Equal("bgm_lobby", Bgm().clip.name);
			Assert.True(Bgm().isPlaying);
			Assert.False(Active(Scenes.Powerup));
			// Three clears lift the player grade from 0 to 1, so the next lobby load shows the
			// powerup popup along with the banner at the top.
			for (int i = 1; i <= 3; i++) InternalDataStore.OnLevelCleared("1", "1_" + i, 100);
			AdmobManager.bannerLoaded = true;
			SceneControl.loadSync(SceneControl.LOBBY_SCENE);
			Kit.Until(() => Active(Scenes.Powerup), 1);
			Assert.True(AdmobManager.bannerShown);
			Assert.Equal("top", AdmobManager.bannerPosition);
			// After half a second, exactly one effect is playing, started by the popup.
			Engine.Run(0.5f);
			Assert.Equal(1, Busy());
			Scenes.Title.moveToGame();
			// Leaving the lobby records an enter_lobby event before the Select scene loads.
			Assert.Equal("enter_lobby", AppEventManager.events.Last().name);
			Kit.Until(() => Kit.Scene == "Select", 2);
		}

		[Fact]
		public void PowerupPopupSkippedOnFirstLobbyVisitAndWithoutGradeRise()
		{
			Static(typeof(MainLobbyScreen), "lastCheckedPlayerGrade").SetValue(null, -1);
			// Three clears already in the save do not trigger the popup on the first visit, and
			// reloading without a new grade rise keeps it hidden.
			Kit.Boot(DataTests.Save("1_1", "1_2", "1_3"));
			Engine.Run(0.1f);
			Assert.False(Active(Scenes.Powerup));
			SceneControl.loadSync(SceneControl.LOBBY_SCENE);
			Engine.Run(0.1f);
			Assert.False(Active(Scenes.Powerup));
		}

		[Fact]
		public void TitleSaveCheatsWriteAndDeleteTheSave()
		{
			Kit.Boot();
			TitleScreenCallbacks t = Scenes.Title;
			// Parses the stored JSON directly, falling back to "{}" once the key has been deleted.
			Func<int> cleared = () => PlayerData.Parse(JSON.Parse(PlayerPrefs.GetString("sv_player_data", "{}"))).HowManyLevelsCleared();
			t.TestSaveCheat2();
			Assert.Equal(1, cleared());
			t.TestSaveCheatMax();
			Assert.Equal(5, cleared());
			t.TestSaveCheatClear();
			Assert.False(PlayerPrefs.HasKey("sv_player_data"));
			// A second delete on a missing key must not throw.
			t.TestSaveCheatClear();
		}

		[Fact]
		public void J04_LobbyPopupsToggleSoundQuitAndCloseWithTheirSounds()
		{
			Kit.Boot();
			LobbyOptionPopup o = Scenes.Options;
			// Order is BGM on, BGM off, SFX on, SFX off. While a sound is enabled, its disable
			// button is the one shown.
			Func<bool[]> toggles = () => new[] { Active(o.bgmEnableButton), Active(o.bgmDisableButton), Active(o.sfxEnableButton), Active(o.sfxDisableButton) };
			Plays(o.Show);
			Assert.True(Active(o));
			Assert.Equal(new[] { false, true, false, true }, toggles());
			// Disabling effects plays no click. Disabling music stops the BGM source and clears
			// both flags.
			o.DisableSFX();
			Assert.Equal(0, Busy());
			o.DisableBGM();
			Assert.False(Bgm().isPlaying || SoundManager.isBGMEnabled || SoundManager.isSFXEnabled);
			Assert.Equal(0, Busy());
			Assert.Equal(new[] { true, false, true, false }, toggles());
			// Enabling effects plays its own click straight away, so one source is busy without a
			// Plays wait.
			o.EnableSFX();
			Assert.Equal(1, Busy());
			Plays(o.EnableBGM);
			Assert.True(Bgm().isPlaying);
			Assert.Equal(new[] { false, true, false, true }, toggles());
			Plays(o.QuitApp);
			Assert.True(Engine.QuitRequested);
			Plays(o.CloseScreen);
			Assert.False(Active(o));
			Plays(Scenes.Credits.Show);
			Plays(Scenes.Credits.CloseScreen);
			Plays(Scenes.Profile.Show);
			Assert.True(Active(Scenes.Profile));
			Plays(Scenes.Profile.CloseScreen);
			Assert.False(Active(Scenes.Credits) || Active(Scenes.Profile));
			Plays(Scenes.Powerup.Show);
			// The powerup popup plays a second effect half a second later, after its opening sound
			// has finished.
			Engine.Run(0.5f);
			Assert.Equal(1, Busy());
			Plays(Scenes.Powerup.CloseScreen);
			Assert.False(Active(Scenes.Powerup));
		}

		[Fact]
		public void J05_LevelSelectShowsFurthestStageLocksLevelsAndPagesStages()
		{
			// With only 1_1 cleared, stage 1 opens, 1-3 is locked and only the next-stage button
			// works.
			ToSelect(DataTests.Save("1_1"));
			List<LevelSelectButton> b = Scenes.LevelButtons;
			Func<LevelSelectButton, string> label = x => Scenes.Get<Text>(x, "buttonText").text;
			Func<LevelSelectButton, string> desc = x => Scenes.Get<Text>(x, "descriptionText").text;
			Func<LevelSelectButton, bool> open = x => Scenes.Get<Button>(x, "buttonPart").interactable;
			Func<string> stage = () => Scenes.Get<Text>(Scenes.Selection, "stageLabel").text;
			Func<string, bool> nav = n => Scenes.Get<Button>(Scenes.Selection, n).interactable;
			Assert.Equal("Stage 1", stage());
			Assert.Equal(new[] { "1-1", "1-2", "1-3" }, b.Select(label));
			Assert.Equal(new[] { "First contact", "Crossfire", "The guardian" }, b.Select(desc));
			Assert.Equal(new[] { true, true, false }, b.Select(open));
			// In stage 1, a button's child 1 is a stage_1 decoration clone and its child 2 is the
			// description text.
			Assert.All(b, x => Assert.Equal("LevelButton stage_1(Clone)", x.transform.GetChild(1).name));
			Assert.All(b, x => Assert.Same(Scenes.Get<Text>(x, "descriptionText").transform, x.transform.GetChild(2)));
			Assert.False(nav("previousStageButton"));
			Assert.True(nav("nextStageButton"));

			Plays(Scenes.Selection.SelectNextStage);
			Engine.Step();
			Assert.Equal("Stage 2", stage());
			// Stage 2 has two levels, shown on buttons 0 and 2 with the middle one hidden. Both
			// are locked because stage 1 is incomplete, 2-1 has no description, and its button
			// holds only two children.
			Assert.Equal(new[] { true, false, true }, b.Select(Active));
			Assert.Equal(new[] { "2-1", "2-2" }, new[] { label(b[0]), label(b[2]) });
			Assert.Equal("", desc(b[0]));
			Assert.False(open(b[0]) || open(b[2]));
			Assert.Equal(2, b[0].transform.childCount);
			Assert.True(nav("previousStageButton"));
			Assert.False(nav("nextStageButton"));
		}

		[Fact]
		public void LevelSelectOpensOnLastUnlockedStageAndRefillsSpareButtonsGoingBack()
		{
			// With all of stage 1 cleared, the select screen opens on stage 2 with 2-1 playable.
			// Paging back reactivates the hidden middle button and refills it with 1-2.
			ToSelect(DataTests.Save("1_1", "1_2", "1_3"));
			List<LevelSelectButton> b = Scenes.LevelButtons;
			Assert.Equal("Stage 2", Scenes.Get<Text>(Scenes.Selection, "stageLabel").text);
			Assert.True(Scenes.Get<Button>(b[0], "buttonPart").interactable);
			Assert.False(Active(b[1]));
			Plays(Scenes.Selection.SelectPreviousStage);
			Assert.Equal("Stage 1", Scenes.Get<Text>(Scenes.Selection, "stageLabel").text);
			Assert.All(b, x => Assert.True(Active(x)));
			Assert.Equal("1-2", Scenes.Get<Text>(b[1], "buttonText").text);
		}

		[Fact]
		public void J06_SelectLevelStoresChoiceSendsStartAndLoadsThatLevel()
		{
			ToSelect(DataTests.Save("1_1"));
			StageInfo stage = InternalDataStore.GetStages().First.Value;
			LevelInfo level = DataTests.Levels(stage).First.Next.Value;
			// Button 1 of stage 1 maps to level 1_2. Selecting it stores the pair in
			// LevelSelectionData, sends game_start with those ids, and loads Game with that
			// level's data.
			Plays(Scenes.LevelButtons[1].SelectLevel);
			Assert.Same(stage, LevelSelectionData.Instance.selectedStage);
			Assert.Same(level, LevelSelectionData.Instance.selectedLevel);
			var e = AppEventManager.events.Last();
			Assert.Equal("game_start", e.name);
			Assert.Equal("1/1_2", e.parameters["stage"] + "/" + e.parameters["level"]);
			Kit.Until(() => Kit.Scene == "Game" && Scenes.Control.GetComponentInChildren<LevelData>() != null, 5);
			Assert.Equal(1, Scenes.Control.GetComponentInChildren<LevelData>().rank);
		}

		[Fact]
		public void LevelSelectPopupTitlesFromResourceAndCommencesGame()
		{
			ToSelect(null);
			LevelSelectPopup p = Scenes.SelectPopup;
			p.Show();
			Assert.True(Active(p));
			// Without a "LevelData/Level_" resource the title stays empty; once the resource is
			// added it reads "Level ".
			Assert.Equal("", p.popupTitle.text);
			Engine.AddResource("LevelData/Level_", Scenes.FirstLevel.gameObject);
			p.Show();
			Assert.Equal("Level ", p.popupTitle.text);
			// Starting from the popup hides it, raises the loading cover and loads Game.
			p.CommencedStart();
			Assert.False(Active(p));
			Assert.True(Active(Scenes.LoadingScreen));
			Kit.Until(() => Kit.Scene == "Game", 2);
		}
	}
}
