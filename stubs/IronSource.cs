// Stand-in for the IronSource ads SDK (IronSource.Agent, IronSourceEvents and their types). No ad
// network is reached: each call raises, on later frames, the events a served ad raises. The
// AdsUnavailable setting makes every load and show fail, for the error paths.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IronSourceError
{
    readonly int code;
    readonly string description;

    public IronSourceError(int code, string description)
    {
        this.code = code;
        this.description = description;
    }

    public int getCode() => code;
    public string getDescription() => description;
    public override string ToString() => code + " : " + description;
}

public class IronSourcePlacement
{
    /// <summary>
    /// The reward name and amount are fixed in this stub, unlike IronSource, which returns those
    /// set up for the placement.
    /// </summary>
    public string getRewardName() => "Reward";
    public int getRewardAmount() => 1;
}

public class IronSourceConfig
{
    public static IronSourceConfig Instance { get; } = new IronSourceConfig();
    public void setClientSideCallbacks(bool status) { }
}

public static class IronSourceEvents
{
    public static Action onBannerAdLoadedEvent;
    public static Action<IronSourceError> onBannerAdLoadFailedEvent;
    public static Action onBannerAdClickedEvent;
    public static Action onBannerAdScreenPresentedEvent;
    public static Action onBannerAdScreenDismissedEvent;
    public static Action onBannerAdLeftApplicationEvent;

    public static Action onInterstitialAdReadyEvent;
    public static Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static Action onInterstitialAdShowSucceededEvent;
    public static Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static Action onInterstitialAdClickedEvent;
    public static Action onInterstitialAdOpenedEvent;
    public static Action onInterstitialAdClosedEvent;
    public static Action onInterstitialAdRewardedEvent;

    public static Action onRewardedVideoAdOpenedEvent;
    public static Action onRewardedVideoAdClosedEvent;
    public static Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static Action onRewardedVideoAdStartedEvent;
    public static Action onRewardedVideoAdEndedEvent;
    public static Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
}

public class IronSource
{
    public static IronSource Agent { get; } = new IronSource();

    /// <summary>Stand-in setting: no ad can be loaded or shown.</summary>
    public static bool AdsUnavailable;

    /// <summary>Stand-in: what has been shown, for a reader of the screen.</summary>
    public static readonly List<string> Shown = new List<string>();

    bool interstitialReady;
    bool bannerLoaded;

    static IronSourceError NoFill => new IronSourceError(509, "No ads to show");

    static void Raise(params Action[] events)
    {
        for (int i = 0; i < events.Length; i++)
        {
            Engine.Later(events[i], i + 1);
        }
    }

    public void reportAppStarted() { }
    public string getAdvertiserId() => "00000000-0000-0000-0000-000000000000";
    /// <summary>
    /// This does nothing in the stub, while IronSource logs whether the SDK and its adapters are
    /// integrated correctly.
    /// </summary>
    public void validateIntegration() { }
    public void setUserId(string userId) { }
    public void setAdaptersDebug(bool enabled) { }
    /// <summary>
    /// The pause state is ignored here, whereas IronSource uses it to track when the app goes to
    /// the background and back.
    /// </summary>
    public void onApplicationPause(bool paused) { }

    public void init(string appKey)
    {
        Debug.Log("IronSource: init " + appKey);
        interstitialReady = bannerLoaded = false;
        Raise(() => IronSourceEvents.onRewardedVideoAvailabilityChangedEvent?.Invoke(!AdsUnavailable));
    }

    public void LoadBanner()
    {
        if (AdsUnavailable) Raise(() => IronSourceEvents.onBannerAdLoadFailedEvent?.Invoke(NoFill));
        else Raise(() =>
        {
            bannerLoaded = true;
            IronSourceEvents.onBannerAdLoadedEvent?.Invoke();
        });
    }

    public void DisplayBanner()
    {
        if (!bannerLoaded) return;
        Shown.Add("banner");
        Debug.Log("IronSource: banner shown");
    }

    public void loadInterstitial()
    {
        if (AdsUnavailable)
        {
            Raise(() => IronSourceEvents.onInterstitialAdLoadFailedEvent?.Invoke(NoFill));
            return;
        }
        Raise(() =>
        {
            interstitialReady = true;
            IronSourceEvents.onInterstitialAdReadyEvent?.Invoke();
        });
    }

    public bool isInterstitialReady() => interstitialReady;

    public void showInterstitial()
    {
        if (!interstitialReady)
        {
            Raise(() => IronSourceEvents.onInterstitialAdShowFailedEvent?.Invoke(NoFill));
            return;
        }
        interstitialReady = false;
        Shown.Add("interstitial");
        Debug.Log("IronSource: interstitial shown");
        Raise(() => IronSourceEvents.onInterstitialAdOpenedEvent?.Invoke(),
            () => IronSourceEvents.onInterstitialAdShowSucceededEvent?.Invoke(),
            () => IronSourceEvents.onInterstitialAdClosedEvent?.Invoke());
    }

    public bool isRewardedVideoAvailable() => !AdsUnavailable;

    public void showRewardedVideo()
    {
        if (AdsUnavailable)
        {
            Raise(() => IronSourceEvents.onRewardedVideoAdShowFailedEvent?.Invoke(NoFill));
            return;
        }
        Shown.Add("rewarded video");
        Debug.Log("IronSource: rewarded video shown");
        Raise(() => IronSourceEvents.onRewardedVideoAdOpenedEvent?.Invoke(),
            () => IronSourceEvents.onRewardedVideoAdStartedEvent?.Invoke(),
            () => IronSourceEvents.onRewardedVideoAdEndedEvent?.Invoke(),
            () => IronSourceEvents.onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement()),
            () => IronSourceEvents.onRewardedVideoAdClosedEvent?.Invoke());
    }
}
