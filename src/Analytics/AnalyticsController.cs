/*
 * Sends named app events through Dorteria.Analytics.AppEventManager for launch, lobby entry and
 * game outcomes. Game start, clear, over and revive share a payload of stage and level ids, and
 * revive also records whether a reward ad paid for it.
 */
using System.Collections.Generic;
using Data;
using UnityEngine;
using Dorteria.Analytics;

namespace Analytics {
  public class AnalyticsController : MonoBehaviour {
    public static void OnAppLaunch() {
      AppEventManager.sendAppEvent("unity_app_launch");
    }

    public static void OnEnterLobby() {
      AppEventManager.sendAppEvent("enter_lobby");
    }

    /// <summary>
    /// Stage and level must be non-null, since their ids fill the payload.
    /// </summary>
    public static void OnGameStart(StageInfo stage, LevelInfo level) {
      Debug.Log("OnGameStart");

      string eventName = "game_start";
      Dictionary<string, object> data = new Dictionary<string, object>() {
        { "stage", stage.id },
        { "level", level.id }
      };

      AppEventManager.sendAppEvent(eventName, data);
    }

    public static void OnGameClear(StageInfo stage, LevelInfo level) {
      string eventName = "game_clear";
      Dictionary<string, object> data = new Dictionary<string, object>() {
        { "stage", stage.id },
        { "level", level.id }
      };

      AppEventManager.sendAppEvent(eventName, data);
    }

    public static void OnGameOver(StageInfo stage, LevelInfo level) {
      string eventName = "game_over";
      Dictionary<string, object> data = new Dictionary<string, object>() {
        { "stage", stage.id },
        { "level", level.id }
      };

      AppEventManager.sendAppEvent(eventName, data);
    }

    /// <summary>
    /// The flag is sent as text, so a revive paid for with a reward ad carries by_reward_ad = yes.
    /// </summary>
    public static void OnGameRevive(StageInfo stage, LevelInfo level, bool isRewardAd) {
      string eventName = "game_revive";
      Dictionary<string, object> data = new Dictionary<string, object>() {
        { "stage", stage.id },
        { "level", level.id },
        { "by_reward_ad", isRewardAd ? "yes" : "no" }
      };

      AppEventManager.sendAppEvent(eventName, data);
    }
  }
}
