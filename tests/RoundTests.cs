/*
 * Tests a round of play and the rules behind it. PlayJustBe takes a returning player from the menu
 * into the first song, and Miss, GameOver, Catch and Win steer the bar or the Play helper until a
 * panel or state appears. Set and Call use reflection on private members of PianoController to
 * test note placement, combos, rewards and stars with chosen inputs. Saved rereads UserData.json
 * each time, and Videos counts rewarded-video entries in IronSource.Shown to tell whether a video
 * ran.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>The round, the revive, the end panels, sharing and the rules they rest on.</summary>
public class RoundTests : GameTest
{
    static GameObject[] Notes() => GameObject.FindGameObjectsWithTag("Node");
    static string Status() => Text("UI/perfectText(Clone)");
    /// <summary>
    /// int.Parse throws if the score text is not a plain integer.
    /// </summary>
    static int Score() => int.Parse(Piano.txtScore.text);
    static int Videos() => IronSource.Shown.Count(a => a == "rewarded video");
    UserData Saved() => JsonConvert.DeserializeObject<UserData>(File.ReadAllText(Path.Combine(Data, "UserData.json")));
    /// <summary>
    /// GetField and GetMethod return null for a missing name, so Set and Call then fail with a null
    /// reference; Invoke wraps a thrown exception in TargetInvocationException.
    /// </summary>
    const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
    static void Set(string field, object value) => typeof(PianoController).GetField(field, Private).SetValue(Piano, value);
    static object Call(string method, params object[] args) => typeof(PianoController).GetMethod(method, Private).Invoke(Piano, args);

    /// <summary>A returning player starts Just Be; returns as the notes may fall.</summary>
    void PlayJustBe(Action<UserData> change = null, bool countdown = false)
    {
        Returning(change);
        Start();
        // Nine seconds cover the 8.1-second start before the menu is used.
        Wait(9);
        Do("click JustBe/SongPlay");
        // With countdown set, this returns as soon as the game screen shows, before the state
        // reaches Playing.
        Until(() => Screen == SceneUI.Game && (countdown || Piano.gameState == GameState.Playing));
    }

    /// <summary>
    /// Every note is treated as missed until the revive panel opens.
    /// </summary>
    static void Miss() => Play(() => Piano.panelRewind.activeSelf, miss: n => true);

    static void GameOver()
    {
        Miss();
        // Declining the revive leads to the game-over panel.
        Do("click btnCloseRewind");
        Until(() => Piano.panelGameover.activeSelf);
    }

    /// <summary>Play, also under the big note, the bar off the lowest note toward the middle by off.</summary>
    static void Catch(Func<bool> until, float off = 0)
    {
        bool touching = false;
        Until(() =>
        {
            var big = UnityEngine.Object.FindObjectOfType<NodeBigController>();
            // The big note counts only while its x scale is positive, and only objects below y 6.8
            // are considered.
            var lowest = Notes().Append(big?.transform.localScale.x > 0 ? big.gameObject : null).Where(n => n is not null && n.transform.position.y < 6.8f)
                .OrderBy(n => n.transform.position.y).FirstOrDefault();
            if (lowest is not null)
            {
                float x = lowest.transform.position.x;
                // The first frame aims at the bar's own x, so the drag starts where the bar is.
                // Later frames aim at the note shifted by off toward the middle: a note left of
                // 2.7 gets +off, one right of it −off.
                float bar = touching ? x + (x < 2.7f ? off : -off) : Piano.BlockBarObj.transform.position.x;
                // Worked example: a bar target of 2.7 gives a finger x of (2.7 + 0.84) / 1.3 ≈
                // 2.723.
                float finger = touching ? (bar + 0.84f) / 1.3f : bar;
                // World x to pixels: 2.7 maps to 360 and each world unit is 1280 / 9.6 ≈ 133.3
                // pixels.
                Input.Touch(360 + (finger - 2.7f) * 1280 / 9.6f, 300);
                touching = true;
            }
            return until();
        });
        Input.Release();
    }

    /// <summary>Catches every note, misses in the first endless loop, closes the revive panel.</summary>
    static void Win()
    {
        // Plays through the normal song until endless mode begins, then catches until the first
        // faster loop at 1.25 is playing.
        Play(() => GameSetting.EndlessMode);
        Catch(() => Time.timeScale == 1.25f && Piano.gameState == GameState.Playing);
        Miss();
        Do("click btnCloseRewind");
        Until(() => Piano.panelGamewin.activeSelf);
    }

    [Fact]
    public void RoundDropsChartNotesOntoTheBarAndEndsOnAMiss()
    {
        PlayJustBe();
        Until(() => Notes().Length > 0);
        var first = Notes()[0].transform;
        // The first note falls at x 2.625 to three decimals.
        Assert.Equal(2.625f, first.position.x, 3);
        float y = first.position.y;
        Wait(0.2f);
        Assert.True(first.position.y < y);

        // Catching 0.6 off the note still scores, but only as GOOD for 1 point.
        Catch(() => Score() > 0, 0.6f);
        Wait(0.05f);
        Assert.Equal("GOOD", Status());
        Assert.Equal("1", Text("ScorePanel/txtScore"));
        Play(() => Status().StartsWith("PERFECT X"));
        Wait(0.05f);
        Assert.Contains(Engine.SceneObjects(), g => g.name == "Star(Clone)" && g.transform.parent.name == "Effects");
        Assert.Contains(Engine.SceneObjects(), g => g.name == "Square(Clone)" && g.transform.parent.name == "Effects");
        // Every falling note stays between x 0.9 and 4.7.
        Assert.All(Notes(), n => Assert.InRange(n.transform.position.x, 0.9f, 4.7f));

        Do("key P");
        Wait(0.05f);
        Assert.Contains("round: Pause", Show());
        var note = Notes().OrderBy(n => n.transform.position.y).First().transform;
        y = note.position.y;
        Wait(1);
        // While paused, the lowest note does not move at all.
        Assert.Equal(y, note.position.y);
        Do("key P");
        Wait(0.05f);
        Assert.Contains("round: Playing", Show());

        Miss();
        Assert.StartsWith("You have hit a new record ", Text("panelRewind/txtRewindScore"));
    }

    [Fact]
    public void CatchingEveryNoteLeadsThroughFasterLoopsToTheWinPanel()
    {
        PlayJustBe();
        Play(() => GameSetting.EndlessMode);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<NodeBigController>());
        Catch(() => Time.timeScale == 1.25f && Piano.gameState == GameState.Playing);
        // Audio pitch follows the time scale of the loop, 1.25.
        Assert.Equal(1.25f, Piano.audioSource.pitch);
        Do("key P");
        Wait(0.5f);
        // Pausing sets the time scale to 0, and resuming restores 1.25.
        Assert.Equal((GameState.Pause, 0f), (Piano.gameState, Time.timeScale));
        Do("key P");
        Wait(0.05f);
        Assert.Equal((GameState.Playing, 1.25f), (Piano.gameState, Time.timeScale));
        Play(() => Time.timeScale == 1.5f);
        Miss();
        Do("click btnCloseRewind");
        Wait(4);
        int score = Score();
        // As the first play, the total and best scores are the same number.
        Assert.Equal("Total Score:" + score, Text("txtEndgameTotalScorew"));
        Assert.Equal("Best Score:" + score, Text("txtBestScorew"));
        Assert.Equal("Perfect:100 %", Text("txtPerfectRatiow"));
        Assert.Equal(3, Piano.stars.Count(s => s.activeInHierarchy));
        // 55 matches the three-star first win with the gift in WinRewardFollowsStarsAndWinsSoFar,
        // so 100 + 55 = 155 diamonds.
        Assert.Equal("55", Text("panelReward/txtReward"));
        var saved = Saved();
        Assert.Equal(155, saved.diamond);
        Assert.Equal((score, 100), (saved.songList[0].highScore, saved.songList[0].perfectPercent));

        // Leaving the win panel for the menu shows one interstitial.
        int ads = IronSource.Shown.Count(a => a == "interstitial");
        Do("click btnMenuw");
        Wait(0.5f);
        Assert.Equal(ads + 1, IronSource.Shown.Count(a => a == "interstitial"));
        Assert.Equal(SceneUI.Menu, Screen);
        Assert.Contains("JustBe/Star3/On <StarOn>", Show());
    }

    [Fact]
    public void GameOverPanelReplaysWithoutAnAdOnceAdsAreRemoved()
    {
        PlayJustBe(u => u.removeads = true);
        GameOver();
        Assert.Equal("Just Be", Text("panelGameover/txtSongName"));
        Assert.Equal("Score:" + Score(), Text("txtEndgameScore"));
        Assert.Equal("Best Score:0", Text("txtBestScore"));
        Assert.True(Piano.txtGameover.enabled && !Piano.txtTryAgain.enabled);

        // With ads removed, replaying shows nothing and resets the score to 0.
        int ads = IronSource.Shown.Count;
        Do("click btnReplay");
        Until(() => Piano.gameState == GameState.Playing);
        Assert.Equal(ads, IronSource.Shown.Count);
        Assert.False(Piano.panelGameover.activeSelf);
        Assert.Equal("0", Text("ScorePanel/txtScore"));
    }

    [Fact]
    public void ReviveByDiamondsCostsMoreEachTimeOrByAdClosingEnds()
    {
        // 12 diamonds pay for the first revive only.
        PlayJustBe(u => u.diamond = 12);
        Play(() => Score() >= 6);
        Miss();
        Wait(0.02f);
        // The first revive costs 5 and the counter starts at 10, dropping about one per second.
        Assert.Equal(("x5", "10"), (Text("txtRewindCash"), Text("txtRewindCounter")));
        Wait(1.2f);
        Assert.Equal("9", Text("txtRewindCounter"));
        Do("click btnRewindbyCash");
        // Diamonds go from 12 to 12 − 5 = 7, and play resumes after "Get ready...".
        Assert.Equal(7, Saved().diamond);
        Wait(1.2f);
        Assert.Equal("Get ready...", Text("UI/txtWaitingRewind"));
        Assert.Contains("round: Playing", Show());

        Miss();
        // The second revive costs 10; paying with a video adds one rewarded video and resumes
        // play.
        Assert.Equal("x10", Text("txtRewindCash"));
        int videos = Videos();
        Do("click btnRewindbyAds");
        Wait(1.5f);
        Assert.Equal(videos + 1, Videos());
        Assert.Contains("round: Playing", Show());

        Miss();
        // The third costs 15, 5 more per revive. Closing it ends the round, and diamonds stay at
        // 7.
        Assert.Equal("x15", Text("txtRewindCash"));
        Do("click btnCloseRewind");
        Until(() => Piano.panelGameover.activeSelf);
        Assert.Equal(7, Saved().diamond);
    }

    [Theory]
    [InlineData("btnRewindbyCash", "You are not enough diamond")]
    [InlineData("btnRewindbyAds", "Please checking your internet connection and try again")]
    [InlineData(null, null)]
    public void ReviveDeclinedOrImpossibleEndsInGameOver(string button, string notice)
    {
        // 4 diamonds are below the first revive cost of 5, and the network goes off before either
        // button is tried.
        PlayJustBe(u => u.diamond = 4);
        Miss();
        Do("net off");
        if (button is not null)
        {
            Do("click " + button);
            Wait(0.1f);
            Assert.Equal(notice, Text("Game/Notify/Text"));
        }
        // With no button pressed the counter runs out, so game over comes within 12 seconds in
        // every case.
        Until(() => Piano.panelGameover.activeSelf, 12);
        Assert.Equal(4, User.diamond);
    }

    [Fact]
    public void DoubleRewardByAdPaysTheWinAgainOfflineItOnlyTells()
    {
        PlayJustBe();
        Win();
        Wait(1);
        // won is the win payout above the seeded 100.
        int won = Saved().diamond - 100, videos = Videos();
        Do("net off");
        Do("click DoubleReward");
        Wait(0.1f);
        // Offline, the button only shows the notice, and the diamonds stay at 100 + won.
        Assert.Equal("Please checking your internet connection and try again", Text("Notify/Text"));
        Wait(2);
        Assert.Equal(100 + won, Saved().diamond);
        Do("net on");
        Do("click DoubleReward");
        Wait(0.5f);
        Assert.Equal(videos + 1, Videos());
        Assert.False(Piano.DoubleReward.activeSelf);
        // Online, one video plays, the button hides and the payout is added again, giving 100 + 2
        // · won.
        Assert.Equal(100 + 2 * won, Saved().diamond);
    }

    [Fact]
    public void ShareHandsAScreenshotPngToTheShareSheet()
    {
        PlayJustBe();
        GameOver();
        int shares = NativeShare.Shared.Count;
        var log = new StringWriter();
        // Console output during the share is captured so the check below can inspect it.
        var stdout = Console.Out;
        Console.SetOut(log);
        Do("click btnShare");
        Wait(0.5f);
        Console.SetOut(stdout);
        Assert.DoesNotContain("ReadPixels", log.ToString()); // read once the frame is drawn
        string png = Path.Combine(Data, "screenshot.png");
        // The file must begin with the standard PNG signature bytes.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(png).Take(4));
        Assert.Equal(shares + 1, NativeShare.Shared.Count);
        Assert.Equal("Awesome game !!! " + png, NativeShare.Shared.Last());
    }

    // ---------- rules ----------

    [Theory]
    [InlineData(2.625f, 1000f, 2.625f)]
    [InlineData(2.625f, 0.6f, 0.65625f, 4.59375f)]
    [InlineData(2.625f, 0.4f, 1.05f, 4.2f)]
    [InlineData(2.625f, 0.25f, 1.96875f, 3.28125f)]
    [InlineData(2.625f, 0.15f, 2.3625f, 2.8875f)]
    [InlineData(2.625f, 0.05f, 2.45f, 2.8f)]
    [InlineData(1f, 0.4f, 2.575f)]
    [InlineData(4f, 0.4f, 2.425f)]
    public void NoteStepsSidewaysByTheGapBandAndTurnsInwardAtTheEdges(float previous, float gap, params float[] places)
    {
        Start();
        var seen = Enumerable.Range(0, 40).Select(_ =>
        {
            // Reset before every draw so all 40 draws start from the same previous x. The result
            // is written back to PosGenPrevious, and rounding to four places merges float noise.
            GameSetting.PosGenPrevious = previous;
            float x = (float)Call("CalculateNodeX", gap, 1);
            Assert.Equal(x, GameSetting.PosGenPrevious);
            return Math.Round(x, 4);
        }).Distinct().OrderBy(x => x);
        // Worked steps from 2.625: gap 0.6 moves ±1.96875, 0.4 moves ±1.575, 0.25 moves ±0.65625,
        // 0.15 moves ±0.2625 and 0.05 moves −0.175 or +0.175. Gap 1000 stays put. From the edges 1
        // and 4, a 0.4 gap turns inward to 1 + 1.575 = 2.575 and 4 − 1.575 = 2.425.
        Assert.Equal(places.Select(p => Math.Round(p, 4)), seen);
    }

    [Fact]
    public void PerfectsBuildCombosThatAnyOtherHitBreaks()
    {
        PlayJustBe(countdown: true);
        string Hit(Action hit)
        {
            hit();
            Wait(0.02f);
            return Score() + " " + Status();
        }
        string Perfect(int i) => Hit(() => Piano.OnPerfectChange(NodeType.Normal, Vector3.zero, i));
        // Each normal perfect adds 3, so four give 12. The fifth adds 3 and shows X1, making 15,
        // and the sixth adds 6 for X2, reaching 21.
        Assert.Equal("3 PERFECT", Perfect(0));
        Assert.Equal("12 PERFECT", Enumerable.Range(1, 3).Select(Perfect).ToList()[2]);
        Assert.Equal("15 PERFECT X1", Perfect(4));
        Assert.Equal("21 PERFECT X2", Perfect(5));
        // A normal good adds 1 and breaks the combo, so the next perfects show no multiplier.
        Assert.Equal("22 GOOD", Hit(() => Piano.OnScoreChange(NodeType.Normal, Vector3.zero)));
        Assert.Equal("25 PERFECT", Perfect(7));
        Assert.Equal("28 PERFECT", Perfect(8));
        // A mini perfect adds 3 and a mini good 2, 28 to 31 to 33. A big good adds 1 and sets
        // Gift.
        Assert.Equal("31 PERFECT", Hit(() => Piano.OnPerfectChange(NodeType.Mini, Vector3.zero, 1)));
        Assert.Equal("33 GOOD", Hit(() => Piano.OnScoreChange(NodeType.Mini, Vector3.zero)));
        GameSetting.Gift = false;
        Assert.Equal("34 GOOD", Hit(() => Piano.OnScoreChange(NodeType.Big, Vector3.zero)));
        Assert.True(GameSetting.Gift);
        GameSetting.Gift = false;
    }

    [Theory]
    [InlineData(0, 3, false, 45, 0)]
    [InlineData(0, 2, false, 20, 1)]
    [InlineData(0, 1, false, 10, 1)]
    [InlineData(1, 2, false, 15, 2)]
    [InlineData(1, 3, false, 20, 2)]
    [InlineData(2, 3, false, 20, 0)]
    [InlineData(1, 1, false, 5, 2)]
    [InlineData(0, 3, true, 55, 0)]
    public void WinRewardFollowsStarsAndWinsSoFar(int wins, int stars, bool gift, int diamonds, int winsAfter)
    {
        // The menu is reached first so Piano and User exist before the private reward method is
        // called directly.
        Returning();
        Start();
        Wait(9);
        GameSetting.TimesPlay = wins;
        GameSetting.Gift = gift;
        Set("star", stars);
        Call("GameWinReward", User);
        // From the rows: with 0 prior wins, 3 stars pay 45 and reset the count to 0, 2 stars pay
        // 20 and 1 star 10. With 1 prior win, 2 stars pay 15 and 3 stars 20. With the gift set, 3
        // stars pay 55. Gift is cleared after each payout.
        Assert.Equal(100 + diamonds, Saved().diamond);
        Assert.Equal(diamonds.ToString(), Piano.txtReward.text.Replace("+", string.Empty).Trim());
        Assert.Equal(winsAfter, GameSetting.TimesPlay);
        Assert.False(GameSetting.Gift);
    }

    [Theory]
    [InlineData(80, 3, 45)]
    [InlineData(79, 2, 20)]
    [InlineData(30, 1, 10)]
    [InlineData(1, 0, 5)]
    public void StarsAndRewardFollowThePerfectRatio(int perfects, int stars, int diamonds)
    {
        PlayJustBe(countdown: true);
        GameSetting.Gift = false;
        // With 100 notes, the perfect count equals the percent: 80 gives 3 stars and 45, 79 gives
        // 2 and 20, 30 gives 1 and 10, and 1 gives none and 5.
        Set("nodeCount", 100);
        Set("star", 3); // a three-star win earlier in the session
        GameSetting.PerfectInNornamMode = perfects;
        Piano.Gamewin();
        Wait(2);
        Assert.Equal("Perfect:" + perfects + " %", Text("txtPerfectRatiow"));
        Assert.Equal(stars, Piano.stars.Count(s => s.activeInHierarchy));
        Assert.Equal(100 + diamonds, Saved().diamond);
    }
}
