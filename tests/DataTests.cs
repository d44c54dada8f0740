/*
 * Exercises the save-data store, the ad controller front, analytics events and the bundled JSON
 * parser and writer through their static entry points. Most tests boot with Kit.Boot, optionally
 * seeded with a save string built by Save, then call InternalDataStore and compare the JSON it
 * writes to PlayerPrefs under Key. The restart test instead points Engine.PrefsFile at a temporary
 * file and starts the Loader scene twice, so the second start reads what the first one wrote. The
 * ad and no-instance tests call Engine.Reset first, so they run without a booted scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Host;
using Ad;
using Analytics;
using Data;
using SimpleJSON;
using Dorteria.Ads;
using Dorteria.Analytics;

namespace Tests
{
	public class DataTests
	{
		/// <summary>
		/// PlayerPrefs key that assertions read the store's JSON from; it has to match the key the
		/// store writes, or every PlayerPrefs check here reads an empty string.
		/// </summary>
		const string Key = "sv_player_data";

		// A save where the given level ids ("<stage>_<n>") are cleared once, other fields left out.
		internal static string Save(params string[] levels)
		{
			return "{\"stages\":[" + string.Join(",", levels.GroupBy(l => l.Split('_')[0]).Select(g =>
				"{\"stage_id\":\"" + g.Key + "\",\"levels\":[" + string.Join(",", g.Select(l => "{\"level_id\":\"" + l + "\",\"cleared\":1}")) + "]}")) + "]}";
		}

		/// <summary>
		/// Reads the field named "levels" from a StageInfo through Scenes.Get, so tests can walk a
		/// stage's level order.
		/// </summary>
		internal static LinkedList<LevelInfo> Levels(StageInfo s) { return Scenes.Get<LinkedList<LevelInfo>>(s, "levels"); }

		static void StartWithPrefsFile(string file)
		{
			// The prefs file is set after the reset and before the Loader scene starts, so the
			// boot that follows uses it; the wait gives up after 5 units of Kit.Until time if
			// Lobby never becomes current.
			Engine.Reset();
			Engine.PrefsFile = file;
			Scenes.Register();
			SceneManager.LoadScene("Loader");
			Kit.Until(() => Kit.Scene == "Lobby", 5);
		}

		[Fact]
		public void J19_ProgressIsSavedAsJsonAndSurvivesRestart()
		{
			// A GUID in the name keeps the file unique per run; the finally block deletes it even
			// when an assertion fails.
			string file = Path.Combine(Path.GetTempPath(), "sv_" + Guid.NewGuid().ToString("N") + ".json");
			try
			{
				StartWithPrefsFile(file);
				InternalDataStore.OnLevelCleared("1", "1_1", 500);
				InternalDataStore.OnLevelFailed("1", "1_2");
				// New records are written in the key order playCount, cleared, consecutiveFails,
				// bestScore, level_id. The cleared level shows one play, one clear and score 500.
				// The failed level shows one play, no clear and one consecutive fail.
				Assert.Equal("{\"stages\":[{\"stage_id\":\"1\",\"levels\":[{\"playCount\":1,\"cleared\":1,\"consecutiveFails\":0,\"bestScore\":500,\"level_id\":\"1_1\"},"
					+ "{\"playCount\":1,\"cleared\":0,\"consecutiveFails\":1,\"bestScore\":0,\"level_id\":\"1_2\"}]}]}", PlayerPrefs.GetString(Key));

				// Starting again on the same file proves the data persisted: 1_2 opens because 1_1
				// was cleared, while 1_3 stays closed because 1_2 was only failed.
				StartWithPrefsFile(file);
				Assert.Equal(1, InternalDataStore.HowManyLevelsCleared());
				Assert.True(InternalDataStore.CanPlayLevel("1", "1_2"));
				Assert.False(InternalDataStore.CanPlayLevel("1", "1_3"));
			}
			finally { File.Delete(file); }
		}

		[Fact]
		public void CanPlayLevelNeedsPreviousLevelOrWholePreviousStageAndOpensUnknownIds()
		{
			// With 1_1 and 1_2 cleared, 1_3 opens. 2_1 stays closed until every level of stage 1
			// is cleared, and 2_2 needs 2_1. Ids missing from the stage list, such as stage 9 or
			// level 1_9, always return true.
			Kit.Boot(Save("1_1", "1_2"));
			Assert.True(InternalDataStore.CanPlayLevel("1", "1_1"));
			Assert.True(InternalDataStore.CanPlayLevel("1", "1_3"));
			Assert.False(InternalDataStore.CanPlayLevel("2", "2_1"));
			Assert.False(InternalDataStore.CanPlayLevel("2", "2_2"));
			Assert.True(InternalDataStore.CanPlayLevel("9", "9_1"));
			Assert.True(InternalDataStore.CanPlayLevel("1", "1_9"));
			// A failure on 1_3 unlocks nothing; only its clear opens 2_1, and 2_2 still waits on
			// 2_1.
			InternalDataStore.OnLevelFailed("1", "1_3");
			Assert.False(InternalDataStore.CanPlayLevel("2", "2_1"));
			InternalDataStore.OnLevelCleared("1", "1_3", 10);
			Assert.True(InternalDataStore.CanPlayLevel("2", "2_1"));
			Assert.False(InternalDataStore.CanPlayLevel("2", "2_2"));
		}

		[Fact]
		public void GradesFollowDistinctClearedLevelCounts()
		{
			Kit.Boot();
			var grades = new List<int> { InternalDataStore.GetPlayerGrade() };
			var profile = new List<int> { InternalDataStore.GetProfileGrade() };
			// Each pass clears one new id twice and fails another, yet HowManyLevelsCleared ends
			// at 18, so only distinct cleared ids count. That holds even under stage "9", which is
			// not in the stage list.
			for (int n = 1; n <= 18; n++)
			{
				InternalDataStore.OnLevelCleared("9", "x" + n, 1);
				InternalDataStore.OnLevelCleared("9", "x" + n, 1);
				InternalDataStore.OnLevelFailed("9", "f" + n);
				grades.Add(InternalDataStore.GetPlayerGrade());
				profile.Add(InternalDataStore.GetProfileGrade());
			}
			Assert.Equal(18, InternalDataStore.HowManyLevelsCleared());
			// Index n is the count after n clears. Player grade steps to 1 at 3 clears, 2 at 9 and
			// 3 at 18. Profile grade is the count halved and rounded down, so 7 clears gives 3.
			Assert.Equal(new[] { 0, 0, 0, 1, 1, 1, 1, 1, 1, 2, 2, 2, 2, 2, 2, 2, 2, 2, 3 }, grades);
			Assert.Equal(new[] { 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9 }, profile);
		}

		[Fact]
		public void NextLevelStaysInStageThenCrossesToNextStageThenEnds()
		{
			Kit.Boot();
			LinkedList<StageInfo> stages = InternalDataStore.GetStages();
			// Expects the default data to hold two stages, so First and Last are stage 1 and stage
			// 2.
			StageInfo s1 = stages.First.Value, s2 = stages.Last.Value;
			StageLevelPair next = InternalDataStore.GetNextLevelOf(s1, Levels(s1).First.Value);
			Assert.Same(s1, next.stage);
			Assert.Same(Levels(s1).First.Next.Value, next.level);
			next = InternalDataStore.GetNextLevelOf(s1, Levels(s1).Last.Value);
			Assert.Same(s2, next.stage);
			Assert.Same(Levels(s2).First.Value, next.level);
			// The last level of the last stage has no successor, so the result is null rather than
			// a pair.
			Assert.Null(InternalDataStore.GetNextLevelOf(s2, Levels(s2).Last.Value));
		}

		[Fact]
		public void PlayRecordReadsMissingFieldsAsZeroKeepsBestScoreAndResetsFails()
		{
			Kit.Boot(Save("1_1"));
			// Save("1_1") lacks playCount, fails and score, so they start at zero while cleared
			// starts at 1. One clear and two fails then give playCount 3, cleared 2 and
			// consecutiveFails 2.
			InternalDataStore.OnLevelCleared("1", "1_1", 500);
			InternalDataStore.OnLevelFailed("1", "1_1");
			InternalDataStore.OnLevelFailed("1", "1_1");
			Assert.Contains("\"playCount\":3,\"cleared\":2,\"consecutiveFails\":2,\"bestScore\":500", PlayerPrefs.GetString(Key));
			// A lower score of 300 leaves bestScore at 500; the clear resets consecutiveFails to 0
			// and brings playCount to 4.
			InternalDataStore.OnLevelCleared("1", "1_1", 300);
			Assert.Contains("\"playCount\":4,\"cleared\":3,\"consecutiveFails\":0,\"bestScore\":500", PlayerPrefs.GetString(Key));
			Assert.Equal(1, InternalDataStore.HowManyLevelsCleared());
		}

		[Fact]
		public void DataStoreWithoutInstanceFallsBackToDefaults()
		{
			// With no store instance, every query falls back to a default. CanPlayLevel returns
			// true, the count is 0, the stage list and next level are null, and a clear writes
			// nothing to PlayerPrefs.
			Engine.Reset();
			Assert.True(InternalDataStore.CanPlayLevel("2", "2_2"));
			Assert.Equal(0, InternalDataStore.HowManyLevelsCleared());
			Assert.Null(InternalDataStore.GetStages());
			Assert.Null(InternalDataStore.GetNextLevelOf(null, null));
			InternalDataStore.OnLevelCleared("1", "1_1", 1);
			Assert.False(PlayerPrefs.HasKey(Key));
		}

		[Fact]
		public void J21_AdControllerFrontsTheSdkOnlyAfterStart()
		{
			Engine.Reset();
			// Even with the SDK flags marked loaded, the controller refuses every request before
			// boot and never invokes the callbacks.
			AdmobManager.bannerLoaded = AdmobManager.interstitialLoaded = AdmobManager.rewardLoaded = true;
			bool? got = null;
			Assert.False(AdController.ShowBannerAd());
			Assert.False(AdController.ShowInterstitialAd(b => got = b));
			Assert.False(AdController.ShowRewardAd(b => got = b));
			Assert.False(AdController.CanShowInterstitialAd() || AdController.CanShowRewardAd());
			Assert.Null(got);
			Assert.False(AdmobManager.bannerShown);

			// After booting, the asserts show nothing counts as loaded until the flags are set
			// again, so the first shows fail and the callbacks stay untouched.
			Kit.Boot();
			Assert.False(AdController.ShowBannerAd());
			Assert.False(AdController.ShowInterstitialAd(b => got = b));
			Assert.False(AdController.ShowRewardAd(b => got = b) || AdController.CanShowRewardAd());
			Assert.Null(got);
			AdmobManager.bannerLoaded = AdmobManager.interstitialLoaded = AdmobManager.rewardLoaded = true;
			Assert.True(AdController.ShowBannerAd());
			Assert.Equal("top", AdmobManager.bannerPosition);
			AdController.HideBannerAd();
			Assert.False(AdmobManager.bannerShown);
			Assert.True(AdController.CanShowInterstitialAd() && AdController.ShowInterstitialAd(b => got = b));
			Assert.True(got);
			Assert.Equal(1, AdmobManager.interstitialsShown);
			// A reward amount of 0 still shows the ad but reports false to the callback; an amount
			// of 1 reports true.
			AdmobManager.rewardAmount = 0;
			Assert.True(AdController.CanShowRewardAd() && AdController.ShowRewardAd(b => got = b));
			Assert.False(got);
			AdmobManager.rewardAmount = 1;
			Assert.True(AdController.ShowRewardAd(b => got = b));
			Assert.True(got);
		}

		[Fact]
		public void AnalyticsEventsCarryStageAndLevelIds()
		{
			Kit.Boot();
			// The last level of the last stage in the default data has stage id "2" and level id
			// "2_2", which every event's parameters must carry.
			StageInfo s = InternalDataStore.GetStages().Last.Value;
			LevelInfo l = Levels(s).Last.Value;
			AppEventManager.events.Clear();
			AnalyticsController.OnGameClear(s, l);
			AnalyticsController.OnGameOver(s, l);
			AnalyticsController.OnGameRevive(s, l, true);
			AnalyticsController.OnGameRevive(s, l, false);
			Assert.Equal(new[] { "game_clear", "game_over", "game_revive", "game_revive" }, AppEventManager.events.Select(e => e.name));
			Assert.All(AppEventManager.events, e => Assert.Equal("2/2_2", e.parameters["stage"] + "/" + e.parameters["level"]));
			// The revive flag is sent as the strings "yes" and "no", not as a boolean.
			Assert.Equal("yes", AppEventManager.events[2].parameters["by_reward_ad"]);
			Assert.Equal("no", AppEventManager.events[3].parameters["by_reward_ad"]);
		}

		[Fact]
		public void J22_SimpleJsonParsesAndWritesBackEveryKind()
		{
			// Expected writer output. Quotes, backslashes, newline, tab and U+0001 come back
			// escaped, é and / are written raw, and the number keeps its source text -12.5e1.
			const string compact = "{\"s\":\"q\\\"b\\\\n\\nt\\t\\u0001é/\",\"n\":-12.5e1,\"i\":42,\"list\":[1,\"two\",true,false,null,{\"k\":[]}],\"o\":{}}";
			JSONNode node = JSON.Parse(" {\n \"s\" : \"q\\\"b\\\\n\\nt\\t\\u0001\\u00e9\\/\" , \"n\":-12.5e1, \"i\" : 42,\n \"list\" : [ 1 , \"two\", true, false, null, { \"k\" : [ ] } ], \"o\" : { } } ");
			Assert.Equal("q\"b\\n\nt\t\u0001é/", node["s"].Value);
			// -12.5e1 is -125.0, so AsInt gives -125.
			Assert.Equal(-125, node["n"].AsInt);
			Assert.Equal(42, node["i"].AsInt);
			List<JSONNode> items = node["list"].Cast<JSONNode>().ToList();
			Assert.Equal(new[] { "1", "two", "true", "false", "" }, items.Take(5).Select(x => x.Value));
			// A JSON null element reads as an empty Value and compares equal to null through the
			// library's operator.
			Assert.True(items[4] == null);
			Assert.Empty(items[5]["k"].AsArray.Cast<JSONNode>());
			Assert.Equal(compact, node.ToString());
			// Parsing the compact text and writing it again must give the same string, so
			// formatting is stable.
			Assert.Equal(compact, JSON.Parse(compact).ToString());
		}

		[Fact]
		public void SimpleJsonMissingKeysReadEmptyAndNullAndBadTextThrows()
		{
			JSONNode o = JSON.Parse("{\"a\":1,\"s\":\"x\",\"arr\":[1]}");
			// A missing key does not throw: it reads as an empty string and as 0, and it compares
			// equal to null.
			Assert.Equal("", o["nope"].Value);
			Assert.Equal(0, o["nope"].AsInt);
			Assert.True(o["nope"] == null);
			Assert.False(o["a"] == null);
			// Indexing a string, an array or a missing node by key also yields a null-equal node.
			Assert.True(o["s"]["k"] == null && o["arr"]["k"] == null && o["nope"]["k"] == null);
			Assert.Equal(0, o["s"].AsInt);
			Assert.Null(o["s"].AsArray);
			Assert.Empty(o["nope"].Cast<JSONNode>());
			o["a"] = 2;
			o["z"] = "n";
			// Assigning to an existing key keeps its position, and a new key is appended at the
			// end.
			Assert.Equal("{\"a\":2,\"s\":\"x\",\"arr\":[1],\"z\":\"n\"}", o.ToString());
			foreach (string bad in new[] { "{\"a\":1} x", "[1,", "\"abc", "{\"a\" 1}", "\"\\u12\"", "", "{a:1}", "-" })
				Assert.Throws<FormatException>(() => JSON.Parse(bad));
		}
	}
}
