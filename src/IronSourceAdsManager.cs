/*
 * Wraps the IronSource SDK for a Unity singleton. Initialize configures and starts the SDK with
 * ironSourceAppKey, and the public Load, Show and Display methods request banners, interstitials
 * and rewarded videos. OnEnable attaches the private handlers to IronSourceEvents and OnDisable
 * detaches them, so outcomes arrive later through those handlers rather than as return values.
 * Each request and handler reports to AdsService: it logs an analytics event under one of three
 * event names with a "from" and "status" pair, and some also update AdsService's queue or reset
 * state. Banner load failures retry up to maxTimeLoadBanners times, and interstitials reload after
 * closing or after a failed first-time load.
 */
using System.Collections.Generic;
using Evvezo.Utils;

public class IronSourceAdsManager : Singleton<IronSourceAdsManager>
{
    /// <summary>
    /// Initialize passes this value unchanged to IronSource.Agent.init. When
    /// AdsService.isCanShowLog is true, it is also written to the Unity console.
    /// </summary>
    public string ironSourceAppKey = string.Empty;

    #region Private variable

    /// <summary>
    /// Set by LoadInterstitial. When true, a failed interstitial load triggers one
    /// LoadInterstitial(false), which clears the flag, so that retry cannot repeat.
    /// </summary>
    private bool isFirstTime;

    /// <summary>
    /// Analytics event names passed to AdsService.LogEvent, one per ad format; the "status" entry
    /// in paramData tells the stages of each format apart.
    /// </summary>
    private const string eventBanner = "banner_ads";
    private const string eventInterstitial = "interstitial_ads";
    private const string eventRewardedVideo = "rewardedvideo_ads";
    /// <summary>
    /// Counts banner load failures, compared against maxTimeLoadBanners in BannerAdLoadFailedEvent.
    /// Only Start sets it back to zero, so later LoadBanner calls do not restore the retry budget.
    /// </summary>
    private int loadBannerCount;
    
    /// <summary>
    /// One dictionary shared by every request and handler. Each clears it and writes "from" and
    /// "status" just before calling LogEvent, so its contents at any moment belong to the most
    /// recent event; 5 is only the initial capacity.
    /// </summary>
    Dictionary<string, string> paramData = new Dictionary<string, string>(5);

    /// <summary>
    /// Retry limit for banner loads, settable in the Inspector from 0 to 10. With 3, failures seen
    /// at counts 0, 1 and 2 each call LoadBanner again and the fourth failure does not, giving at
    /// most three retries over the object's life; with 0, no retry happens.
    /// </summary>
    [UnityEngine.Range(0, 10)][UnityEngine.SerializeField] private int maxTimeLoadBanners = 3;
    #endregion
    // Use this for initialization
    void Start()
    {
        // Gives the banner retry counter a fresh start when the object starts.
        loadBannerCount = 0;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Subscribes every handler below to the static IronSourceEvents. OnDisable removes the same
    /// list, so a handler added here must also be removed there, or it stays attached after the
    /// object is disabled and is added a second time when the object is re-enabled.
    /// </summary>
    void OnEnable()
    {
        IronSourceEvents.onBannerAdLoadedEvent += BannerAdLoadedEvent;
        IronSourceEvents.onBannerAdLoadFailedEvent += BannerAdLoadFailedEvent;
        IronSourceEvents.onBannerAdClickedEvent += BannerAdClickedEvent;
        IronSourceEvents.onBannerAdScreenPresentedEvent += BannerAdScreenPresentedEvent;
        IronSourceEvents.onBannerAdScreenDismissedEvent += BannerAdScreenDismissedEvent;
        IronSourceEvents.onBannerAdLeftApplicationEvent += BannerAdLeftApplicationEvent;

        IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailEvent;
        IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
        IronSourceEvents.onInterstitialAdRewardedEvent += InterstitialAdRewardedEvent;

        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
    }


    void OnDisable()
    {
        IronSourceEvents.onBannerAdLoadedEvent -= BannerAdLoadedEvent;
        IronSourceEvents.onBannerAdLoadFailedEvent -= BannerAdLoadFailedEvent;
        IronSourceEvents.onBannerAdClickedEvent -= BannerAdClickedEvent;
        IronSourceEvents.onBannerAdScreenPresentedEvent -= BannerAdScreenPresentedEvent;
        IronSourceEvents.onBannerAdScreenDismissedEvent -= BannerAdScreenDismissedEvent;
        IronSourceEvents.onBannerAdLeftApplicationEvent -= BannerAdLeftApplicationEvent;

        IronSourceEvents.onInterstitialAdReadyEvent -= InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent -= InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent -= InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent -= InterstitialAdShowFailEvent;
        IronSourceEvents.onInterstitialAdClickedEvent -= InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent -= InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent -= InterstitialAdClosedEvent;
        IronSourceEvents.onInterstitialAdRewardedEvent -= InterstitialAdRewardedEvent;

        IronSourceEvents.onRewardedVideoAdOpenedEvent -= RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent -= RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent -= RewardedVideoAdStartedEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent -= RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent -= RewardedVideoAdShowFailedEvent;
    }

    /// <summary>
    /// Starts the SDK, with all settings applied before the final init call. Client-side callbacks
    /// are turned on, the advertiser ID is fetched and reused as the user ID, and adapter debugging
    /// is enabled only when AdsService.isCanShowLog is true.
    /// </summary>
    public void Initialize()
    {
        IronSource.Agent.reportAppStarted();
        IronSourceConfig.Instance.setClientSideCallbacks(true);

        string advertisingId = IronSource.Agent.getAdvertiserId();
        UnityEngine.Debug.Log("IronSource.Agent.getAdvertiserId : " + advertisingId);

        IronSource.Agent.validateIntegration();

        UnityEngine.Debug.Log("<color=green> IronSource.Agent.init </color>");

        // The same advertiser ID logged above becomes the SDK user ID.
        IronSource.Agent.setUserId(advertisingId);
        if (AdsService.Instance.isCanShowLog)
        {
            IronSource.Agent.setAdaptersDebug(true);
            UnityEngine.Debug.Log("<color=green> IronSource App Key |" + ironSourceAppKey + "| </color>");
        }
        // Called last, after every configuration step above.
        IronSource.Agent.init(ironSourceAppKey);
    }

    /// <summary>
    /// Asks the SDK each time rather than reusing the value read in Initialize.
    /// </summary>
    public string GetAdvertiserId()
    {
        return IronSource.Agent.getAdvertiserId();
    }

    /// <summary>
    /// Forwards Unity's pause and resume to the SDK; isPaused is true when the application loses
    /// focus or goes to the background.
    /// </summary>
    void OnApplicationPause(bool isPaused)
    {
        IronSource.Agent.onApplicationPause(isPaused);
    }

    #region Banner callback handlers
    /// <summary>
    /// Sets GameSetting.ShowBanner, asks the SDK to load a banner and logs request_ads. The banner
    /// is shown from BannerAdLoadedEvent once loading finishes, not here.
    /// </summary>
    public void LoadBanner()
    {
        GameSetting.ShowBanner = true;
        IronSource.Agent.LoadBanner();

        paramData.Clear();
        paramData["from"] = "IronSource";
        paramData["status"] = "request_ads";

        AdsService.Instance.LogEvent(eventBanner, paramData);
    }

    /// <summary>
    /// Shows a banner through the SDK without starting a new load.
    /// </summary>
    public void DisplayBanner()
    {
        IronSource.Agent.DisplayBanner();
    }

    /// <summary>
    /// Displays the banner as soon as it has loaded, so a successful LoadBanner needs no separate
    /// DisplayBanner call. It then logs request_ads_success.
    /// </summary>
    void BannerAdLoadedEvent()
    {
        if (AdsService.Instance.isCanShowLog)
            UnityEngine.Debug.Log("IronSourceAdsManager->I got BannerAdLoadedEvent");

        IronSource.Agent.DisplayBanner();

        paramData.Clear();
        paramData["from"] = "IronSource";
        paramData["status"] = "request_ads_success";

        AdsService.Instance.LogEvent(eventBanner, paramData);
    }
    //Invoked when the banner loading process has failed.
    void BannerAdLoadFailedEvent(IronSourceError error)
    {
        if (AdsService.Instance.isCanShowLog)
            UnityEngine.Debug.Log("Error " + error.ToString());

        // Retries while the failure count is below the limit. The counter is raised after this
        // check, so the limit counts retries, not attempts. This handler logs no analytics event,
        // only a console message when logging is on.
        if (loadBannerCount < maxTimeLoadBanners)
        {
            IronSource.Agent.LoadBanner();
        }

        loadBannerCount += 1;
    }
    //Invoked when end user clicks on the banner ad
    void BannerAdClickedEvent()
    {
        if (AdsService.Instance.isCanShowLog)
            UnityEngine.Debug.Log("IronSourceAdsManager->I got BannerAdClickedEvent");
    }
    //Notifies the presentation of a full screen content following user click
    void BannerAdScreenPresentedEvent()
    {
        if (AdsService.Instance.isCanShowLog)
            UnityEngine.Debug.Log("IronSourceAdsManager->I got BannerAdScreenPresentedEvent");
    }
    //Notifies the presented screen has been dismissed
    void BannerAdScreenDismissedEvent()
    {
        if (AdsService.Instance.isCanShowLog)
            UnityEngine.Debug.Log("IronSourceAdsManager->I got BannerAdScreenDismissedEvent");
    }
    //Invoked when the user leaves the app
    void BannerAdLeftApplicationEvent()
    {
        if (AdsService.Instance.isCanShowLog)
            UnityEngine.Debug.Log("IronSourceAdsManager->I got BannerAdLeftApplicationEvent");
    }
    #endregion

    #region Interstitial callback handlers

    /// <summary>
    /// Requests an interstitial and logs request_ads. Passing true arms one extra retry in
    /// InterstitialAdLoadFailedEvent; every call overwrites isFirstTime, so a later call with the
    /// default false cancels a pending retry.
    /// </summary>
    public void LoadInterstitial(bool isFirstTime = false)
    {
        if (AdsService.Instance.isCanShowLog)
            UnityEngine.Debug.Log("IronSourceAdsManager->LoadInterstitial");
        
        this.isFirstTime = isFirstTime;

        IronSource.Agent.loadInterstitial();

        paramData.Clear();
        paramData["from"] = "IronSource";
        paramData["status"] = "request_ads";

        AdsService.Instance.LogEvent(eventInterstitial, paramData);
    }

    /// <summary>
    /// Shows an interstitial only if one is ready. Otherwise it starts a new load, reports the miss
    /// through AdsInterstitialQueueError and logs request_ads_failed, and nothing is shown on this
    /// call. The console line in that branch is written even when isCanShowLog is false.
    /// </summary>
    public void ShowInterstitial()
    {
        if (AdsService.Instance.isCanShowLog)
            UnityEngine.Debug.Log("IronSourceAdsManager->ShowInterstitial");
        if (IronSource.Agent.isInterstitialReady())
        {
            // AdsService.ResetRoutineAds runs before the show request is made.
            AdsService.Instance.ResetRoutineAds();

            IronSource.Agent.showInterstitial();
        }
        else
        {
            IronSource.Agent.loadInterstitial();
            AdsService.Instance.AdsInterstitialQueueError();
            UnityEngine.Debug.Log("IronSource.Agent.isInterstitialReady - False");

            paramData.Clear();
            paramData["from"] = "IronSource";
            paramData["status"] = "request_ads_failed";
            AdsService.Instance.LogEvent(eventInterstitial, paramData);
        }
    }

    //Invoked when Interstitial is Ready to shown after load function is called
    void InterstitialAdReadyEvent()
    {
        if (AdsService.Instance.isCanShowLog)
            UnityEngine.Debug.Log("IronSourceAdsManager->I got InterstitialAdReadyEvent");

        paramData.Clear();
        paramData["from"] = "IronSource";
        paramData["status"] = "request_ads_success";
        AdsService.Instance.LogEvent(eventInterstitial, paramData);
    }

    //Invoked when the Interstitial Ad fails to load
    void InterstitialAdLoadFailedEvent(IronSourceError error)
    {
        if (AdsService.Instance.isCanShowLog)
            UnityEngine.Debug.Log("IronSourceAdsManager->I got InterstitialAdLoadFailedEvent, code: " + error.getCode() +
                                  ", description : " + error.getDescription());

        // Example: LoadInterstitial(true) fails, so this calls LoadInterstitial(false). That call
        // logs another request_ads and clears the flag. If that load also fails, no further retry
        // happens here.
        if (isFirstTime)
        {
            LoadInterstitial(false);
        }

        paramData.Clear();
        paramData["from"] = "IronSource";
        paramData["status"] = "request_ads_failed";
        AdsService.Instance.LogEvent(eventInterstitial, paramData);
    }

    //Invoked when the interstitial ad was shown.
    void InterstitialAdShowSucceededEvent()
    {
        // A shown interstitial resets AdsService's default interstitial state and raises its
        // full-screen ad count through LogIncFullAds. That count is reached via
        // SingletonMono<AdsService>.instance rather than AdsService.Instance.
        AdsService.Instance.ResetDefaultInterstitialAds();
        SingletonMono<AdsService>.instance.LogIncFullAds();
        paramData.Clear();
        paramData["from"] = "IronSource";
        paramData["status"] = "show_success";
        AdsService.Instance.LogEvent(eventInterstitial, paramData);
    }

    //Invoked when the Interstitial Ad Fails to show
    void InterstitialAdShowFailEvent(IronSourceError error)
    {
        if (AdsService.Instance.isCanShowLog)
            UnityEngine.Debug.Log("I got InterstitialAdShowFailEvent, code :  " + error.getCode()
                                  + ", description : " + error.getDescription());
        // Reports the failed show as the same queue error that ShowInterstitial raises when
        // nothing is ready; the status logged here is ads_expired.
        AdsService.Instance.AdsInterstitialQueueError();
        paramData.Clear();
        paramData["from"] = "IronSource";
        paramData["status"] = "ads_expired";
        AdsService.Instance.LogEvent(eventInterstitial, paramData);
    }

    //Invoked when end user clicked on the interstitial ad
    void InterstitialAdClickedEvent()
    {
        // ResetDefaultInterstitialAds is also called on show, close and reward, so it can run
        // several times for a single ad.
        AdsService.Instance.ResetDefaultInterstitialAds();
        if (AdsService.Instance.isCanShowLog)
            UnityEngine.Debug.Log("I got InterstitialAdClickedEvent");

        paramData.Clear();
        paramData["from"] = "IronSource";
        paramData["status"] = "ads_click";
        AdsService.Instance.LogEvent(eventInterstitial, paramData);
    }

    //Invoked when the ad was opened and is shown on the screen.
    void InterstitialAdOpenedEvent()
    {
        paramData.Clear();
        paramData["from"] = "IronSource";
        paramData["status"] = "ads_open";
        AdsService.Instance.LogEvent(eventInterstitial, paramData);

    }

    // Invoked when the interstitial ad closed and the user returned to the application screen.
    void InterstitialAdClosedEvent()
    {
        if (AdsService.Instance.isCanShowLog)
            UnityEngine.Debug.Log("I got InterstitialAdClosedEvent");

        // Loads the next interstitial right away so that one is ready for the following
        // ShowInterstitial. LoadInterstitial logs request_ads through the shared paramData, which
        // is then cleared again for ads_close.
        AdsService.Instance.ResetDefaultInterstitialAds();
        LoadInterstitial(false);

        paramData.Clear();
        paramData["from"] = "IronSource";
        paramData["status"] = "ads_close";
        AdsService.Instance.LogEvent(eventInterstitial, paramData);
    }

    //Invoked when Rewarded Interstitial AD watched successfully and user rewarded with rewards.
    void InterstitialAdRewardedEvent()
    {
        if (AdsService.Instance.isCanShowLog)
            UnityEngine.Debug.Log("I got InterstitialAdRewardedEvent");
        // Resets the same interstitial state as a click or close before logging ads_rewarded.
        AdsService.Instance.ResetDefaultInterstitialAds();
        paramData.Clear();
        paramData["from"] = "IronSource";
        paramData["status"] = "ads_rewarded";
        AdsService.Instance.LogEvent(eventInterstitial, paramData);
    }
    #endregion

    #region RewardedVideo callback handlers
    /// <summary>
    /// If a video is available, it is shown, AdsService's video queue is reset and ads_show is
    /// logged. Otherwise AdsVideoRewardQueueError is reported and ads_request_failed is logged. In
    /// both cases an ads_request event follows, so each call produces two rewarded-video events,
    /// with ads_request second.
    /// </summary>
    public void ShowRewardedVideo()
    {
        if (AdsService.Instance.isCanShowLog)
            UnityEngine.Debug.Log("ShowRewardedVideo");

        if (IronSource.Agent.isRewardedVideoAvailable())
        {
            IronSource.Agent.showRewardedVideo();
            AdsService.Instance.ResetQueueVideoReward();
            paramData.Clear();
            paramData["from"] = "IronSource";
            paramData["status"] = "ads_show";
            AdsService.Instance.LogEvent(eventRewardedVideo, paramData);
        }
        else
        {
            if (AdsService.Instance.isCanShowLog)
                UnityEngine.Debug.Log("IronSource.Agent.isRewardedVideoAvailable - False");

            AdsService.Instance.AdsVideoRewardQueueError();

            paramData.Clear();
            paramData["from"] = "IronSource";
            paramData["status"] = "ads_request_failed";
            AdsService.Instance.LogEvent(eventRewardedVideo, paramData);
        }
  
        paramData.Clear();
        paramData["from"] = "IronSource";
        paramData["status"] = "ads_request";
        AdsService.Instance.LogEvent(eventRewardedVideo, paramData);
    }

    //Invoked when the availability of a rewarded video changes.
    void RewardedVideoAvailabilityChangedEvent(bool canShowAd)
    {
        if (AdsService.Instance.isCanShowLog)
            UnityEngine.Debug.Log("I got RewardedVideoAvailabilityChangedEvent, value = " + canShowAd);

        // Availability changes are only logged here; no load or show starts. ShowRewardedVideo
        // checks isRewardedVideoAvailable itself.
        if (canShowAd)
        {
            paramData.Clear();
            paramData["from"] = "IronSource";
            paramData["status"] = "ads_request_success";
            AdsService.Instance.LogEvent(eventRewardedVideo, paramData);
        }
        else
        {
            paramData.Clear();
            paramData["from"] = "IronSource";
            paramData["status"] = "ads_request_failed";
            AdsService.Instance.LogEvent(eventRewardedVideo, paramData);
        }
    }
    void RewardedVideoAdOpenedEvent()
    {
        if (AdsService.Instance.isCanShowLog)
            UnityEngine.Debug.Log("I got RewardedVideoAdOpenedEvent");

        paramData.Clear();
        paramData["from"] = "IronSource";
        paramData["status"] = "ads_open";

        AdsService.Instance.LogEvent(eventRewardedVideo, paramData);

        // Counts the video when it opens, so a video that is closed without a reward is still
        // counted.
        SingletonMono<AdsService>.instance.LogIncVideoAds();
        
    }

    //Invoked when the RewardedVideo ad view has rewarded the user.
    //All Ad sizes and ad units, including IronSource ad unit triggers this action (IronSource ad unit is fullscreen by default).
    void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        if (AdsService.Instance.isCanShowLog)
            UnityEngine.Debug.Log("I got RewardedVideoAdRewardedEvent, amount = " + placement.getRewardAmount() +
                                  " name = " + placement.getRewardName());

        // Tells AdsService the reward was earned. RewardedVideoAdClosedEvent separately reports
        // JUST_CLOSE, so one rewarded watch can deliver both results to AdsService, in whatever
        // order the SDK raises the two events.
        AdsService.Instance.OnFinishRewardVideo(RewardVideoResult.FINISH_REWARD_ADS);
        paramData.Clear();
        paramData["from"] = "IronSource";
        paramData["status"] = "ads_success";
        AdsService.Instance.LogEvent(eventRewardedVideo, paramData);
        AdsService.Instance.ResetQueueVideoReward();
    }

    //Invoked when the RewardedVideo ad view is about to be closed.
    //Your activity will now regain its focus.
    void RewardedVideoAdClosedEvent()
    {
        if (AdsService.Instance.isCanShowLog)
            UnityEngine.Debug.Log("I got RewardedVideoAdClosedEvent");

        // Reports JUST_CLOSE on every close, whether or not a reward was reported before it. Like
        // the reward handler and ShowRewardedVideo, this handler then resets the video queue.
        AdsService.Instance.OnFinishRewardVideo(RewardVideoResult.JUST_CLOSE);
        paramData.Clear();
        paramData["from"] = "IronSource";
        paramData["status"] = "ads_close";
        AdsService.Instance.LogEvent(eventRewardedVideo, paramData);

        AdsService.Instance.ResetQueueVideoReward();
    }
    // Invoked when the video ad starts playing.
    void RewardedVideoAdStartedEvent()
    {
        if (AdsService.Instance.isCanShowLog)
            UnityEngine.Debug.Log("I got RewardedVideoAdStartedEvent");

        // Only analytics and optional console output. No AdsService state changes when playback
        // starts or ends.
        paramData.Clear();
        paramData["from"] = "IronSource";
        paramData["status"] = "ads_start";
        AdsService.Instance.LogEvent(eventRewardedVideo, paramData);
    }
    // Invoked when the video ad finishes playing.
    void RewardedVideoAdEndedEvent()
    {
        if (AdsService.Instance.isCanShowLog)
            UnityEngine.Debug.Log("I got RewardedVideoAdEndedEvent");

        paramData.Clear();
        paramData["from"] = "IronSource";
        paramData["status"] = "ads_end";
        AdsService.Instance.LogEvent(eventRewardedVideo, paramData);
    }
    //Invoked when the RewardedVideo ad is not ready to be shown
    //or Show function is called when the ad expired.
    void RewardedVideoAdShowFailedEvent(IronSourceError error)
    {
        if (AdsService.Instance.isCanShowLog)
            UnityEngine.Debug.Log("I got RewardedVideoAdShowFailedEvent, code :  " + error.getCode()
                                  + ", description : " + error.getDescription());
        // This is the same queue error call that ShowRewardedVideo makes when no video is
        // available.
        AdsService.Instance.AdsVideoRewardQueueError();
        paramData.Clear();
        paramData["from"] = "IronSource";
        paramData["status"] = "ads_show_failed";
        AdsService.Instance.LogEvent(eventRewardedVideo, paramData);
    }

    #endregion
}
