/*
 * Models saved progress as a tree: PlayerData maps stage ids to StagePlayData, which maps level
 * ids to LevelPlayData counters. Clear and fail events enter at PlayerData and create any missing
 * stage or level record on the way down before the counters are updated. AsJSON and Parse convert
 * the tree to and from JSON arrays, rebuilding each dictionary keyed by the records' own ids.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace Data {
  public class LevelPlayData {
    public int playCount { get; private set; }
    /// <summary>
    /// A clear count, not a flag; HasCleared treats anything above zero as cleared.
    /// </summary>
    public int cleared { get; private set; }
    /// <summary>
    /// Reset by a clear, so it counts fails since the last clear.
    /// </summary>
    public int consecutiveFails { get; private set; }
    public int bestScore { get; private set; }

    public string id { get; private set; }

    public LevelPlayData() {
      playCount = 0;
      cleared = 0;
      consecutiveFails = 0;
      bestScore = 0;

      id = string.Empty;
    }

    public LevelPlayData(string id) : this() {
      this.id = id;
    }

    /// <summary>
    /// Reads the same keys AsJSON writes, with the id under level_id.
    /// </summary>
    public static LevelPlayData Parse(SimpleJSON.JSONNode _data) {
      return new LevelPlayData() {
        playCount = _data["playCount"].AsInt,
        cleared = _data["cleared"].AsInt,
        consecutiveFails = _data["consecutiveFails"].AsInt,
        bestScore = _data["bestScore"].AsInt,

        id = _data["level_id"].Value
      };
    }

    public JSONNode AsJSON() {
      JSONNode retVal = new JSONObject();
      retVal["playCount"] = playCount;
      retVal["cleared"] = cleared;
      retVal["consecutiveFails"] = consecutiveFails;
      retVal["bestScore"] = bestScore;

      retVal["level_id"] = id;
      return retVal;
    }

    public void OnLevelCleared(int score) {
      playCount++;
      cleared++;
      consecutiveFails = 0;
      // Best score only rises: a clear scoring 120 after a best of 150 keeps 150.
      if(bestScore < score) bestScore = score;
    }

    public void OnLevelFailed() {
      playCount++;
      consecutiveFails++;
    }

    public bool HasCleared() {
      return cleared > 0;
    }
  }

  public class PlayerData {
    public Dictionary<string, StagePlayData> stagePlayData;

    public PlayerData() {
      stagePlayData = new Dictionary<string, StagePlayData>();
    }

    public static PlayerData Parse(SimpleJSON.JSONNode _data) {
      PlayerData retVal = new PlayerData();
      // Saved data without a stages key yields an empty player; a repeated stage id makes
      // Dictionary.Add throw.
      if(_data["stages"] != null) {
        foreach(JSONNode stagePlayData in _data["stages"].AsArray) {
          StagePlayData pd = StagePlayData.Parse(stagePlayData);
          retVal.stagePlayData.Add(pd.id, pd);
        }
      }

      Debug.Log("This player has " + retVal.stagePlayData.Count + " stage(s)");

      return retVal;
    }

    public JSONNode AsJSON() {
      JSONNode retVal = new JSONObject();
      JSONArray stages = new JSONArray();
      foreach(KeyValuePair<string, StagePlayData> entry in stagePlayData) {
        stages.Add(entry.Value.AsJSON());
      }
      retVal["stages"] = stages;
      return retVal;
    }

    /// <summary>
    /// Creates missing records on the first event, so even a first fail leaves a saved entry.
    /// </summary>
    public void OnLevelCleared(string stage, string level, int score) {
      if(!stagePlayData.ContainsKey(stage)) {
        stagePlayData.Add(stage, new StagePlayData(stage));
      }
      stagePlayData[stage].OnLevelCleared(level, score);
    }

    public void OnLevelFailed(string stage, string level) {
      if(!stagePlayData.ContainsKey(stage)) {
        stagePlayData.Add(stage, new StagePlayData(stage));
      }
      stagePlayData[stage].OnLevelFailed(level);
    }

    public bool HasClearedLevel(string stage, string level) {
      return stagePlayData.ContainsKey(stage) && stagePlayData[stage].HasClearedLevel(level);
    }

    /// <summary>
    /// Takes the catalogue StageInfo because only it lists the stage's levels; a stage with no
    /// saved record is not cleared.
    /// </summary>
    public bool HasClearedStage(string stageKey, StageInfo stageData) {
      if(stagePlayData.ContainsKey(stageKey)) {
        return stagePlayData[stageKey].HasCleared(stageData);
      }
      return false;
    }

    public int HowManyLevelsCleared() {
      int cnt = 0;
      foreach(KeyValuePair<string, StagePlayData> entry in stagePlayData) {
        cnt += entry.Value.HowManyLevelsCleared();
      }
      return cnt;
    }
  }
}
