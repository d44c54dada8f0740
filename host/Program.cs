// The start: does the Unity player's part for one short session. It registers the scenes, loads the
// Loader scene and plays as a player would (start, choose the first level, tap block runs and hold the
// screen while the ship fights, revive once through a reward ad, next level, back to level select),
// printing one line for each thing a player would see. It only clicks, taps and waits.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Dorteria.Ads;
using Game;
using Game.Data;
using Game.Logic.UI;
using Game.Objects;
using Lobby.UI;

namespace Host
{
	static class Program
	{
		const float SessionLimit = 900f;   // simulated seconds; the session always ends
		static readonly Dictionary<string, string> seen = new Dictionary<string, string>();
		static readonly HashSet<int> seenObjects = new HashSet<int>();

		static float Now => Time.realtimeSinceStartup;
		static string Scene => SceneManager.GetActiveScene().name;

		static int Main()
		{
			Engine.PrefsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VerticalShooterHost", "prefs.json");
			Scenes.Register();
			Say("Progress is kept in " + Engine.PrefsFile);
			SceneManager.LoadScene("Loader");

			if (!Wait(() => Scene == "Lobby" && !Scenes.LoadingScreen.gameObject.activeSelf, 10)) return Fail("the lobby never opened");
			Wait(() => false, 1);
			Say("Press start");
			Scenes.Title.moveToGame();
			if (!Wait(() => Scene == "Select" && !Scenes.LoadingScreen.gameObject.activeSelf, 10)) return Fail("level select never opened");
			ListLevels();

			LevelSelectButton first = Scenes.LevelButtons[0];
			if (!Scenes.Get<Button>(first, "buttonPart").interactable) return Fail("the first level button is locked");
			Say("Choose level " + Scenes.Get<Text>(first, "buttonText").text);
			AdmobManager.rewardLoaded = true;   // one reward ad is ready for a revive
			first.SelectLevel();

			for (int played = 0; played < 2; played++)
			{
				GameControl previous = Scenes.Control;
				LevelSelectionScreen selection = Scenes.Selection;
				if (!Wait(() => Scene == "Select" && Scenes.Selection != selection || Scene == "Game" && Scenes.Control != previous && PlayerEntity.hasInstance, 15))
					return Fail("the game never started");
				if (Scene == "Select") break;   // the last level was cleared: the game went back to level select
				bool cleared = PlayLevel();
				Engine.Pointer(new Vector2(540, 1200), false);
				if (cleared && played == 0)
				{
					Say("Press Next level");
					Scenes.Cleared.NextLevel();
					continue;
				}
				Say("Press Quit");
				if (cleared) Scenes.Cleared.QuitGame();
				else Scenes.GameOver.QuitGame();
				break;
			}

			if (!Wait(() => Scene == "Select" && !Scenes.LoadingScreen.gameObject.activeSelf, 15)) return Fail("level select never came back");
			ListLevels();
			Say("Unlocked now: " + string.Join(", ", Scenes.LevelButtons
				.Where(b => b.gameObject.activeSelf && Scenes.Get<Button>(b, "buttonPart").interactable)
				.Select(b => Scenes.Get<Text>(b, "buttonText").text)));
			return 0;
		}

		// Plays until the clear screen, or a game over that cannot be revived; true when cleared.
		static bool PlayLevel()
		{
			float tapAt = Now + 2f, holdAt = Now + 4f, releaseAt = float.MaxValue;
			float end = Now + 300f;
			while (Now < end && Now < SessionLimit)
			{
				Step();
				if (Scenes.Cleared.gameObject.activeSelf) return true;
				if (Scenes.GameOver.gameObject.activeSelf)
				{
					if (!Scenes.GameOver.reviveButton.interactable) return false;
					Say("Press Revive (watch a reward ad)");
					Scenes.GameOver.Revive();
					AdmobManager.rewardLoaded = false;   // that ad is used up
					continue;
				}
				if (Now >= holdAt && PlayerEntity.hasInstance)
				{
					Say("Hold the screen");
					Engine.Pointer(new Vector2(540, 1200), true);
					holdAt = float.MaxValue;
					releaseAt = Now + 1f;
				}
				if (Now >= releaseAt)
				{
					Say("Release the screen");
					Engine.Pointer(new Vector2(540, 1200), false);
					releaseAt = float.MaxValue;
					holdAt = Now + 4f;
				}
				if (Now >= tapAt && GameControl.canInteractWithGame())
				{
					TapLongestRun();
					tapAt = Now + 2.5f;
				}
			}
			Say("Time is up");
			return false;

		}

		static void TapLongestRun()
		{
			List<Block> blocks = Scenes.Get<LinkedList<Block>>(Scenes.Matcher, "blocks").ToList();
			int bestStart = -1, bestLength = 0;
			for (int i = 0, run = 0; i < blocks.Count; i++)
			{
				run = i > 0 && blocks[i].type == blocks[i - 1].type ? run + 1 : 1;
				if (run > bestLength) { bestLength = run; bestStart = i - run + 1; }
			}
			if (bestStart < 0) return;
			Block block = blocks[bestStart];
			Say("Tap a run of " + bestLength + " " + Colour(block.type) + " block" + (bestLength > 1 ? "s" : ""));
			block.OnPointerDown(new PointerEventData { pressPosition = ScreenPoint(block.transform.position) });
		}

		static string Colour(Block.BlockType type)
		{
			return new[] { "red", "blue", "green", "yellow", "white" }[(int)type];
		}

		static Vector2 ScreenPoint(Vector3 world)
		{
			Vector3 c = Scenes.MainCamera.transform.position;
			float k = Screen.height / (2f * Scenes.MainCamera.orthographicSize);
			return new Vector2(Screen.width / 2f + (world.x - c.x) * k, Screen.height / 2f + (world.y - c.y) * k);
		}

		static void ListLevels()
		{
			Say("Stage: " + Scenes.Get<Text>(Scenes.Selection, "stageLabel").text);
			foreach (LevelSelectButton b in Scenes.LevelButtons.Where(b => b.gameObject.activeSelf))
				Say("  Level " + Scenes.Get<Text>(b, "buttonText").text + " \"" + Scenes.Get<Text>(b, "descriptionText").text + "\": "
					+ (Scenes.Get<Button>(b, "buttonPart").interactable ? "unlocked" : "locked"));
		}

		static bool Wait(Func<bool> done, float seconds)
		{
			float end = Now + seconds;
			while (!done())
			{
				if (Now >= end || Now >= SessionLimit) return false;
				Step();
			}
			return true;
		}

		static void Step()
		{
			Engine.Step();
			// A reloaded Game scene counts as shown again.
			Show("scene", Scene + (Scene == "Game" && Scenes.Control != null ? Scenes.Control.GetInstanceID() : 0),
				s => "Scene shown: " + Scene);
			if (Scene != "Game" || Scenes.Control == null) return;
			Show("health", PlayerEntity.hasInstance ? Math.Round(Scenes.HealthBar.targetImage.fillAmount * 100) + "%" : "",
				v => v == "" ? null : "Health " + v);
			var level = Scenes.Get<ActiveLevelData>(Scenes.Control, "_currentLevel");
			if (level != null) Show("kills", level.currentKills + " of " + level.requiredKills, v => "Kills " + v);
			Show("cut-in", Scenes.CutIn.container.activeSelf ? "on" : "", v => v == "" ? null : "Skill cut-in");
			Show("cleared", Scenes.Cleared.gameObject.activeSelf ? Scenes.Cleared.levelLabel.text : "",
				v => v == "" ? null : "Level cleared screen: " + v);
			Show("game over", Scenes.GameOver.gameObject.activeSelf ? Scenes.GameOver.levelTitle.text : "",
				v => v == "" ? null : "Game over screen: " + v + (Scenes.GameOver.reviveButton.interactable ? " (revive offered)" : " (no revive)"));
			foreach (TooltipBox tip in Scenes.Hud.screenRect.GetComponentsInChildren<TooltipBox>())
				if (seenObjects.Add(tip.GetInstanceID())) Say("Tooltip: " + tip.tooltipText.text);
			PlayerEntity player = PlayerEntity.GetInstance();
			if (player != null)
				foreach (Transform child in player.transform)
					if (child.name == "Sidearm Container")
						foreach (Transform sidearm in child)
							if (seenObjects.Add(sidearm.GetInstanceID())) Say("Skill launched: " + sidearm.name.Replace("(Clone)", ""));
		}

		static void Show(string key, string value, Func<string, string> line)
		{
			if (seen.TryGetValue(key, out string old) && old == value) return;
			seen[key] = value;
			string text = line(value);
			if (text != null) Say(text);
		}

		static void Say(string line)
		{
			Console.WriteLine("[" + Now.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture).PadLeft(5) + "s] " + line);
		}

		static int Fail(string why)
		{
			Say("Session stopped: " + why);
			return 1;
		}
	}
}
