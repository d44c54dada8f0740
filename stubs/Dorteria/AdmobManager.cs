// Stand-in for the Dorteria ads SDK front (Dorteria.Ads.AdmobManager): no network; a host or a test
// sets which ad kinds are filled (none by default) and the reward amount a shown reward ad pays.
using System;

namespace Dorteria.Ads
{
	public static class AdmobManager
	{
		public static bool bannerLoaded;
		public static bool interstitialLoaded;
		public static bool rewardLoaded;
		public static float rewardAmount = 1f;

		public static bool bannerShown { get; private set; }
		public static string bannerPosition { get; private set; }
		public static int interstitialsShown { get; private set; }

		public static bool IsBannerLoaded()
		{
			return bannerLoaded;
		}

		public static void ShowBanner(string position)
		{
			if (bannerLoaded)
			{
				bannerShown = true;
				bannerPosition = position;
			}
		}

		public static void HideBanner()
		{
			bannerShown = false;
		}

		public static bool IsInterstitialLoaded()
		{
			return interstitialLoaded;
		}

		public static void ShowInterstitial()
		{
			if (interstitialLoaded)
			{
				interstitialsShown++;
			}
		}

		public static bool IsRewardLoaded()
		{
			return rewardLoaded;
		}

		/// <summary>Pays rewardAmount to the callback at once when a reward ad is filled; otherwise nothing happens.</summary>
		public static void ShowReward(Action<float> onReward)
		{
			if (rewardLoaded)
			{
				onReward(rewardAmount);
			}
		}

		/// <summary>Back to unfilled and nothing shown; for Engine.Reset.</summary>
		internal static void Reset()
		{
			bannerLoaded = interstitialLoaded = rewardLoaded = false;
			rewardAmount = 1f;
			bannerShown = false;
			bannerPosition = null;
			interstitialsShown = 0;
		}
	}
}
