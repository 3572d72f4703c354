// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): ads are always loaded; showing one plays nothing and reports it watched to the end.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public static class MobileAds
	{
		public static void Initialize(string appId) => Debug.Log("Ads stand-in: initialized " + appId);
	}

	public class AdRequest
	{
		public class Builder { public AdRequest Build() => new AdRequest(); }
	}

	public class Reward : EventArgs
	{
	}

	public class RewardBasedVideoAd
	{
		public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<Reward> OnAdRewarded;
		public void LoadAd(AdRequest request, string adUnitId) { }
		public bool IsLoaded() => true;

		public void Show()
		{
			Debug.Log("Ads stand-in: rewarded video watched");
			// Both events fire inside Show, before it returns; the Google SDK raises them only
			// after the video has been played.
			OnAdRewarded?.Invoke(this, new Reward());
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}
	}

	public class InterstitialAd
	{
		public event EventHandler<EventArgs> OnAdClosed;
		public InterstitialAd(string adUnitId) { }
		public void LoadAd(AdRequest request) { }
		public bool IsLoaded() => true;
		public void Destroy() { }

		public void Show()
		{
			Debug.Log("Ads stand-in: interstitial shown");
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}
	}
}
