/*
 * Passes the game's ad requests on to IronSourceAdsManager, whose Start call initializes it and
 * asks for an interstitial to be loaded. The only shared state between calls is pendingReward.
 * ShowRewardedVideoAds sets it, and OnFinishRewardVideo or AdsVideoRewardQueueError clears it, so
 * a video result pays only for the request made just before it. Paid items are written to the user
 * or shop data file through DataManager. They are looked up by GameSetting.RewardVideoIndex, which
 * must still name the chosen item when the result arrives.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evvezo.Utils
{
    /// <summary>
    /// The game's door to the ads: banner, interstitial and rewarded video through
    /// IronSourceAdsManager. A rewarded video remembers what it pays for and grants it once when the
    /// video reports FINISH_REWARD_ADS.
    /// </summary>
    public class AdsService : SingletonMono<AdsService>
    {
        [Header("Debug")]
        public bool isCanShowLog;

        /// <summary>
        /// TypeReward.None means nothing is owed; any other value is what the next finished video
        /// grants.
        /// </summary>
        private TypeReward pendingReward;
        /// <summary>
        /// These counts rise only through LogIncFullAds and LogIncVideoAds below.
        /// </summary>
        private int fullAdsShown;
        private int videoAdsShown;

        void Start()
        {
            Singleton<IronSourceAdsManager>.Instance.Initialize();
            Singleton<IronSourceAdsManager>.Instance.LoadInterstitial(true);
        }

        /// <summary>
        /// Copies each string value into a string-to-object dictionary, the form the analytics
        /// overload takes; keys can't repeat because the source is a dictionary too.
        /// </summary>
        public void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            var data = new Dictionary<string, object>();
            foreach (var item in parameters)
            {
                data[item.Key] = item.Value;
            }
            Singleton<UnityAnalyticsController>.Instance.AnalyticsPlayerEvent(eventName, data);
        }

        public void LoadBannerAds()
        {
            Singleton<IronSourceAdsManager>.Instance.LoadBanner();
        }

        public void ShowInterstitialAds()
        {
            Singleton<IronSourceAdsManager>.Instance.ShowInterstitial();
        }

        public void ShowRewardedVideoAds(TypeReward type)
        {
            // Set before the video is shown, so that the result it raises already knows what to
            // pay for.
            pendingReward = type;
            Singleton<IronSourceAdsManager>.Instance.ShowRewardedVideo();
        }

        public void OnFinishRewardVideo(RewardVideoResult result)
        {
            // A skipped or failed video grants nothing, and neither does a second finish for the
            // same request, because pendingReward is None after the first grant.
            if (result != RewardVideoResult.FINISH_REWARD_ADS || pendingReward == TypeReward.None)
            {
                return;
            }
            var reward = pendingReward;
            // Cleared before the grant, so even if the grant throws, the same reward is not paid
            // again by a later callback.
            pendingReward = TypeReward.None;
            var dataManager = Singleton<DataManager>.Instance;
            switch (reward)
            {
                case TypeReward.Song:
                    var user = dataManager._UserData;
                    // Example: with RewardVideoIndex 3, song 3 is marked bought and the whole user
                    // data is saved at once; an index outside songList throws here.
                    user.songList[GameSetting.RewardVideoIndex].bought = true;
                    dataManager.SaveData(user, dataManager.UserDataFile);
                    break;
                case TypeReward.Bar:
                    var bars = dataManager._ShopData;
                    bars.BlockBar[GameSetting.RewardVideoIndex].bought = true;
                    dataManager.SaveData(bars, dataManager.ShopDataFile);
                    break;
                case TypeReward.Background:
                    var backgrounds = dataManager._ShopData;
                    backgrounds.Background[GameSetting.RewardVideoIndex].bought = true;
                    dataManager.SaveData(backgrounds, dataManager.ShopDataFile);
                    break;
                case TypeReward.DoubleReward:
                    // In-game rewards are handed to their controllers instead of being saved here.
                    Singleton<PianoController>.Instance.DoubleRewardFinishVideo();
                    break;
                case TypeReward.Rewind:
                    Singleton<PianoController>.Instance.RewindByAds();
                    break;
                case TypeReward.X2Daily:
                    Singleton<RewardController>.Instance.RewardFinishVideoDaily();
                    break;
            }
        }

        public void ResetRoutineAds()
        {
        }

        public void ResetDefaultInterstitialAds()
        {
        }

        public void AdsInterstitialQueueError()
        {
            if (isCanShowLog) Debug.Log("AdsService: no interstitial to show");
        }

        public void ResetQueueVideoReward()
        {
        }

        /// <summary>
        /// The video could not be shown: nothing is granted and the player is told.
        /// </summary>
        public void AdsVideoRewardQueueError()
        {
            // Because the reward is cleared here, a finish result that arrives later for the
            // failed request grants nothing.
            pendingReward = TypeReward.None;
            Singleton<UIManager>.Instance.ShowNotify("No video available now, please try again later", NotifyType.AutoHide);
        }

        public void LogIncFullAds()
        {
            fullAdsShown++;
        }

        public void LogIncVideoAds()
        {
            videoAdsShown++;
        }
    }
}
