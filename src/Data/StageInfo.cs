/*
 * Holds the catalogue type for a stage with its ordered levels, a stage-and-level pair, and the
 * saved StagePlayData for a stage. StageInfo.Parse keeps JSON array order, which GetNextLevelOf
 * and the unlock checks in InternalDataStore depend on. StagePlayData keys LevelPlayData by level
 * id and judges a stage cleared only against a StageInfo's level list.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace Data {
  /**
   * Simple, lightweight structure for level data.
   */
  public class StageInfo {
    internal string id;
    internal string label;

    /// <summary>
    /// A level's neighbours in this list are its previous and next levels.
    /// </summary>
    internal LinkedList<LevelInfo> levels;

    public static StageInfo Parse(JSONNode data) {
      StageInfo retVal = new StageInfo();

      retVal.id = data["stage_id"].Value;
      retVal.label = data["stage_label"].Value;
      retVal.levels = new LinkedList<LevelInfo>();

      foreach(JSONNode levelData in data["levels"].AsArray) {
        retVal.levels.AddLast(LevelInfo.Parse(levelData));
      }

      Debug.Log(retVal.ToString());
      return retVal;
    }

    public LevelInfo GetNextLevelOf(LevelInfo level) {
      // Find matches by reference, so only a LevelInfo from this list is found; a missing or final
      // level gives null.
      LinkedListNode<LevelInfo> node = levels.Find(level);
      if(node != null) {
        return node.Next != null ? node.Next.Value : null;
      }
      return null;
    }

    public LevelInfo GetFirstLevel() {
      // Null when the stage's levels array was empty.
      return levels.First != null ? levels.First.Value : null;
    }

    public override string ToString() {
      return "StageInfo > id: " + id + ", label: " + label + ", has " + levels.Count + " level(s)";
    }
  }


  /// <summary>
  /// Result of a next-level lookup, which may point into the following stage.
  /// </summary>
  public class StageLevelPair {
    public StageLevelPair(StageInfo stage, LevelInfo level) {
      this.stage = stage;
      this.level = level;
    }

    public StageInfo stage { get; private set; }

    public LevelInfo level { get; private set; }
  }

  public class StagePlayData {
    public string id { get; private set; }
    public Dictionary<string, LevelPlayData> levels { get; private set; }

    public StagePlayData() {
      id = string.Empty;
      levels = new Dictionary<string, LevelPlayData>();
    }

    public StagePlayData(string id) : this() {
      this.id = id;
    }

    public static StagePlayData Parse(SimpleJSON.JSONNode _data) {
      StagePlayData retVal = new StagePlayData();

      retVal.id = _data["stage_id"].Value;

      // Each saved level record is keyed by its own level_id; a repeated id makes Add throw.
      foreach(JSONNode levelData in _data["levels"].AsArray) {
        LevelPlayData lv = LevelPlayData.Parse(levelData);
        retVal.levels.Add(lv.id, lv);
      }

      Debug.Log("This player has " + retVal.levels.Count + " level(s) in stage " + retVal.id);

      return retVal;
    }

    public JSONNode AsJSON() {
      JSONNode retVal = new JSONObject();
      retVal["stage_id"] = id;

      JSONArray levels = new JSONArray();
      foreach(KeyValuePair<string, LevelPlayData> entry in this.levels) {
        levels.Add(entry.Value.AsJSON());
      }
      retVal["levels"] = levels;

      return retVal;
    }

    public void OnLevelCleared(string level, int score) {
      if(!levels.ContainsKey(level)) {
        levels.Add(level, new LevelPlayData(level));
      }
      levels[level].OnLevelCleared(score);
    }

    public void OnLevelFailed(string level) {
      if(!levels.ContainsKey(level)) {
        levels.Add(level, new LevelPlayData(level));
      }
      levels[level].OnLevelFailed();
    }

    public bool HasClearedLevel(string level) {
      if(levels.ContainsKey(level)) {
        return levels[level].HasCleared();
      }
      return false;
    }

    /// <summary>
    /// Every catalogue level needs a record with at least one clear; saved levels outside the
    /// catalogue are ignored, and a stage with no levels counts as cleared.
    /// </summary>
    public bool HasCleared(StageInfo stageData) {
      foreach(LevelInfo level in stageData.levels) {
        if(!levels.ContainsKey(level.id) || !levels[level.id].HasCleared()) {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Counts distinct levels cleared at least once: a level cleared three times adds 1.
    /// </summary>
    public int HowManyLevelsCleared() {
      int cnt = 0;
      foreach(KeyValuePair<string, LevelPlayData> entry in levels) {
        if(entry.Value.cleared > 0) cnt++;
      }
      return cnt;
    }
  }
}
