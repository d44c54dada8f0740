/*
 * Plays levels to their end to check clearing, kill counting, scores in the save, moving on to
 * later levels and stages, game over and revive through ads, retry, and the pause screen. The
 * AdmobManager flags are set by hand to make a banner, reward or interstitial count as loaded, and
 * AppEventManager.events holds the analytics events that Event checks. Kill makes bare entities to
 * fill the kill count without fighting, and Reloaded waits until a reloaded Game scene has its own
 * control and player.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Host;
using Data;
using Dorteria.Ads;
using Dorteria.Analytics;
using Game;
using Game.Logic.Player;
using Game.Objects;
using Game.Procs;
using Game.Weaponry;

namespace Tests
{
	public class OutcomeTests
	{
		static void Event(string name, string level, string byReward = null)
		{
			// Takes the latest event of that name and throws if there is none; the stage is always
			// "1" since these tests stay on the first stage, and by_reward_ad is checked only when
			// given.
			var e = AppEventManager.events.Last(x => x.name == name).parameters;
			Assert.Equal("1", e["stage"]);
			Assert.Equal(level, e["level"]);
			if (byReward != null) Assert.Equal(byReward, e["by_reward_ad"]);
		}

		// Killed by a shot, or without one as by an expiry or a collision.
		static void Kill(bool counted, Bullet shot = null)
		{
			// A new entity per call, with no death procs and no invulnerability, so the damage
			// lands at once; countKill decides whether its death counts toward the level.
			var e = new GameObject("Foe").AddComponent<Entity>();
			e.countKill = counted;
			e.onDeathProcs = new List<TriggeredEffect>();
			e.invulnerabilityDuration = 0;
			if (shot != null) e.onHitBy(shot, 9999);
			else e.getDamaged(null, 5);
		}

		/// <summary>
		/// The new control must differ from the old one, so the old scene is not taken for the
		/// reloaded one; null accepts any control, as when coming from Select.
		/// </summary>
		static void Reloaded(GameControl old) => Kit.Until(() => Kit.Scene == "Game" && Scenes.Control != old && PlayerEntity.hasInstance, 10);

		[Fact]
		public void J16_FilledKillCountClearsTheLevelAndNextLevelStartsTheFollowingOne()
		{
			Kit.EnterGame();
			AdmobManager.bannerLoaded = true;
			PlayerEntity p = PlayerEntity.GetInstance();
			GameSteps.KillUntilCleared();
			Assert.Equal(1, InternalDataStore.HowManyLevelsCleared());
			Assert.Contains("\"cleared\":1", PlayerPrefs.GetString("sv_player_data"));
			// Right after the clear the player cannot act, has an invulnerability above 9000 and
			// moves off by its exit movement, ending at y = 11.
			Assert.False(GameControl.canInteractWithGame());
			Assert.True(p.invulnerabilityDuration > 9000);
			Assert.True(p.GetComponent<PlayerExitMovement>().enabled);
			GameSteps.Keep("jgl_level_clear", "jgl_level_clear_popup");
			bool Finish() => GameSteps.Fx.Cast<Transform>().Any(t => t.position == Vector3.zero);
			// The finish effect at the origin and its sound come between 1.45 and 1.55 s after the
			// clear, the popup between 2.95 and 3.05 s, and only the two kept sounds can play.
			Engine.Run(1.45f);
			Assert.False(Finish());
			Assert.Equal(0, GameSteps.Busy);
			Engine.Run(0.1f);
			Assert.True(Finish());
			Assert.Equal(1, GameSteps.Busy);
			Engine.Run(1.4f);
			Assert.False(Scenes.Cleared.gameObject.activeSelf);
			Engine.Run(0.1f);
			Assert.True(Scenes.Cleared.gameObject.activeSelf);
			Assert.Equal("Level 1-1", Scenes.Cleared.levelLabel.text);
			Assert.Equal(2, GameSteps.Busy);
			Assert.True(AdmobManager.bannerShown);
			Event("game_clear", "1_1");
			Assert.Equal(11f, p.transform.position.y, 3);

			GameControl old = Scenes.Control;
			Scenes.Cleared.NextLevel();
			Assert.False(Scenes.Cleared.gameObject.activeSelf);
			// NextLevel hides the popup and the banner at once, and the reloaded scene runs level
			// 1_2 at rank 1.
			Assert.False(AdmobManager.bannerShown);
			Reloaded(old);
			Assert.Equal("1_2", GameSteps.Selected);
			Assert.Equal(1, GameSteps.LevelObject.rank);
		}

		[Fact]
		public void J16_OnlyCountedKillsFillTheCountAndTheLastOneClears()
		{
			Kit.EnterGame();
			int need = GameSteps.Active.requiredKills;
			Kill(false);
			Assert.Equal(0, GameSteps.Active.currentKills);
			// A kill by an enemy shot counts but adds no score, so after need - 1 kills the score
			// is (need - 2) * 100; with need = 8 that is 600.
			Kill(true, Scenes.EnemyShot);
			for (int i = 2; i < need; i++) Kill(true, Scenes.PlayerShot);
			Assert.Equal((need - 2) * 100, Scenes.Control.score);   // only the player's shots score
			Assert.True(GameControl.canInteractWithGame());
			Assert.Equal(0, InternalDataStore.HowManyLevelsCleared());
			Kill(true, Scenes.PlayerShot);
			Assert.False(GameControl.canInteractWithGame());
			Assert.Equal(1, InternalDataStore.HowManyLevelsCleared());
			Kill(false);
			Kill(true, Scenes.PlayerShot);   // a kill after the clear clears nothing again
			Assert.Contains("\"playCount\":1,", PlayerPrefs.GetString("sv_player_data"));
			// The clearing shot scores too, so bestScore is (need - 1) * 100, 700 with need = 8,
			// and the kills after the clear leave playCount at 1.
			Assert.Contains("\"bestScore\":" + (need - 1) * 100 + ",", PlayerPrefs.GetString("sv_player_data"));   // the clearing shot's score saved too
		}

		[Fact]
		public void J16_NextLevelCrossesStagesEndsAtSelectAndQuitGoesToSelect()
		{
			Kit.EnterGame();
			// From stage index 1, level index 1, NextLevel goes to Select instead of loading
			// another level.
			GameSteps.Select(1, 1);
			Scenes.Cleared.NextLevel();
			Kit.Until(() => Kit.Scene == "Select", 10);
			Scenes.LevelButtons[0].SelectLevel();
			Reloaded(null);
			GameControl old = Scenes.Control;
			// From the third level of the first stage, NextLevel moves to the next stage and loads
			// 2_1 at rank 3.
			GameSteps.Select(0, 2);
			Scenes.Cleared.NextLevel();
			Reloaded(old);
			Assert.Equal("2_1", GameSteps.Selected);
			Assert.Equal(3, GameSteps.LevelObject.rank);
			Scenes.Cleared.QuitGame();
			Kit.Until(() => Kit.Scene == "Select", 10);
		}

		[Fact]
		public void J17_DeathShowsGameOverAfterTwoSecondsAndRewardAdRevives()
		{
			Kit.EnterGame();
			AdmobManager.bannerLoaded = AdmobManager.rewardLoaded = true;
			PlayerEntity p = PlayerEntity.GetInstance();
			Engine.Step();
			p.getDamaged(null, 9999);
			Assert.False(GameControl.isPlayingGame());
			GameSteps.Keep("jgl_level_fail_popup");
			// Game over waits about two seconds after death: at 1.9 s physics still runs and the
			// screen is hidden; by 2.05 s physics stops and the screen shows with one sound.
			Engine.Run(1.9f);
			Assert.True(Physics2D.autoSimulation);
			Assert.False(Scenes.GameOver.gameObject.activeSelf);
			Engine.Run(0.15f);
			Assert.False(Physics2D.autoSimulation);
			Assert.True(Scenes.GameOver.gameObject.activeSelf);
			Assert.Equal("Level 1-1", Scenes.GameOver.levelTitle.text);
			Assert.Equal(1, GameSteps.Busy);
			Assert.True(AdmobManager.bannerShown);
			Assert.True(Scenes.GameOver.reviveButton.interactable);
			Event("game_over", "1_1");

			// With a reward loaded, Revive hides the screen and the banner, records by_reward_ad
			// as "yes", and on the next frame a new player has a Revive Bonus sidearm and play
			// resumes within 0.3 s.
			Scenes.GameOver.Revive();
			Assert.False(Scenes.GameOver.gameObject.activeSelf);
			Assert.False(AdmobManager.bannerShown);
			Event("game_revive", "1_1", "yes");
			Engine.Step();
			PlayerEntity revived = PlayerEntity.GetInstance();
			Assert.True(PlayerEntity.hasInstance && revived != p);
			Assert.Equal("Revive Bonus(Clone)", GameSteps.Arms(revived).Single().name);
			Assert.False(GameControl.isPlayingGame());
			Engine.Run(0.3f);
			Assert.True(GameControl.isPlayingGame());
			Assert.True(Physics2D.autoSimulation);
		}

		[Fact]
		public void J17_ReviveUsesTheAdAvailableAndFallsBackWhenTheRewardCannotShow()
		{
			Kit.EnterGame();
			Engine.Step();
			PlayerEntity.GetInstance().getDamaged(null, 9999);
			Kit.Until(() => Scenes.GameOver.gameObject.activeSelf, 3);
			int Revives() => AppEventManager.events.Count(e => e.name == "game_revive");
			// With no ad loaded the button is off, and the taps below give no revive event until
			// the interstitial is shown.
			Assert.False(Scenes.GameOver.reviveButton.interactable);
			Scenes.GameOver.Revive();
			AdmobManager.rewardLoaded = true;
			// A loaded reward of amount 0 makes the button active, but that Revive does not
			// revive.
			AdmobManager.rewardAmount = 0;
			Scenes.GameOver.Show();
			Assert.True(Scenes.GameOver.reviveButton.interactable);
			Scenes.GameOver.Revive();
			AdmobManager.rewardLoaded = false;
			// With the reward no longer loaded and no interstitial, Revive turns the button off.
			Scenes.GameOver.Revive();
			Assert.False(Scenes.GameOver.reviveButton.interactable);
			AdmobManager.rewardLoaded = true;
			Scenes.GameOver.Show();
			AdmobManager.rewardLoaded = false;
			AdmobManager.interstitialLoaded = true;
			// With only an interstitial loaded, the first Revive keeps the screen and button and
			// shows nothing; the second shows the interstitial, hides the screen, records "no" and
			// brings a player back.
			Scenes.GameOver.Revive();
			Assert.True(Scenes.GameOver.reviveButton.interactable);
			Assert.True(Scenes.GameOver.gameObject.activeSelf);
			Assert.Equal(0, Revives());
			Assert.Equal(0, AdmobManager.interstitialsShown);
			Scenes.GameOver.Revive();
			Assert.Equal(1, AdmobManager.interstitialsShown);
			Assert.False(Scenes.GameOver.gameObject.activeSelf);
			Event("game_revive", "1_1", "no");
			Engine.Step();
			Assert.True(PlayerEntity.hasInstance);
		}

		[Fact]
		public void J17_RetryRecordsTheFailAndReloadsQuitGoesToSelect()
		{
			Kit.EnterGame();
			AdmobManager.bannerLoaded = true;
			Engine.Step();
			PlayerEntity.GetInstance().getDamaged(null, 9999);
			Kit.Until(() => Scenes.GameOver.gameObject.activeSelf, 3);
			GameControl old = Scenes.Control;
			Scenes.GameOver.Retry();
			// Retry saves one consecutive fail, hides the banner and reloads the same level with
			// physics running again.
			Assert.Contains("\"consecutiveFails\":1", PlayerPrefs.GetString("sv_player_data"));
			Assert.False(AdmobManager.bannerShown);
			Reloaded(old);
			Assert.Equal("1_1", GameSteps.Selected);
			Assert.True(Physics2D.autoSimulation);
			Engine.Step();
			PlayerEntity.GetInstance().getDamaged(null, 9999);
			Kit.Until(() => Scenes.GameOver.gameObject.activeSelf, 3);
			Scenes.GameOver.QuitGame();
			Kit.Until(() => Kit.Scene == "Select", 10);
		}

		[Fact]
		public void J18_PauseFreezesPlayTogglesSoundResumesLaterAndQuitsOnlyOnConfirm()
		{
			Kit.EnterGame();
			AdmobManager.bannerLoaded = true;
			Scenes.Pause.Show();
			Assert.False(GameControl.isPlayingGame());
			Assert.False(Physics2D.autoSimulation);
			Assert.True(AdmobManager.bannerShown);
			// Each disable button shows while its sound is on and each enable button while it is
			// off.
			void Shown(bool bgmOn, bool sfxOn)
			{
				Assert.Equal(bgmOn, Scenes.Pause.bgmDisableButton.gameObject.activeSelf);
				Assert.Equal(!bgmOn, Scenes.Pause.bgmEnableButton.gameObject.activeSelf);
				Assert.Equal(sfxOn, Scenes.Pause.sfxDisableButton.gameObject.activeSelf);
				Assert.Equal(!sfxOn, Scenes.Pause.sfxEnableButton.gameObject.activeSelf);
			}
			Shown(true, true);
			Scenes.Pause.DisableBGM();
			Assert.False(GameSteps.Bgm.isPlaying);
			Scenes.Pause.DisableSFX();
			Shown(false, false);
			Assert.False(Sound.SoundManager.isSFXEnabled);
			Scenes.Pause.EnableBGM();
			Scenes.Pause.EnableSFX();
			Shown(true, true);
			Assert.True(GameSteps.Bgm.isPlaying);
			Assert.True(Sound.SoundManager.isSFXEnabled);

			Scenes.Pause.CloseScreen();
			Assert.False(Scenes.Pause.gameObject.activeSelf);
			Assert.False(AdmobManager.bannerShown);
			// After closing, play resumes between 0.25 and 0.35 s later, not at once.
			Engine.Run(0.25f);
			Assert.False(GameControl.isPlayingGame());
			Engine.Run(0.1f);
			Assert.True(GameControl.isPlayingGame());
			Assert.True(Physics2D.autoSimulation);

			Scenes.Pause.Show();
			Scenes.Pause.AskQuitGame();
			Assert.True(Scenes.ConfirmPopup.gameObject.activeSelf);
			// Cancel leaves the game running for at least half a second; only Confirm leaves for
			// Select.
			Scenes.Popups.Cancel();
			Assert.False(Scenes.ConfirmPopup.gameObject.activeSelf);
			Engine.Run(0.5f);
			Assert.Equal("Game", Kit.Scene);
			Scenes.Pause.AskQuitGame();
			Scenes.Popups.Confirm();
			Kit.Until(() => Kit.Scene == "Select", 10);
		}

		[Fact]
		public void J18_PauseIsRefusedAfterClearAndWithoutALivePlayer()
		{
			Kit.EnterGame();
			// Once the required kills clear the level, Show is refused: play and physics go on.
			for (int i = 0; i < GameSteps.Active.requiredKills; i++) Kill(true);
			Scenes.Pause.Show();
			Assert.True(GameControl.isPlayingGame());
			Assert.True(Physics2D.autoSimulation);

			Kit.EnterGame();
			Engine.Step();
			PlayerEntity.GetInstance().getDamaged(null, 9999);
			// With the player dead, Show leaves physics running.
			Scenes.Pause.Show();
			Assert.True(Physics2D.autoSimulation);
		}
	}
}
