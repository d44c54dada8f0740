/*
 * When the destination is the game scene, hides the banner and, after enough cleared levels, may
 * show an interstitial with a chance that rises after each miss.
 */
using UnityEngine;

namespace Ad {
  public class InterstitialAdController : MonoBehaviour {
    public int playerProgressThreshold = 2;
    public float baseAdRate = 0.2f;
    public float adRateIncrement = 0.2f;

    static float currentAdRate = 0.2f;

    public void TryToShowInterstitial(string destinationScene) {
      if(destinationScene == Loader.SceneControl.GAME_SCENE) {
        AdController.HideBannerAd();

        if(Data.InternalDataStore.HowManyLevelsCleared() >= playerProgressThreshold) {
          // The chance is static, so it persists across scenes; with defaults it goes 0.2, 0.4,
          // 0.6 until a roll succeeds and resets it.
          if(Random.Range(0f, 1f) < currentAdRate) {
            currentAdRate = baseAdRate;

            AdController.ShowInterstitialAd(delegate (bool b) { });
          } else {
            currentAdRate += adRateIncrement;
          }
        }
      }
    }
  }
}
