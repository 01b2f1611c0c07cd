/*
 * Covers the shop, in-app purchases, the daily reward, ads, analytics and menu effects. Most tests
 * open the menu for a returning player with Menu, click through UI paths, and check both the shown
 * text and the JSON files saved under Data. Profile, Shop and Daily re-read their files on each
 * access, so they always reflect the latest save. The reward panel's scale tells whether it is
 * shown (one) or hidden (zero). Streak writes files that the game reads at startup, so it has to
 * run before Menu.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>The shop, in-app purchases, the daily reward, ads, analytics and the menu effects.</summary>
public class ShopTests : GameTest
{
    /// <summary>
    /// ".json" is appended here, so callers pass bare names.
    /// </summary>
    T Saved<T>(string file) => JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(Data, file + ".json")));
    UserData Profile => Saved<UserData>("UserData");
    ShopData Shop => Saved<ShopData>("ShopData");
    DReward Daily => Saved<DReward>("DailyReward");
    static Transform Panel => Singleton<RewardController>.Instance.PanelReward.transform;

    /// <summary>
    /// With no change given, Returning gets null.
    /// </summary>
    void Menu(Action<UserData> change = null)
    {
        Returning(change);
        Start();
        Wait(9);
    }

    /// <summary>Taps the button of the shop cell showing name.</summary>
    static void Tap(string name)
    {
        // Each scene object is mapped to its BarDefine, or else its BackgroundDefine. Objects with
        // neither give null, which matches no pattern. Single throws unless exactly one cell in
        // either shop list shows the name.
        var cell = Engine.SceneObjects().Select(g => (Component)g.GetComponent<BarDefine>() ?? g.GetComponent<BackgroundDefine>())
            .Single(c => c is BarDefine b ? b.Data.display == name : c is BackgroundDefine d && d.Data.display == name);
        var button = cell is BarDefine bar ? bar.BarButton : ((BackgroundDefine)cell).BackgroundButton;
        Do("click " + Commands.PathOf(button.gameObject));
        Wait(0.1f);
    }

    [Fact]
    public void BarsAndBackgroundsBoughtOrUnlockedByAdAreEquippedInTheRound()
    {
        Menu();
        Do("click nBtnShopping");
        Wait(0.1f);
        // The first tap buys Neon for 50 diamonds, taking 100 down to 50. The second tap equips
        // it.
        Tap("Neon");
        Assert.Equal("50", Text("Menu/Diamond"));
        Assert.True(Shop.BlockBar[1].bought);
        Assert.Contains("BarCell(Clone)#1/BarButton <Equip>", Show());
        Tap("Neon");
        Assert.Equal("Neon", Text("Bar/BarName"));
        Assert.True(Shop.BlockBar[1].equiped);

        Do("click nBtnBackground");
        Wait(0.1f);
        // Deep Sea is unlocked by an ad. The 0.2 wait lets the ad finish before the second tap
        // equips it.
        Tap("Deep Sea");
        Wait(0.2f);
        Tap("Deep Sea");
        Assert.Equal("Deep Sea", Text("Background/BackgroundName"));
        Assert.True(Shop.Background[2].equiped);

        Do("click nBtnExitShop");
        Do("click JustBe/SongPlay");
        Until(() => Screen == SceneUI.Game);
        // The shop indexes run one below the asset numbers: bar 1 uses the Bar2 sprite, and
        // background 2 spawns Background3.
        Assert.Equal("Bar2", Piano.BlockBar.sprite.name);
        Assert.Equal("Background3(Clone)", Piano.BackgroundTransform.GetChild(0).name);
    }

    [Fact]
    public void NotEnoughDiamondsNoticeOpensTheIapShop()
    {
        // 70 diamonds are too few for Sunset, so the purchase is refused and the balance is
        // unchanged.
        Menu(u => u.diamond = 70);
        Do("click nBtnShopping");
        Wait(0.1f);
        Tap("Sunset");
        Assert.Equal("Not Enough Diamond", Text("Notify/Text"));
        Assert.False(Shop.BlockBar[3].bought);
        Assert.Equal(70, Profile.diamond);
        // Tapping the notice opens the IAP panel, which shows the same 70 balance.
        Do("click Notify");
        Assert.True(Singleton<ShopIAPController>.Instance.PanelIAP.activeSelf);
        Assert.Equal("$0.99", Text("ShopIAP/BtnBuy0/Price"));
        Assert.Equal("70", Text("ShopIAP/Diamond"));
    }

    [Fact]
    public void SongsAreBoughtWithDiamondsOrUnlockedByAd()
    {
        Menu();
        // Neon_Nights costs 60, so 100 drops to 40. Summer_Wave is then unlocked by an ad at no
        // diamond cost.
        Do("click Neon_Nights/SongPlay");
        Wait(0.1f);
        Assert.Equal("40", Text("Menu/Diamond"));
        Assert.Contains("Neon_Nights/SongIcon <Play>", Show());
        Do("click Summer_Wave/SongPlay");
        Wait(0.2f);
        var songs = Profile.songList;
        Assert.True(songs.Single(s => s.song == "Neon_Nights").bought && songs.Single(s => s.song == "Summer_Wave").bought);

        Do("click JustBe/SongPlay");
        Until(() => Screen == SceneUI.Game);
        var saved = Profile;
        // Starting a round leaves the balance and the purchase as they were saved.
        Assert.Equal(40, saved.diamond);
        Assert.True(saved.songList.Single(s => s.song == "Neon_Nights").bought);
    }

    [Fact]
    public void DailyRewardClaimsDayOneAndReopensFromTheSettings()
    {
        Menu();
        Assert.Equal(Vector3.one, Panel.localScale);
        Assert.Equal("10", Text("Day1/txtQuantity"));
        Do("click BtnClaim");
        Wait(2);
        // Claiming day one adds its 10 diamonds: 100 + 10 = 110.
        Assert.Equal(110, Profile.diamond);
        Assert.True(Daily.DailyReward[0].Recieved);
        // The dtimer pref holds the claim time, which the streak logic compares against later.
        Assert.True(DateTime.TryParse(PlayerPrefs.GetString("dtimer"), out var claimed) && claimed.Date == DateTime.Today);
        Assert.Equal(Vector3.zero, Panel.localScale);

        Do("click nBtnSetting");
        Do("click BtnSettingReward");
        Wait(0.1f);
        Assert.Equal(Vector3.one, Panel.localScale);
        // When reopened from the settings, the panel shows day one ticked and offers no claim
        // button.
        Assert.True(Panel.GetComponentInChildren<DailyCell>().imgTick.enabled);
        Assert.DoesNotContain("Menu/DailyReward/BtnClaim", Show());
        Do("click BtnClose");
    }

    [Fact]
    public void DailyRewardClaimedTwiceByAnAd()
    {
        Menu();
        Do("click BtnX2Claim");
        Wait(2.5f);
        Assert.Contains("rewarded video", IronSource.Shown);
        // The doubled claim after the rewarded video gives 100 + 2 × 10 = 120.
        Assert.Equal(120, Profile.diamond);
        Assert.True(Daily.DailyReward[0].Recieved);
    }

    /// <summary>A streak saved with received days and its last claim some days ago.</summary>
    void Streak(int received, int daysAgo)
    {
        // Six days are seeded, worth 10 to 50 and then 1000 on day six. The first `received` days
        // are marked as taken.
        var reward = new DReward { DailyReward = Enumerable.Range(1, 6).Select(d => new RewardCell { Day = d, Quantity = d < 6 ? d * 10 : 1000, Recieved = d <= received }).ToList() };
        File.WriteAllText(Path.Combine(Data, "DailyReward.json"), JsonConvert.SerializeObject(reward));
        // The last claim time is set daysAgo days back in the saved prefs.
        File.WriteAllText(Path.Combine(Data, "PlayerPrefs.json"), JsonConvert.SerializeObject(new { dtimer = DateTime.Now.AddDays(-daysAgo).ToString() }));
    }

    [Theory]
    [InlineData(2, 1, "Day3")]
    [InlineData(2, 2, "Day1")]
    [InlineData(2, 7, "Day1")] // a week ago is a gap, not today
    [InlineData(1, 0, null)]
    public void DailyStreakGoesOnRestartsAfterAGapWaitsOnTheSameDay(int received, int daysAgo, string active)
    {
        // One day after two claims, day three is active. Two or more days after, the streak
        // restarts on day one. On the same day, the panel stays closed.
        Streak(received, daysAgo);
        Menu();
        Assert.Equal(active is null ? Vector3.zero : Vector3.one, Panel.localScale);
        if (active is null)
        {
            Do("click nBtnSetting");
            Do("click BtnSettingReward");
            Assert.Equal(Vector3.one, Panel.localScale);
            Assert.DoesNotContain("Menu/DailyReward/BtnClaim", Show());
            Do("click BtnClose");
            return;
        }
        Assert.Contains("Menu/DailyReward/Days/" + active + "/imgBackground <Today>", Show());
        // A restart clears every received mark, so the count drops to 0.
        Assert.Equal(active == "Day1" ? 0 : received, Daily.DailyReward.Count(d => d.Recieved));
        Assert.Contains("Menu/DailyReward/BtnClaim", Show());
    }

    [Fact]
    public void DaySixGivesTheGoldBarAndEndsTheStreak()
    {
        // Five days claimed yesterday makes day six the one due today.
        Streak(5, 1);
        Menu();
        Assert.Equal("SURPRISE \n GIFT", Text("Day6/txtQuantity"));
        Do("click BtnClaim");
        Wait(5);
        Assert.True(Shop.BlockBar[4].bought);
        Assert.True(Daily.Done);
        // Day six grants bar 4 and ends the streak, while the diamonds stay at 100 despite the
        // 1000 seeded as its quantity.
        Assert.Equal(100, Profile.diamond);
        Do("click nBtnShopping");
        Wait(0.1f);
        Assert.Contains("#4/BarButton <Equip>", Show());
    }

    [Fact]
    public void RemoveAdsAndDiamondPacksAreGrantedOnlyWhenPaid()
    {
        Menu();
        Do("click nBtnSetting");
        Do("click BtnSettingRemoveAds");
        Wait(0.1f);
        Assert.Equal("Purchase not completed", Text("Notify/Text"));
        Assert.False(Profile.removeads);
        // Only the next purchase is paid, so the first click above failed and this one succeeds.
        Store.PayNextPurchase();
        Do("click BtnSettingRemoveAds");
        Wait(0.1f);
        Assert.True(Profile.removeads);
        // With ads already removed, a third click only shows the notice.
        Do("click BtnSettingRemoveAds");
        Assert.Equal("Ads have been removed ", Text("Notify/Text"));

        Do("click BtnSettingShop");
        Do("click BtnBuy1");
        Wait(0.1f);
        // The unpaid pack leaves the balance at 100. The paid one adds 550, bringing it to 650.
        Assert.Equal(100, Profile.diamond);
        Store.PayNextPurchase();
        Do("click BtnBuy1");
        Wait(0.1f);
        Assert.Equal(650, Profile.diamond);
        Assert.Equal("650", Text("ShopIAP/Diamond"));
    }

    [Fact]
    public void BannerLoadsWithTheMenuAndTheDebugButtonsLoadAndShowIt()
    {
        // IronSource.Shown is read before Menu so that only this test's banner entries are
        // counted.
        int before = IronSource.Shown.Count(a => a == "banner");
        Menu();
        Do("click Load Banner");
        Wait(0.1f);
        Do("click Show Banner");
        Wait(0.05f);
        // Three entries are expected: the menu's own load plus one for each debug button.
        Assert.Equal(before + 3, IronSource.Shown.Count(a => a == "banner"));
    }

    [Fact]
    public void WithoutAdsLoadsRetryThenStopAndTheRewardIsRefused()
    {
        // shown is taken before Start so the final check can prove that no ad of any kind was
        // shown.
        int banners = 0, interstitials = 0, shown = IronSource.Shown.Count;
        Returning();
        Start(s => s.AdsAvailable = false);
        // The handlers are attached after Start, so they count only the failures that follow.
        IronSourceEvents.onBannerAdLoadFailedEvent += e => banners++;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += e => interstitials++;
        Wait(12);
        // After 12 of waiting, banner loads have failed 4 times and interstitial loads twice, and
        // the retries have stopped.
        Assert.Equal((4, 2), (banners, interstitials));

        Do("click nBtnShopping");
        Wait(0.1f);
        // Ocean needs a rewarded video, so with no ads it is refused and stays unbought.
        Tap("Ocean");
        Assert.Equal("No video available now, please try again later", Text("Notify/Text"));
        Assert.False(Shop.BlockBar[2].bought);

        Do("click nBtnExitShop");
        LoseJustBeAndReturnToTheMenu();
        Do("click Show Banner");
        Wait(0.05f);
        // Losing a round makes one more interstitial attempt, which brings the count to 3.
        Assert.Equal(3, interstitials);
        Assert.Equal(shown, IronSource.Shown.Count);
    }

    [Fact]
    public void AnalyticsRecordTheStartTheTabsAndTheAds()
    {
        // Both event lists are snapshotted by count, so Skip looks only at events from this test.
        var (firebase, unity) = (Firebase.Analytics.FirebaseAnalytics.Events, UnityEngine.Analytics.Analytics.Events);
        var (fromFirebase, fromUnity, appsFlyer, android) = (firebase.Count, unity.Count, AppsFlyer.Calls.Count, AndroidJavaObject.Calls.Count);
        Menu();
        Assert.Equal(new[] { "init YOUR_APPSFLYER_DEV_KEY", "setAppID ", "loadConversionData StartUp" }, AppsFlyer.Calls.Skip(appsFlyer));
        Do("click nBtnShopping");
        Assert.Contains("Change TabBar", firebase.Skip(fromFirebase));
        var events = unity.Skip(fromUnity).ToList();
        Assert.Contains("Change TabBar", events);
        Assert.Contains("interstitial_ads [from, IronSource], [status, request_ads_success]", events);

        Singleton<AppsFlyerController>.Instance.SendEvent("minimize");
        // The minimize event ends in a moveTaskToBack call on the current Android activity.
        Assert.Equal("com.unity3d.player.UnityPlayer.currentActivity.moveTaskToBack(True)", AndroidJavaObject.Calls.Skip(android).Last());
    }

    [Fact]
    public void MenuEffectsParticlesClickSpectrumSpringBackAndFps()
    {
        Menu();
        var particles = Singleton<UIManager>.Instance.parMainmenu.particles;
        Wait(1);
        var particle = particles.GetChild(0);
        float y = particle.position.y;
        Wait(0.5f);
        // Menu particles rise over time.
        Assert.True(particle.position.y > y);

        Do("touch 100 200");
        Wait(0.02f);
        var effect = Engine.SceneObjects().Single(g => g.name == "ClickEffect(Clone)").transform;
        // The click effect appears at the touch point's world x, checked to one decimal place, and
        // is gone within 0.5 after release.
        Assert.Equal(Camera.main.ScreenToWorldPoint(new Vector3(100, 200, 0)).x, effect.position.x, 1);
        Do("release");
        Wait(0.5f);
        Assert.DoesNotContain(Engine.SceneObjects(), g => g.name == "ClickEffect(Clone)");

        var bands = Singleton<UIManager>.Instance.visualize.VisualPanel;
        // A band pushed to a height of 5 is back to 1 within 0.02. Opening the ranking hides the
        // panel by scaling it to zero.
        bands.GetChild(3).localScale = new Vector3(1, 5, 1);
        Wait(0.02f);
        Assert.All(bands.Cast<Transform>(), b => Assert.Equal(1, b.localScale.y));
        Do("click nBtnRanking");
        Assert.Equal(Vector3.zero, bands.localScale);

        var list = (RectTransform)Singleton<UIManager>.Instance.SongScrollView.transform;
        // A list pulled 50 down springs back: part of the way after 0.5, and fully to 0 after 2
        // more.
        list.anchoredPosition = new Vector2(0, -50);
        Wait(0.5f);
        Assert.InRange(list.anchoredPosition.y, -45, -1);
        Wait(2);
        Assert.Equal(0, list.anchoredPosition.y);
        Do("touch 360 600");
        // While a touch is held, a pull to -300 is clamped to -100.
        list.anchoredPosition = new Vector2(0, -300);
        Wait(0.05f);
        Assert.Equal(-100, list.anchoredPosition.y);
        Do("release");
        // many spring-backs in a session still settle on the edge
        for (int i = 0; i < 10; i++)
        {
            list.anchoredPosition = new Vector2(0, -300);
            Wait(4);
        }
        Assert.Equal(0, list.anchoredPosition.y);

        // The FPS readout shows 1000 / 60 ≈ 16.7 ms per frame.
        Assert.Contains("16.7 ms (60 fps)", GUI.Shown);
    }
}
