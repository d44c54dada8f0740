/*
 * Exposes banner, interstitial and rewarded ads as static calls that are forwarded to the live
 * AdController, which queries and drives Dorteria.Ads.AdmobManager. Start registers the instance
 * and keeps it across scene loads, and before that every static call returns false or does
 * nothing. Each show call returns false without showing anything when its ad is not loaded.
 */
using UnityEngine;

namespace Ad {
  public class AdController : MonoBehaviour {
    public delegate void AdCallback(bool completed);

    /// <summary>
    /// Set in Start; a later AdController's Start replaces it.
    /// </summary>
    private static AdController instance;

    void Start() {
      instance = this;
      DontDestroyOnLoad(this.gameObject);
    }

    private bool _ShowBannerAd() {
      if(Dorteria.Ads.AdmobManager.IsBannerLoaded()) {
        Dorteria.Ads.AdmobManager.ShowBanner("top");
        return true;
      }
      return false;
    }

    private void _HideBannerAd() {
      if(Dorteria.Ads.AdmobManager.IsBannerLoaded()) {
        Dorteria.Ads.AdmobManager.HideBanner();
      }
    }

    private bool _ShowInterstitialAd(AdCallback callback) {
      if(Dorteria.Ads.AdmobManager.IsInterstitialLoaded()) {
        Dorteria.Ads.AdmobManager.ShowInterstitial();
        // The callback runs synchronously with true right after the show request, not when the ad
        // closes.
        callback(true);
        return true;
      }
      return false;
    }

    private bool _ShowRewardAd(AdCallback callback) {
      if(Dorteria.Ads.AdmobManager.IsRewardLoaded()) {
        // Maps the reward amount to completion: an amount of 0 reports false, and any positive
        // amount reports true.
        Dorteria.Ads.AdmobManager.ShowReward(delegate (float amount) { callback(amount > 0f); });
        return true;
      }
    	return false;
    }

    private bool _CanShowRewardAd() {
      return Dorteria.Ads.AdmobManager.IsRewardLoaded();
    }

    private bool _CanShowInterstitialAd() {
      return Dorteria.Ads.AdmobManager.IsInterstitialLoaded();
    }

    public static bool ShowBannerAd() {
      if(instance != null) {
        return instance._ShowBannerAd();
      }
      return false;
    }

    public static void HideBannerAd() {
      if(instance != null) {
        instance._HideBannerAd();
      }
    }

    public static bool ShowInterstitialAd(AdCallback callback) {
      if(instance != null) {
        return instance._ShowInterstitialAd(callback);
      }
      return false;
    }

    public static bool ShowRewardAd(AdCallback callback) {
      if(instance != null) {
        return instance._ShowRewardAd(callback);
      }
      return false;
    }

    public static bool CanShowRewardAd() {
      if(instance != null) {
        return instance._CanShowRewardAd();
      }
      return false;
    }

    public static bool CanShowInterstitialAd() {
      if(instance != null) {
        return instance._CanShowInterstitialAd();
      }
      return false;
    }
  }
}
