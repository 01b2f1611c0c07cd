/*
 * Drives the game end to end through loading, the tutorial, the menu, settings, hearts and the
 * first-run song copy. Each test optionally seeds a profile with Returning, starts the game,
 * advances simulated time with Wait, and acts through Do commands or Input touches. It then checks
 * the shown screen, UI texts and the UserData.json and PlayerPrefs.json files under Data. Saved
 * and Prefs reread those files on every access, so each assertion sees what was last written to
 * disk. GameSetting.Sound and Music are static, so they are switched back on around every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// Start and loading, the tutorial, the unlock panel, the song list, settings, menu navigation,
/// hearts and the bundled song copy.
/// </summary>
public class MenuTests : GameTest, IDisposable
{
    /// <summary>
    /// Compared with Notify/Text only after TrimEnd, so trailing whitespace in the shown notice
    /// does not fail the match.
    /// </summary>
    const string Offline = "You need internet connection to download data, pls try again";

    /// <summary>
    /// One test forces both switches off before starting, and static values outlive a test
    /// instance, so each test begins with them on.
    /// </summary>
    public MenuTests()
    {
        GameSetting.Sound = GameSetting.Music = true;
    }

    /// <summary>
    /// The unqualified Dispose call cannot bind to this explicit interface implementation, so it
    /// runs the inherited Dispose instead of recursing.
    /// </summary>
    void IDisposable.Dispose()
    {
        GameSetting.Sound = GameSetting.Music = true;
        Dispose();
    }

    /// <summary>
    /// These are looked up on every use rather than cached, so after a second Start in the same
    /// test they follow whatever instance the singleton then holds.
    /// </summary>
    static UIManager Menu => Singleton<UIManager>.Instance;
    static DataManager Manager => Singleton<DataManager>.Instance;
    static GameController Controller => Singleton<GameController>.Instance;

    /// <summary>
    /// File.ReadAllText throws when the file is absent, so read this only after the game has
    /// written its profile.
    /// </summary>
    UserData Saved => JsonConvert.DeserializeObject<UserData>(File.ReadAllText(Path.Combine(Data, "UserData.json")));

    /// <summary>
    /// All values are strings, so numbers and times compare as text, for example "0" for a muted
    /// slider or a DateTime string under htimer.
    /// </summary>
    Dictionary<string, string> Prefs => JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Path.Combine(Data, "PlayerPrefs.json")));

    /// <summary>
    /// Example: Row("JustBe", "SongPrice") gives "SongScrollView/JustBe/SongPrice".
    /// </summary>
    static string Row(string song, string part) => "SongScrollView/" + song + "/" + part;

    /// <summary>
    /// True as soon as any of the win, game-over or revive panels is active, which makes it a stop
    /// condition for Play and Dodge.
    /// </summary>
    static bool Ended => Piano.panelGamewin.activeSelf || Piano.panelGameover.activeSelf || Piano.panelRewind.activeSelf;

    /// <summary>Keeps the bar on the far side of the lowest falling note, so it is missed.</summary>
    static void Dodge(Func<bool> until)
    {
        Input.Touch(UnityEngine.Screen.width / 2f, 300);
        Engine.Step();
        Until(() =>
        {
            // Takes the falling note with the smallest y, the one nearest the bar. A note left of
            // x 2.7 sends the touch to the right screen edge, otherwise to x 0, so the bar sits on
            // the far side, for example a note at x 1.0 gives a touch at Screen.width.
            var lowest = GameObject.FindGameObjectsWithTag("Node").OrderBy(n => n.transform.position.y).FirstOrDefault();
            if (lowest is not null) Input.Touch(lowest.transform.position.x < 2.7f ? UnityEngine.Screen.width : 0, 300);
            return until();
        });
        // Lifts the finger once the condition holds, so no touch stays held into the steps that
        // follow.
        Input.Release();
    }

    // ---------- Start and loading ----------

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LoadingLeadsAFirstRunToTheTutorialAndAReturningPlayerToTheMenu(bool firstRunOnline)
    {
        // Only the offline case is seeded with a profile; the online case starts with no files and
        // runs as a first launch.
        if (!firstRunOnline) Returning();
        Start(s => s.Online = firstRunOnline);
        Wait(2);
        Assert.Contains("Loading/Image1 <Logo>", Show());
        Assert.Null(Text("Loading/Loading"));
        Wait(5);
        Assert.Equal(SceneUI.Loading, Screen);
        Assert.Equal("Wear headphones for the best experience", Text("Loading/Instruction"));
        // The label depends on the network: an online start checks data while an offline one only
        // loads it, each ending with a space.
        Assert.Equal(firstRunOnline ? "Checking Data ... " : "Loading Data ... ", Text("Loading/Loading"));
        Assert.True(File.Exists(Path.Combine(Data, "UserData.json")));
        // Both cases expect 5 hearts and 100 diamonds, whether the profile was written fresh or
        // seeded.
        Assert.Equal(5, Saved.heart);
        Assert.Equal(100, Saved.diamond);
        var shop = JsonConvert.DeserializeObject<ShopData>(File.ReadAllText(Path.Combine(Data, "ShopData.json")));
        Assert.Equal(new[] { "Bar1", "Bar2", "Bar3", "Bar4", "Bar5" }, shop.BlockBar.Select(b => b.name));
        // The waits sum to 2 + 5 + 1.1 = 8.1 seconds, the point where loading hands over; the
        // other tests wait 8.1 for the same reason.
        Wait(1.1f);
        if (firstRunOnline)
        {
            Assert.Equal(SceneUI.Tutorial, Screen);
            Assert.Equal("Drag the bar to catch every falling note", Text("Tutorial/Title"));
            // The tutorial path has not written the daily reward file yet; only the menu path
            // checks its six entries.
            Assert.False(File.Exists(Path.Combine(Data, "DailyReward.json")));
        }
        else
        {
            Assert.Equal(SceneUI.Menu, Screen);
            Assert.Equal("5/15", Text("Menu/Heart"));
            Assert.Equal("100", Text("Menu/Diamond"));
            Assert.Contains("Menu/DailyReward/Days/Day1/imgBackground <Today>", Show());
            Assert.Equal(6, JsonConvert.DeserializeObject<DReward>(File.ReadAllText(Path.Combine(Data, "DailyReward.json"))).DailyReward.Count);
        }
    }

    // ---------- Tutorial ----------

    [Fact]
    public void TutorialSkipPlaysTheTutorialSongAndCatchingEveryNoteWinsIt()
    {
        Start();
        Wait(8.1f);
        Do("click Skip");
        Wait(0.5f);
        Assert.Equal(SceneUI.Game, Screen);
        Assert.Equal("Accomplishments", Piano.audioSource.clip.name);
        // Starting the tutorial song costs a heart, 5 to 4, and stores a refill time under htimer
        // about three minutes ahead. The 170 to 181 second window allows for the time spent since.
        Assert.Equal(4, Saved.heart);
        Assert.InRange((DateTime.Parse(Prefs["htimer"]) - DateTime.Now).TotalSeconds, 170, 181);
        Play(() => Ended);
        Wait(2);
        Assert.True(Piano.panelGamewin.activeSelf);
        Assert.Equal("Accomplishments", Text("panelGamewin/txtSongNamew"));
        Assert.Equal("Perfect:100 %", Text("panelGamewin/txtPerfectRatiow"));
        Assert.All(Piano.stars, s => Assert.True(s.activeSelf));
        // A perfect tutorial win pays 45 diamonds, so the profile goes from 100 to 145 below.
        Assert.Equal("+ 45", Text("panelReward/txtReward"));
        Assert.True(Saved.passedtutorial);
        Assert.Equal(145, Saved.diamond);
        Assert.Equal(100, Saved.songList.Single(s => s.song == "Accomplishments").perfectPercent);
        Assert.Contains("panelGamewin/btnMenuw", Show());
        // The tutorial win offers the menu button but no replay.
        Assert.DoesNotContain("btnReplayw", Show());
    }

    [Fact]
    public void TutorialMissEndsInTryAgainWithoutRevive()
    {
        Start();
        Wait(8.1f);
        Do("click Skip");
        // The four seconds let the first notes appear before Dodge starts steering away from them.
        Wait(4);
        Dodge(() => Ended);
        Wait(1);
        // A lost tutorial skips the revive panel and goes straight to game over. That panel shows
        // the try-again text instead of the game-over text, with no share button.
        Assert.False(Piano.panelRewind.activeSelf);
        Assert.True(Piano.panelGameover.activeSelf);
        Assert.Equal("Try again", Text("panelGameover/txtTryAgain"));
        Assert.Null(Text("panelGameover/txtGameover"));
        Assert.DoesNotContain("btnShare", Show());
        Assert.False(Saved.passedtutorial);
        // A loss pays nothing, so the seeded 100 diamonds stay.
        Assert.Equal(100, Saved.diamond);

        // Leaving the lost tutorial to the menu counts it as passed: the unlock panel follows.
        Do("click panelGameover/Buttons/btnMenu");
        Wait(0.1f);
        Assert.Equal(SceneUI.Menu, Screen);
        Assert.True(Saved.passedtutorial);
        Assert.Equal("Unlock new songs with diamonds or videos", Text("Menu/Unlock/songname"));
    }

    // ---------- Unlock panel ----------

    [Fact]
    public void UnlockPanelShowsOnceAfterTheTutorialAndUnlockSavesIt()
    {
        Start();
        Wait(8.1f);
        Do("click Skip");
        Wait(0.5f);
        Play(() => Ended);
        Wait(2);
        Do("click panelGamewin/btnMenuw");
        Wait(0.1f);
        Assert.Equal(SceneUI.Menu, Screen);
        Assert.Equal("Unlock new songs with diamonds or videos", Text("Menu/Unlock/songname"));
        // Pressing unlock hides the panel and saves passedunlook, which the restart below depends
        // on.
        Do("click Unlock/unlock");
        Wait(0.1f);
        Assert.Null(Text("Menu/Unlock/songname"));
        Assert.True(Saved.passedunlook);

        // Restarting with that saved profile lands on the menu with the unlock panel inactive, so
        // the panel shows just once.
        Start();
        Wait(8.1f);
        Assert.Equal(SceneUI.Menu, Screen);
        Assert.False(Menu.Unlock.activeSelf);
    }

    // ---------- Song list ----------

    [Fact]
    public void SongListShowsRowsStarsAndPlaysABundledSong()
    {
        // Per the star assertion below, the first three entries are JustBe, Accomplishments and
        // Trap_To_The_Future. So 80, 79 and 30 percent map to 3, 2 and 1 stars, putting 80 at the
        // lower edge of three stars and 79 in two.
        Returning(u =>
        {
            u.songList[0].perfectPercent = 80;
            u.songList[1].perfectPercent = 79;
            u.songList[2].perfectPercent = 30;
        });
        Start();
        Wait(8.1f);
        var screen = Show();
        // Counts which of Star1 to Star3 show their On marker in the snapshot taken once above, so
        // later clicks do not change the count.
        int Stars(string song) => Enumerable.Range(1, 3).Count(i => screen.Contains(Row(song, "Star" + i + "/On <StarOn>")));
        Assert.Equal((3, 2, 1), (Stars("JustBe"), Stars("Accomplishments"), Stars("Trap_To_The_Future")));
        Assert.Contains(Row("Trap_To_The_Future", "PlayIcon <PlayButton>"), screen);
        // Neon_Nights is locked with a diamond price of 60, while Summer_Wave shows 2 with a video
        // icon; JustBe, already owned, shows no price.
        Assert.Contains(Row("Neon_Nights", "SongIcon <Locked>"), screen);
        Assert.Equal("60", Text(Row("Neon_Nights", "SongPrice")));
        Assert.Contains(Row("Neon_Nights", "PlayIcon <Price>"), screen);
        Assert.Equal("2", Text(Row("Summer_Wave", "SongPrice")));
        Assert.Contains(Row("Summer_Wave", "PlayIcon <Video>"), screen);
        Assert.Null(Text(Row("JustBe", "SongPrice")));
        Assert.Equal(0, Stars("Summer_Wave"));

        // Tapping the row body previews the song through the menu audio source without leaving the
        // menu.
        Do("click " + Row("Accomplishments", "SongBtn"));
        Wait(0.1f);
        Assert.Equal("Accomplishments", Menu.source.clip.name);
        Assert.True(Menu.source.isPlaying);

        // The play button stops the preview, shows a tip taken from Tips.json and spends a heart,
        // 5 to 4. The game screen follows between one and 2.1 seconds after the click, and play
        // starts within a further 3.5.
        Do("click " + Row("JustBe", "SongPlay"));
        Wait(1);
        Assert.False(Menu.source.isPlaying);
        Assert.Contains(Text("Menu/Loading/txtTips"), JsonConvert.DeserializeObject<ListTips>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Data/Tips.json"))).Tips.Select(t => t.content));
        Assert.Equal(SceneUI.Menu, Screen);
        Assert.Equal(4, Saved.heart);
        Wait(1.1f);
        Assert.Equal(SceneUI.Game, Screen);
        Assert.Equal("JustBe", Piano.audioSource.clip.name);
        Wait(3.5f);
        Assert.Equal(GameState.Playing, Piano._gameState);
    }

    // HandlePLayClicked saves the profile: the one the menu holds now, not the one it opened with.
    [Fact]
    public void PlayingABundledSongKeepsASongBoughtOnTheMenu()
    {
        Returning();
        Start();
        Wait(8.1f);
        Do("click " + Row("Neon_Nights", "SongPlay"));
        // Buying Neon_Nights takes its 60-diamond price from the seeded 100, leaving 40, and saves
        // at once.
        Assert.Equal(40, Saved.diamond);
        Do("click " + Row("JustBe", "SongPlay"));
        Wait(0.1f);
        // After playing JustBe the file still holds 40 diamonds and the purchase flag.
        Assert.Equal(40, Saved.diamond);
        Assert.True(Saved.songList.Single(s => s.song == "Neon_Nights").bought);
        Assert.Equal("40", Text("Menu/Diamond"));
    }

    // HandlePLayClicked with no network: a song that would need a download tells the player and
    // goes back to the menu, whether its files are missing, unflagged or a broken chart.
    [Theory]
    [InlineData(false, false)]
    [InlineData(true, false)]
    [InlineData(true, true)]
    public void PlayingASongNotDownloadedOfflineTellsThePlayer(bool files, bool downloaded)
    {
        // Adds Neon_Nights as bought, with the downloaded flag taken from the case.
        Returning(u => u.songList.Add(new SongJson { index = 3, song = "Neon_Nights", displayName = "Neon Nights", bought = true, price = 60, downloaded = downloaded }));
        // The file cases write an empty mp3 and a chart of "{}". Across the three rows that covers
        // no files, files without the flag, and a flagged song with an unusable chart.
        if (files)
        {
            Directory.CreateDirectory(Path.Combine(Data, "Data/Songs/MP3"));
            Directory.CreateDirectory(Path.Combine(Data, "Data/Songs/Json"));
            File.WriteAllText(Path.Combine(Data, "Data/Songs/MP3/Neon_Nights.mp3"), string.Empty);
            File.WriteAllText(Path.Combine(Data, "Data/Songs/Json/Neon_Nights.json"), "{}");
        }
        Start(s => s.Online = false);
        Wait(8.1f);
        Do("click " + Row("Neon_Nights", "SongPlay"));
        Wait(0.1f);
        // The notice appears within 0.1 seconds and is still shown after the screen has settled
        // back on the menu.
        Assert.Equal(Offline, Text("Notify/Text")?.TrimEnd());
        Wait(1);
        Assert.Equal(SceneUI.Menu, Screen);
        Assert.Equal(Offline, Text("Notify/Text")?.TrimEnd());
        // No heart is spent, 5 stays 5, and the play button remains in the row.
        Assert.Equal(5, Saved.heart);
        Assert.Contains(Row("Neon_Nights", "SongPlay"), Show());
        // Tapping the notice itself dismisses it.
        Do("click Notify");
        Assert.Null(Text("Notify/Text"));
    }

    // ---------- Settings ----------

    [Fact]
    public void SettingsSlidersSaveSoundAndMusicAndPauseTheMusic()
    {
        Returning();
        Start();
        Wait(8.1f);
        Do("click nBtnSetting");
        Assert.True(Menu.source.isPlaying);
        // Setting the music slider to 0 stores "0" under musicvolumn, stops the menu music and
        // switches to the second music image.
        Do("slide ToggleMusic 0");
        Assert.Equal("0", Prefs["musicvolumn"]);
        Assert.False(Menu.source.isPlaying);
        Assert.True(Menu.MusicImage[1].activeSelf);
        Do("click nBtnExitAll");
        // While muted, tapping a row gives no preview.
        Do("click " + Row("JustBe", "SongBtn"));
        Assert.False(Menu.source.isPlaying);
        Do("click nBtnSetting");
        Do("slide ToggleMusic 1");
        Assert.Equal("1", Prefs["musicvolumn"]);
        Assert.True(Menu.source.isPlaying);
        Do("slide ToggleSound 0");
        Assert.Equal("0", Prefs["soundvolumn"]);
        Assert.False(GameSetting.Sound);
        // Both sliders end at 0, so the restart below must read them back from the prefs file. It
        // expects the sliders at 0, music silent and GameSetting.Music off.
        Do("slide ToggleMusic 0");

        Start();
        Wait(8.1f);
        Assert.Equal(0, Menu.ToggleSound.value);
        Assert.Equal(0, Menu.ToggleMusic.value);
        Assert.False(Menu.source.isPlaying);
        Assert.False(GameSetting.Music);
    }

    [Fact]
    public void SettingsDefaultToOnWhenNothingIsSaved()
    {
        Returning();
        // The switches are forced off first, so the check below shows the start turning them on
        // rather than leftover values.
        GameSetting.Sound = GameSetting.Music = false;
        Start(s => s.Online = false);
        Wait(8.1f);
        Assert.Equal(SceneUI.Menu, Screen);
        // With no musicvolumn key saved, the start treats both settings as on, with sliders at 1
        // and menu music playing.
        Assert.DoesNotContain("musicvolumn", Prefs.Keys);
        Assert.True(GameSetting.Sound && GameSetting.Music);
        Assert.Equal(1, Menu.ToggleSound.value);
        Assert.Equal(1, Menu.ToggleMusic.value);
        Assert.True(Menu.source.isPlaying);
    }

    // ---------- Menu navigation ----------

    [Fact]
    public void MenuTabsLayersNoticesAndTheExitPrompt()
    {
        // The profile is seeded with ads removed, so the remove-ads button below only reports
        // that.
        Returning(u => u.removeads = true);
        Start();
        Wait(8.1f);
        Do("click BtnClose");
        Assert.Contains("Menu/TabSelected <TabMusic>", Show());
        // The shop opens on the block bar tab, showing the Classic bar and hiding the song list;
        // its background tab swaps the bar out, and leaving the shop restores the list.
        Do("click nBtnShopping");
        Assert.Equal("Classic", Text("Bar/BarName"));
        Assert.Contains("Menu/LayerShop/nBtnBlockbar <TabOn>", Show());
        Assert.Null(Text(Row("JustBe", "Songname")));
        Do("click nBtnBackground");
        Assert.Contains("Menu/LayerShop/nBtnBackground <TabOn>", Show());
        Assert.Contains("Menu/TabSelected <TabBackground>", Show());
        Assert.Null(Text("Bar/BarName"));
        Do("click nBtnExitShop");
        Assert.Equal("Just Be", Text(Row("JustBe", "Songname")));
        Assert.DoesNotContain("nBtnBackground", Show());
        Do("click nBtnRanking");
        Assert.Contains("Menu/TabSelected <TabRanking>", Show());
        // The ranking tab scales the visualizer panel to zero, and closing all layers scales it
        // back to one.
        Assert.Equal(Vector3.zero, Menu.visualize.VisualPanel.localScale);
        Do("click nBtnExitAll");
        Assert.Equal(Vector3.one, Menu.visualize.VisualPanel.localScale);
        Do("click nBtnSetting");
        Assert.Contains("Menu/LayerExit/nBtnExitAll", Show());

        Do("click BtnSettingRemoveAds");
        Assert.Equal("Ads have been removed", Text("Notify/Text")?.TrimEnd());
        // The notice is gone again after about two seconds.
        Wait(2.1f);
        Assert.Null(Text("Notify/Text"));

        // Escape opens the quit prompt, and No closes it. The next two Escapes open and close it
        // again, and the third reopens it. Quitting is requested only when Yes is clicked.
        Do("key Escape");
        Wait(0.1f);
        Assert.Equal("Do you want to quit?", Text("Menu/ExitGame/Text"));
        Do("click ExitGame/No");
        Assert.Null(Text("Menu/ExitGame/Text"));
        Do("key Escape");
        Wait(0.1f);
        Do("key Escape");
        Wait(0.1f);
        Assert.Null(Text("Menu/ExitGame/Text"));
        Do("key Escape");
        Wait(0.1f);
        Assert.False(Engine.QuitRequested);
        Do("click ExitGame/Yes");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void BackOnTheMenuOnceTheNetworkReturnsTheSavedSongsShowAndEachTabRunsOnce()
    {
        Returning();
        Start(s => s.Online = false);
        Wait(8.1f);
        // Keeps the row text object found before the network change, so the later NotSame check
        // can tell the list was rebuilt.
        var row = Commands.Find<UnityEngine.UI.Text>(Row("JustBe", "Songname"));
        Do("net on");
        LoseJustBeAndReturnToTheMenu();
        Assert.NotSame(row, Commands.Find<UnityEngine.UI.Text>(Row("JustBe", "Songname"))); // the list is shown afresh
        Assert.Equal("Just Be", Text(Row("JustBe", "Songname")));
        var events = Firebase.Analytics.FirebaseAnalytics.Events;
        // Counting only events logged after this index isolates the shop click, which must add
        // exactly one Change TabBar event.
        int before = events.Count;
        Do("click nBtnShopping");
        Assert.Single(events.Skip(before), e => e == "Change TabBar");
    }

    [Fact]
    public void EscapeOpensTheExitPromptOnlyOnTheMenu()
    {
        Start();
        // At two seconds the game is still loading, and six more reach the tutorial. Escape on
        // loading, on the tutorial and in the game leaves the quit prompt closed each time.
        Wait(2);
        Do("key Escape");
        Wait(0.1f);
        Assert.False(Controller.ExitGame.activeSelf);
        Wait(6);
        Assert.Equal(SceneUI.Tutorial, Screen);
        Do("key Escape");
        Wait(0.1f);
        Assert.False(Controller.ExitGame.activeSelf);
        Do("click Skip");
        Wait(1);
        Assert.Equal(SceneUI.Game, Screen);
        Do("key Escape");
        Wait(0.1f);
        Assert.False(Controller.ExitGame.activeSelf);
    }

    // ---------- Hearts ----------

    [Fact]
    public void HeartsRefillOneAtATimeByTheClockUpToTheMaximum()
    {
        // 13 of the 15-heart maximum leaves room for two refills.
        Returning(u => u.heart = 13);
        Start();
        Wait(8.1f);
        Assert.Equal("13/15", Text("Menu/Heart"));
        // The timer reads 02:xx or 03:xx, about three minutes until the next heart.
        Assert.Matches(@"^0[23]:\d\d$", Text("Menu/HeartTimer"));
        // Moving nextTime one second into the past makes the refill due on the next frame, without
        // waiting three minutes.
        Manager.nextTime = DateTime.Now.AddSeconds(-1);
        Wait(0.1f);
        // Each due time adds exactly one heart, 13 to 14, and saves a new htimer about three
        // minutes ahead.
        Assert.Equal(14, Saved.heart);
        Assert.Equal("14/15", Text("Menu/Heart"));
        Assert.Matches(@"^0[23]:\d\d$", Text("Menu/HeartTimer"));
        Assert.InRange((DateTime.Parse(Prefs["htimer"]) - DateTime.Now).TotalSeconds, 170, 181);
        // A further second with no due time changes nothing.
        Wait(1);
        Assert.Equal(14, Saved.heart);
        Manager.nextTime = DateTime.Now.AddSeconds(-1);
        Wait(0.1f);
        Assert.Equal(15, Saved.heart);
        Assert.Equal("15/15", Text("Menu/Heart"));
        // At 15 of 15 the timer text disappears, and a past-due time no longer adds a heart.
        Assert.Null(Text("Menu/HeartTimer"));
        Manager.nextTime = DateTime.Now.AddSeconds(-1);
        Wait(0.1f);
        Assert.Equal(15, Saved.heart);
    }

    [Fact]
    public void ASavedRefillTimeStillAheadIsKeptAcrossAStart()
    {
        Returning(u => u.heart = 13);
        // The prefs file holds only an htimer 30 seconds ahead. After the 8.1-second start it
        // reads about 30 − 8.1 ≈ 21.9, shown as 00:21, instead of a fresh three minutes.
        File.WriteAllText(Path.Combine(Data, "PlayerPrefs.json"), JsonConvert.SerializeObject(new { htimer = DateTime.Now.AddSeconds(30).ToString() }));
        Start();
        Wait(8.1f);
        Assert.Matches(@"^00:[12]\d$", Text("Menu/HeartTimer"));
    }

    [Fact]
    public void WithNoHeartLeftAPlayOnlyShowsTheNotice()
    {
        Returning(u => u.heart = 0);
        Start();
        Wait(8.1f);
        // With no heart left, the play button only shows the notice. It is gone after three
        // seconds, the menu stays and hearts remain 0.
        Do("click JustBe/SongPlay");
        Assert.Equal("Not enough hearts", Text("NotEnoughHeart/Text"));
        Wait(3);
        Assert.Null(Text("NotEnoughHeart/Text"));
        Assert.Equal(SceneUI.Menu, Screen);
        Assert.Equal(0, Saved.heart);
    }

    [Fact]
    public void HeartsAboveTheMaximumAreCutToItOnTheMenu()
    {
        // A stored 20 is cut to 15 both on disk and on screen, and no refill timer shows at the
        // maximum.
        Returning(u => u.heart = 20);
        Start();
        Wait(8.1f);
        Assert.Equal(15, Saved.heart);
        Assert.Equal("15/15", Text("Menu/Heart"));
        Assert.Null(Text("Menu/HeartTimer"));
    }

    // ---------- PreLoadSongData ----------

    [Fact]
    public void FirstRunCopiesTheBundledSongsAndChartsIntoTheDataFolder()
    {
        Start();
        // At 5.9 seconds the MP3 folder is absent or empty, so the copy has not begun.
        Wait(5.9f);
        Assert.False(Directory.Exists(Path.Combine(Data, "Data/Songs/MP3")) && Directory.GetFiles(Path.Combine(Data, "Data/Songs/MP3")).Any());
        // Byte-for-byte equality of the bundled file and its copy; false while the copy does not
        // exist.
        static bool Same(string bundled, string copy) => File.Exists(copy) && File.ReadAllBytes(bundled).SequenceEqual(File.ReadAllBytes(copy));
        // All three bundled songs must have both their mp3 and their json chart copied identically
        // before the wait ends.
        Until(() => new[] { "JustBe", "Accomplishments", "Trap_To_The_Future" }.All(song =>
            Same(Path.Combine(AppContext.BaseDirectory, "Resources/Music", song + ".mp3"), Path.Combine(Data, "Data/Songs/MP3", song + ".mp3")) &&
            Same(Path.Combine(AppContext.BaseDirectory, "Resources/MusicData", song + ".json"), Path.Combine(Data, "Data/Songs/Json", song + ".json"))), 5, paced: true);

        // With the profile still on disk, a second start does not recreate the deleted Data
        // folder.
        Directory.Delete(Path.Combine(Data, "Data"), true);
        Start();
        Wait(8.1f);
        Assert.False(Directory.Exists(Path.Combine(Data, "Data")));
    }

    [Fact]
    public void ABundledSongThatCannotBeReadIsSkippedAndTheRestCopied()
    {
        Start();
        // Replaces the first bundled clip right after Start, before the copy begins.
        PreLoadSongData.Instance.clips[0] = new AudioClip { name = "Missing" };
        Wait(7);
        // Names are sorted so the comparison does not depend on the order the file system lists
        // them.
        string[] Copied() => Directory.GetFiles(Path.Combine(Data, "Data/Songs/MP3")).Select(Path.GetFileName).Order().ToArray();
        // Only two files arrive, and JustBe.mp3 is absent from them, so the replaced clip is left
        // out while the rest still copy.
        Until(() => Copied().Length == 2, 5, paced: true);
        Assert.Equal(new[] { "Accomplishments.mp3", "Trap_To_The_Future.mp3" }, Copied());
    }
}
