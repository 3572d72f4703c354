/*
 * Shows rewarded videos and interstitials from Google Mobile Ads, and falls back to Unity
 * Monetization placements when the Google ad is not loaded. It limits rewarded videos with a
 * counter and a timestamp kept in obscured prefs. Init must run first: it initializes both
 * networks, hooks the rewarded close event and starts loading. Availability is re-broadcast
 * through onVideoAvailableChanged on each TimeManager mid-interval tick. Ad event handlers park
 * the video callback and its result in static fields, and Update delivers them on the next frame.
 */
using System;
using GoogleMobileAds.Api;
using Monetization = UnityEngine.Monetization.Monetization;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Monetization;
public class AdsController : SingletonMonoBehaviour<AdsController> {
    
    public static event Action<bool> onVideoAvailableChanged;

    public static bool IsShowAds {
        get {
            return ObscuredPrefs.GetBool("is_show_ads", true);
        }
        set {
            ObscuredPrefs.SetBool("is_show_ads", value);
        }
    }

    /// <summary>
    /// Number of rewarded videos shown since the last reset; IsReady compares it with
    /// Config.ADS_LIMIT_MAX.
    /// </summary>
    public static int AdsLimitCount {
        get {
            return ObscuredPrefs.GetInt("ads_limit_count", 0);
        }
        set {
            ObscuredPrefs.SetInt("ads_limit_count", value);
        }
    }

    /// <summary>
    /// Time of the most recent counted video or reset, stored as DateTime ticks and read back with
    /// ToDateTime in IsReady.
    /// </summary>
    public static long LastAdsLimit {
        get {
            return ObscuredPrefs.GetLong("last_ads_limit", 0);
        }
        set {
            ObscuredPrefs.SetLong("last_ads_limit", value);
        }
    }

    public bool IsAvailablePauseAds {
        get; set;
    }

    private void OnEnable() {
        TimeManager.onTimeMidleUpdate += OnCheckAdsReady;

    }
    
    private void OnDisable() {
        TimeManager.onTimeMidleUpdate -= OnCheckAdsReady;
    }
    
    private void OnCheckAdsReady() {
        onVideoAvailableChanged?.Invoke(IsReady());
    }

    private bool isInit = false;
    protected override void Awake() {
        base.Awake();
        DontDestroyOnLoad(gameObject);
    }

    private RewardBasedVideoAd rewardBasedVideo;
    private InterstitialAd interstitial;
    private AdRequest request;

    private const string rewardedVideoPlacementId = "rewardedVideo";
    private const string interstitialPlacementId = "video";

    /// <summary>
    /// Must be called before IsReady, ShowVideo or ShowInterstitial, since rewardBasedVideo and
    /// interstitial stay null until here. The close handler added here makes every closed rewarded
    /// ad load the next one.
    /// </summary>
    public void Init(string key) {
        IsAvailablePauseAds = false;
        string appId = key;
        MobileAds.Initialize(appId);
        Monetization.Initialize("UNITY_ADS_GAME_ID", false);
        rewardBasedVideo = RewardBasedVideoAd.Instance;


        rewardBasedVideo.OnAdClosed += HandleOnRewardedClosed;


        RequestRewardVideo("REWARDED_AD_UNIT_ID");
        RequestInterstitial();
    }

    void RequestRewardVideo(string key) {
        request = new AdRequest.Builder().Build();
        rewardBasedVideo.LoadAd(request, key);
    }

    /// <summary>
    /// Destroys the previous interstitial before creating a new one, and each new instance gets its
    /// own close handler, so closing an interstitial queues the next load.
    /// </summary>
    void RequestInterstitial() {
        if(interstitial != null) {
            interstitial.Destroy();
        }
        interstitial = new InterstitialAd("INTERSTITIAL_AD_UNIT_ID");
        interstitial.OnAdClosed += HandleOnInterstitialClosed;
        request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }
    
    public void HandleOnRewardedClosed(object sender, EventArgs args) {
        RequestRewardVideo("REWARDED_AD_UNIT_ID");
    }

    public void HandleOnInterstitialClosed(object sender, EventArgs args) {
        RequestInterstitial();
    }

    /// <summary>
    /// Once the count reaches the maximum, videos stay unavailable until ADS_LIMIT_INTERVAL seconds
    /// of network time have passed since LastAdsLimit; then the count resets to zero and the stamp
    /// moves to now. After that check, either network having a rewarded video ready is enough.
    /// </summary>
    public bool IsReady() {
        if(AdsLimitCount >= Config.ADS_LIMIT_MAX) {
            var subtract = SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime.Subtract(LastAdsLimit.ToDateTime());
            if(subtract.TotalSeconds >= Config.ADS_LIMIT_INTERVAL) {
                AdsLimitCount = 0;
                LastAdsLimit = SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime.Ticks;
            } else {
                return false;
            }
        }

        if(rewardBasedVideo.IsLoaded() || Monetization.IsReady(rewardedVideoPlacementId)) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Prefers the loaded Google interstitial, else shows the Unity "video" placement if it is a
    /// show-ad placement, else does nothing.
    /// </summary>
    public void ShowInterstitial() {
        IsAvailablePauseAds = false;
        if(interstitial.IsLoaded()) {
            interstitial.Show();
        } else {
            ShowAdPlacementContent ad = Monetization.GetPlacementContent(interstitialPlacementId) as ShowAdPlacementContent;
            if(ad != null)
                ad.Show();
        }
    }

    static Action<bool> onCompleteVideoAction = null;
    static bool onCompleteVideoResult = false;

    /// <summary>
    /// Runs the pending callback inside the frame loop rather than inside the ad handler, then
    /// clears it so it fires once.
    /// </summary>
    private void Update() {
        if(onCompleteVideoAction != null) {
            onCompleteVideoAction(onCompleteVideoResult);
            onCompleteVideoAction = null;
        }
    }

    /// <summary>
    /// The callback gets true only on a reward (Google OnAdRewarded or Unity ShowResult.Finished),
    /// and false when the ad closes unrewarded, nothing is ready, or the limit blocks it. Each
    /// shown video increments AdsLimitCount and stamps LastAdsLimit.
    /// </summary>
    public void ShowVideo(Action<bool> completeVideoEvent) {
        if(IsReady()) {
            if(rewardBasedVideo.IsLoaded()) {
                onCompleteVideoAction = null;
                onCompleteVideoResult = false;

                AdsLimitCount++;
                LastAdsLimit = SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime.Ticks;

                IsAvailablePauseAds = false;
                rewardBasedVideo.OnAdRewarded += (sender, e) => {
                    onCompleteVideoAction = completeVideoEvent;
                    onCompleteVideoResult = true;
                };
                rewardBasedVideo.OnAdClosed += (sender, args) => {
                    // Keeps a reward already recorded by OnAdRewarded from being overwritten with
                    // false when the ad closes.
                    if(!onCompleteVideoResult) {
                        onCompleteVideoAction = completeVideoEvent;
                        onCompleteVideoResult = false;
                    }
                };
                rewardBasedVideo.Show();
            } else if(Monetization.IsReady(rewardedVideoPlacementId)) {
                ShowAdPlacementContent ad = Monetization.GetPlacementContent(rewardedVideoPlacementId) as ShowAdPlacementContent;
                ad.Show((result) => {
                    if(result == ShowResult.Finished) {
                        onCompleteVideoAction = completeVideoEvent;
                        onCompleteVideoResult = true;
                    } else {
                        onCompleteVideoAction = completeVideoEvent;
                        onCompleteVideoResult = false;
                    }
                    // Loads a fresh Google rewarded video after a Unity video ends, so the primary
                    // network is tried again next time.
                    RequestRewardVideo("REWARDED_AD_UNIT_ID");
                });

                AdsLimitCount++;
                LastAdsLimit = SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime.Ticks;
                IsAvailablePauseAds = false;
            } else {
                if(completeVideoEvent != null)
                    completeVideoEvent(false);
            }
        } else {
            if(completeVideoEvent != null)
                completeVideoEvent(false);
        }
    }

    public void HandleOnRewardedClosed(EventArgs args) {
        RequestRewardVideo("REWARDED_AD_UNIT_ID");
    }
}
