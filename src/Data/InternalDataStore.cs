/*
 * Keeps the stage catalogue and the player's saved progress behind static methods served by the
 * live component. Start must run first: it parses the stage list from a JSON TextAsset and reads
 * progress from PlayerPrefs, and before that the queries give permissive or empty answers. Every
 * clear or fail updates PlayerData and rewrites it as JSON under a single PlayerPrefs key.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

namespace Data {
  public class InternalDataStore : MonoBehaviour {
    private static string PLAYER_DATA_KEY = "sv_player_data";

    private static InternalDataStore instance;

    [SerializeField]
    TextAsset levelInfo;

    /// <summary>
    /// List order is play order; the unlock checks and the next-level lookup walk neighbours here.
    /// </summary>
    LinkedList<StageInfo> stages;
    PlayerData playerData;

    void Start() {
      instance = this;

      LoadStaticData();
      LoadPlayerData();
    }

    void LoadStaticData() {
      stages = new LinkedList<StageInfo>();

      JSONNode parsedJson = JSON.Parse(levelInfo.text);
      foreach(JSONNode stageData in parsedJson) {
        stages.AddLast(StageInfo.Parse(stageData));
      }
    }

    void LoadPlayerData() {
      // The empty-object default makes a first launch parse to a player with no stages.
      string json = PlayerPrefs.GetString(PLAYER_DATA_KEY, "{}");
      JSONNode data = JSON.Parse(json);
      playerData = PlayerData.Parse(data);

      Debug.Log(json);
    }

    void SaveData() {
      PlayerPrefs.SetString(PLAYER_DATA_KEY, playerData.AsJSON().ToString());
      Debug.Log("Data saved!");
      Debug.Log(playerData.AsJSON().ToString());
    }

    /// <summary>
    /// A level needs the previous level of its stage cleared, a stage's first level needs the whole
    /// previous stage cleared, and the very first level is open; unknown ids also yield true.
    /// </summary>
    private bool _CanPlayLevel(string stage, string level) {
      LinkedListNode<StageInfo> stageIt = stages.First;
      while(stageIt != null) {
        if(stageIt.Value.id == stage) {
          LinkedListNode<LevelInfo> levelIt = stageIt.Value.levels.First;
          while(levelIt != null) {
            if(levelIt.Value.id == level) {
              if(levelIt.Previous != null) {
                return playerData.HasClearedLevel(stage, levelIt.Previous.Value.id);
              } else {
                if(stageIt.Previous != null) {
                  return playerData.HasClearedStage(stageIt.Previous.Value.id, stageIt.Previous.Value);
                } else {
                  return true;
                }
              }
            }
            levelIt = levelIt.Next;
          }
          break;
        }
        stageIt = stageIt.Next;
      }
      return true;
    }

    private StageLevelPair _GetNextLevelOf(StageInfo stage, LevelInfo level) {
      LevelInfo retVal = stage.GetNextLevelOf(level);
      if(retVal != null) {
        return new StageLevelPair(stage, retVal);
      } else {
        // Find matches by reference, so the stage must come from this store's list; past the last
        // level of the last stage the result is null.
        LinkedListNode<StageInfo> node = stages.Find(stage);
        if(node.Next != null) {
          return new StageLevelPair(node.Next.Value, node.Next.Value.GetFirstLevel());
        }
      }
      return null;
    }

    public static bool CanPlayLevel(string stage, string level) {
      // With no store loaded, every level counts as playable.
      return instance == null || instance._CanPlayLevel(stage, level);
    }

    public static void OnLevelCleared(string stage, string level, int score) {
      if(instance != null) {
        instance.playerData.OnLevelCleared(stage, level, score);
        instance.SaveData();
      } else {
        Debug.LogWarning("OnLevelCleared: Datastore instance does not exist.");
      }
    }

    public static void OnLevelFailed(string stage, string level) {
      if(instance != null) {
        instance.playerData.OnLevelFailed(stage, level);
        instance.SaveData();
      } else {
        Debug.LogWarning("OnLevelFailed: Datastore instance does not exist.");
      }
    }

    public static int HowManyLevelsCleared() {
      if(instance == null) {
        return 0;
      }
      return instance.playerData.HowManyLevelsCleared();
    }

    public static LinkedList<StageInfo> GetStages() {
      if(instance == null) {
        return null;
      }
      return instance.stages;
    }

    public static StageLevelPair GetNextLevelOf(StageInfo stage, LevelInfo level) {
      if(instance == null) {
        return null;
      }
      return instance._GetNextLevelOf(stage, level);
    }
    
    /// <summary>
    /// Cleared-level thresholds: 2 gives grade 0, 3 gives 1, 9 gives 2, 18 or more gives 3.
    /// </summary>
    public static int GetPlayerGrade() {
      int levelCount = HowManyLevelsCleared();

      if(levelCount >= 18) return 3;
      if(levelCount >= 9) return 2;
      if(levelCount >= 3) return 1;
      return 0;
    }

    public static int GetProfileGrade() {
      int levelCount = HowManyLevelsCleared();

      // Integer division: 5 cleared levels give profile grade 2.
      return levelCount / 2;
    }
  }
}
