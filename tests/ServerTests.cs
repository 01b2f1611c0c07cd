/*
 * Tests run the game against a local song server. The server's files sit under Catalogue and the
 * game's saved files sit under Data. Each test seeds a returning player's saved state, may rewrite
 * the server's list or metadata on disk, starts the game and waits for the catalogue sync. It then
 * checks the rows on screen and the JSON the game wrote back. Helpers find the shown text with
 * regexes over the Show() dump. Seeding and file edits must come before Start, because the game
 * reads those files when it starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// The song server's part of the game: catalogue sync, song download, the world leaderboard,
/// Facebook login and friends, and the round's total posted.
/// </summary>
public class ServerTests : GameTest
{
    /// <summary>
    /// These are fixed user IDs. The session settings join each one to a display name with a colon,
    /// and the ID comes back as the last field of a posted leaderboard line.
    /// </summary>
    const string Sara = "5529104738291047", Linh = "104857362918274", David = "391028475610293";

    // ---------- catalogue sync ----------

    [Fact]
    public void CatalogueSyncAddsNewServerSongsAndDropsOldOnes()
    {
        // The first saved song's progress must come through the merge unchanged, so it is read
        // back later from saved[0].
        Returning(u => { u.songList[0].highScore = 120; u.songList[0].perfectPercent = 85; });
        // Dropping one server song leaves four, so the merged rows and every saved copy are
        // expected to hold four entries.
        EditServerList(list => list.RemoveAll(s => s.song == "Trap_To_The_Future"));
        Start();
        Wait(9);

        // The rows are the remaining bundled songs followed by the two songs that only the server
        // lists, in the server's order.
        Assert.Equal(new[] { "JustBe", "Accomplishments", "Neon_Nights", "Summer_Wave" }, Rows());
        Assert.Equal("60", Text("Neon_Nights/SongPrice"));
        // The 85 perfect percent seeded above shows as three lit stars.
        Assert.Equal(3, Stars("JustBe"));
        var saved = Saved<UserData>("UserData.json").songList;
        // The saved list must match the shown rows one for one and in the same order.
        Assert.Equal(Rows(), saved.Select(s => s.song));
        Assert.Equal((120, 85), (saved[0].highScore, saved[0].perfectPercent));
        // saved[2] is Neon_Nights, which came from the server, so it starts unbought.
        Assert.False(saved[2].bought);
        var meta = Saved<MetaCollection>("MetaCollection.json");
        // No metadata was saved before this run, so the server's versions, 1 and 1, are written as
        // they are.
        Assert.Equal((1, 1), (meta.GameVersion, meta.DataVersion));
        // The server list is saved whole, which is four songs after the removal.
        Assert.Equal(4, Saved<SongListSrvs>("SongListSrv.json").SongList.Count);
    }

    [Theory]
    [InlineData(true)]  // server list shorter: the dropped song leaves the saved list
    [InlineData(false)] // equal counts: the server's names and prices are shown, the saved list kept
    public void MergeKeepsProgressWithServerNamesAndPrices(bool serverDropsSong)
    {
        // Index 3 is Neon_Nights from AllSongs. Marking it bought hides its price label, and its
        // 85 percent should still give three stars after the merge.
        Returning(u => { AllSongs(u); u.songList[3].bought = true; u.songList[3].perfectPercent = 85; });
        EditServerList(list =>
        {
            list[3].displayName = "Neon Nights (Live)";
            // list[4] is Summer_Wave. When the counts stay equal, its ad count of 3 shows as the
            // price text "3", as the last assert checks.
            list[4].ads = 3;
            // The removal runs after the edits, so when serverDropsSong is true the changed
            // Summer_Wave entry is dropped with its ads change.
            if (serverDropsSong) list.RemoveAt(4);
        });
        Start();
        Wait(9);

        // Take(4) drops Summer_Wave, the last of the five, when the server list is shorter.
        var expected = new[] { "JustBe", "Accomplishments", "Trap_To_The_Future", "Neon_Nights", "Summer_Wave" }.Take(serverDropsSong ? 4 : 5);
        Assert.Equal(expected, Rows());
        Assert.Equal(expected, Saved<UserData>("UserData.json").songList.Select(s => s.song));
        Assert.Equal("Neon Nights (Live)", Text("Neon_Nights/Songname"));
        // A bought song shows no price label at all, so Text returns null.
        Assert.Null(Text("Neon_Nights/SongPrice")); // still bought
        Assert.Equal(3, Stars("Neon_Nights"));
        if (!serverDropsSong) Assert.Equal("3", Text("Summer_Wave/SongPrice"));
    }

    [Fact]
    public void AServerSongReplacingASavedOneIsShownAndSaved()
    {
        Returning(AllSongs);
        // The count stays at five, but the last name changes. Unlike the equal-count case above,
        // the new song must replace Summer_Wave both on screen and in the saved list.
        EditServerList(list => list[4] = new SongJsonSrv { index = 4, song = "Night_Drive", displayName = "Night Drive", price = 30 });
        Start();
        Wait(9);

        var expected = new[] { "JustBe", "Accomplishments", "Trap_To_The_Future", "Neon_Nights", "Night_Drive" };
        Assert.Equal(expected, Rows());
        Assert.Equal(expected, Saved<UserData>("UserData.json").songList.Select(s => s.song));
        Assert.Equal("30", Text("Night_Drive/SongPrice"));
    }

    [Theory]
    [InlineData(1, 2, true)]  // DataVersion bump: the saved copies are rewritten, the new song shows
    [InlineData(2, 1, false)] // GameVersion bump: update the app; the saved copies are kept
    [InlineData(1, 1, false)] // same versions: the saved copies stand even though the list changed
    public void VersionCheckDecidesWhetherTheServerListIsTaken(int gameVersion, int dataVersion, bool taken)
    {
        Returning(AllSongs);
        // The saved list and metadata are seeded to match the server's current copies, so only the
        // version numbers written below decide the outcome.
        File.Copy(Path.Combine(Catalogue, "SongListSrv.json"), Path.Combine(Data, "SongListSrv.json"));
        File.WriteAllText(Path.Combine(Data, "MetaCollection.json"), "{\"GameVersion\":1,\"DataVersion\":1}");
        // The server list grows to six songs after the saved copy was taken, so the Night_Drive
        // row shows up only if the list is taken.
        EditServerList(list => list.Add(new SongJsonSrv { index = 5, song = "Night_Drive", displayName = "Night Drive", price = 30 }));
        File.WriteAllText(Path.Combine(Catalogue, "MetaCollection.json"), "{\"GameVersion\":" + gameVersion + ",\"DataVersion\":" + dataVersion + "}");
        Start();
        Wait(9);

        Assert.Equal(taken, Rows().Contains("Night_Drive"));
        Assert.Equal(taken ? 6 : 5, Saved<UserData>("UserData.json").songList.Count);
        Assert.Equal(taken ? 6 : 5, Saved<SongListSrvs>("SongListSrv.json").SongList.Count);
        // When the list is not taken, the saved DataVersion stays 1, even when the server's
        // GameVersion is 2.
        Assert.Equal(taken ? dataVersion : 1, Saved<MetaCollection>("MetaCollection.json").DataVersion);
    }

    // ---------- song download ----------

    [Fact]
    public void PlayDownloadsTheSongWithProgressThenPlaysIt()
    {
        // The song is bought but not yet downloaded, so pressing play has to fetch it first.
        Returning(u => { AllSongs(u); u.songList[3].bought = true; });
        Start();
        Wait(9);
        Do("click Neon_Nights/SongPlay");
        // After 0.02 the Downloading screen with its progress text should already be up.
        Wait(0.02f);

        Assert.Equal(SceneUI.Downloading, Screen);
        Assert.Matches(@"^Downloading \.\.\. \d+ %$", Text("Downloading/progress"));
        Until(() => Screen == SceneUI.Game, 20, paced: true);
        // The mp3 lands under Data/Songs/MP3, and the song JSON is copied byte for byte under
        // Data/Songs/Json.
        Assert.True(File.Exists(Path.Combine(Data, "Data/Songs/MP3/Neon_Nights.mp3")));
        Assert.Equal(File.ReadAllText(Path.Combine(Catalogue, "Songs/Neon_Nights.json")), File.ReadAllText(Path.Combine(Data, "Data/Songs/Json/Neon_Nights.json")));
        var saved = Saved<UserData>("UserData.json");
        // Starting the round spends one heart, taking the count from 5 to 4. The failed-download
        // test checks that the count stays at 5.
        Assert.Equal(4, saved.heart);
        Assert.True(saved.songList[3].downloaded);
        // The round is played until the score reaches at least 3, which proves the downloaded song
        // actually plays.
        Play(() => int.Parse(Text("txtScore")) >= 3, 15);
    }

    [Fact]
    public void LockedRowDownloadsInTheMenuSoPlayNeedsNoDownload()
    {
        Returning(AllSongs);
        Start();
        Wait(9);
        // Clicking the row itself rather than its play button starts the download without buying
        // the song.
        Do("click Neon_Nights/SongBtn");
        // Thread.Sleep lets real time pass without running the game loop, so the flags are read
        // before any completion event can clear them.
        Thread.Sleep(1000);
        // the download's events wait for the loop, as on Unity's main thread
        Assert.True(Singleton<AWSController>.Instance.downloadingMp3 && Singleton<AWSController>.Instance.downloadingJson);
        Until(() => !Singleton<AWSController>.Instance.downloadingMp3 && !Singleton<AWSController>.Instance.downloadingJson, 20, paced: true);
        Wait(0.1f);

        Assert.Equal(SceneUI.Menu, Screen);
        Assert.True(File.Exists(Path.Combine(Data, "Data/Songs/Json/Neon_Nights.json")));
        var saved = Saved<UserData>("UserData.json").songList;
        // Only the clicked song is marked downloaded.
        Assert.Equal(new[] { "Neon_Nights" }, saved.Where(s => s.downloaded).Select(s => s.song));

        Do("click Neon_Nights/SongPlay"); // buys it for 60 diamonds
        Wait(0.1f);
        // The second click plays the song, which is now bought and already downloaded. The screen
        // goes straight from Menu to Game.
        Do("click Neon_Nights/SongPlay");
        Until(() => Screen != SceneUI.Menu, 5);
        Assert.Equal(SceneUI.Game, Screen);
    }

    [Theory]
    [InlineData("offline")]
    [InlineData("network lost")]
    [InlineData("too slow")]
    [InlineData("missing on the server")]
    public void FailedDownloadTellsThePlayerAndSpendsNoHeart(string failure)
    {
        Returning(u => { AllSongs(u); u.songList[3].bought = true; });
        string slowFile = Path.Combine(Catalogue, "Songs/Neon_Nights.mp3");
        // "offline" keeps the mp3 and cuts the network after the sync. The other three cases
        // delete it, and the two stalled cases put a FIFO in its place, so the server's read
        // blocks.
        bool stalled = failure is "network lost" or "too slow";
        if (failure != "offline") File.Delete(slowFile);
        // A FIFO keeps the server's read, and so the download, waiting until it is written.
        if (stalled) Assert.Equal(0, mkfifo(slowFile, Convert.ToInt32("644", 8)));
        Start();
        // timeOut is set after Start but before the wait, so the stalled download is still running
        // when the 2 runs out.
        if (failure == "too slow") Singleton<AWSController>.Instance.timeOut = 2;
        Wait(9);
        // The network is cut only after the 9-unit wait, so the catalogue has already loaded when
        // the download is refused.
        if (failure == "offline") Do("net off");
        Do("click Neon_Nights/SongPlay");
        if (failure == "offline")
        {
            Assert.Equal("You need internet connection to download data, pls try again", Text("Notify/Text"));
            Wait(1.1f);
        }
        else
        {
            Wait(0.2f);
            if (failure == "network lost")
            {
                Assert.Equal(SceneUI.Downloading, Screen);
                // The network is cut mid-download while the FIFO still holds the read.
                Do("net off");
            }
            Until(() => Screen != SceneUI.Downloading, 20, paced: true);
            Assert.Equal("Error, Try Again Later", Text("AWSNotify/Text"));
        }
        if (stalled)
        {
            // The blocked server read is released so the download can end and downloadingMp3
            // clears before the final checks.
            Release(slowFile);
            Until(() => !Singleton<AWSController>.Instance.downloadingMp3, 20, paced: true);
            Wait(0.1f);
        }

        Assert.Equal(SceneUI.Menu, Screen);
        // The heart count is still the starting 5 of 15, because a failed download spends nothing.
        Assert.Equal("5/15", Text("Menu/Heart"));
        Assert.False(User.songList[3].downloaded);
        // Neither the in-memory profile nor the saved file may mark the song downloaded.
        Assert.False(Saved<UserData>("UserData.json").songList[3].downloaded);
    }

    // ---------- world leaderboard ----------

    [Fact]
    public void WorldLeaderboardShowsMedalsNumbersAndThePlayersPlace()
    {
        // This ID matches a row on the server's board, so the player's own place can be worked
        // out.
        Returning(u => { u.userID = "17364829105736284"; u.userName = "Aiko Sato"; });
        Start();
        Wait(9);
        Do("click nBtnRanking");
        Until(() => WorldRows().Length > 0, paced: true);

        // Shown names drop the space between first and last name.
        Assert.Equal(new[] { "LinhTran 385", "MarcoRossi 310", "AikoSato 242", "DavidMiller 156", "SaraLopez 64" }, WorldRows());
        Assert.Equal(new[] { "<Gold>", "<Silver>", "<Bronze>", "4", "5" }, WorldRanks());
        // The player is third of five. Worked as in the later comment, 100 - 3 × 100 / 5 = 40%.
        Assert.Equal("You are 40% best of the world", Text("PlayerPosition/Text"));
        // A saved user ID means no login button is shown on the board.
        Assert.DoesNotContain("FacebookLogin", Show());
    }

    [Fact]
    public void WorldLeaderboardSortsPipeLinesBestFirstAndReadsBadNumbersAsZero()
    {
        Returning(u => { u.userID = "111111111"; u.userName = "Low"; });
        Directory.CreateDirectory(Path.Combine(Catalogue, "board/public/pipe"));
        // The lines cover a non-numeric score, a blank line and a non-numeric ID field. The blank
        // line yields no row, so five rows remain.
        File.WriteAllText(Path.Combine(Catalogue, "board/public/pipe/20"),
            "Low|12|111111111\nBad|x1|222222222\n\nTop|900|333333333\nOdd|70|notanumber\nMid|50|444444444\n");
        Start();
        // The board URL is switched after Start so the ranking reads this test's file.
        Singleton<DreamloController>.Instance.dreamloWebserviceURL = Server.Url + "board/";
        Wait(9);
        Do("click nBtnRanking");
        Until(() => WorldRows().Length > 0, paced: true);

        // Rows are sorted by score, highest first, and the score "x1" reads as 0.
        Assert.Equal(new[] { "Top 900", "Odd 70", "Mid 50", "Low 12", "Bad 0" }, WorldRows());
        Assert.Equal(new[] { "<Gold>", "<Silver>", "<Bronze>", "4", "5" }, WorldRanks());
        Assert.Contains("WorldPlayerCell(Clone)#1/avata <0/picture", Show());
        // Rank 4 of 5 would be 100 - 80 = 20%, but the last two ranks read 5%.
        Assert.Equal("You are 5% best of the world", Text("PlayerPosition/Text"));
    }

    // ---------- Facebook login and friends ----------

    [Fact]
    public void FacebookLoginSavesTheUserPostsTheTotalAndRanksFriends()
    {
        // Both songs' best scores add up to a total of 150 + 50 = 200, which is what the login
        // should post.
        Returning(u => { u.songList[0].highScore = 150; u.songList[1].highScore = 50; });
        // Session is a local function, so the second run starts with exactly the same login and
        // friend settings.
        void Session() => Start(s =>
        {
            s.FacebookUser = Sara + ":Sara Lopez";
            s.FacebookFriends = new List<string> { Linh + ":Linh Tran", David + ":David Miller" };
        });
        Session();
        Wait(9);
        Do("click nBtnRanking");
        Do("click FacebookLogin");
        Until(() => Show().Contains("FriendPlayerCell"), paced: true);

        var saved = Saved<UserData>("UserData.json");
        Assert.Equal((Sara, "Sara Lopez"), (saved.userID, saved.userName));
        // Get reads the server's board file directly. The posted line is name|total|ID.
        Assert.Contains("Sara Lopez|200|" + Sara, Get("lb/public/pipe/20"));
        Assert.Contains("SaraLopez 200", WorldRows());
        // Each friend cell gives its rank, name and score, in that order.
        var friends = Regex.Matches(Show(), @"FriendPlayerCell\(Clone\)#\d/(no|name|score): (.*)").Select(m => m.Groups[2].Value.Trim());
        // The player and both friends are ranked by total: 385, then 200, then 156.
        Assert.Equal(new[] { "1st", "Linh Tran", "385", "2nd", "Sara Lopez", "200", "3rd", "David Miller", "156" }, friends);
        Assert.DoesNotContain("FacebookLogin", Show());

        // the next session keeps the sign-in
        Session();
        Wait(9);
        Do("click nBtnRanking");
        // No login click happens this time, so the friend cells appearing proves the saved sign-in
        // was reused.
        Until(() => Show().Contains("FriendPlayerCell"), paced: true);
    }

    [Fact]
    public void FacebookLoginWithNoUserIsCancelled()
    {
        Returning();
        // No session user is configured, so the login has no one to sign in.
        Start();
        Wait(9);
        Do("click nBtnRanking");
        Do("click FacebookLogin");
        Wait(0.1f);

        Assert.Equal("Facebook login cancelled", Text("Notify/Text"));
        // The saved user ID stays empty.
        Assert.Equal("", Saved<UserData>("UserData.json").userID);
        Assert.Contains("FacebookLogin", Show());
    }

    // ---------- the round's total posted ----------

    [Fact]
    public void WonRoundPostsThePlayersTotalToTheLeaderboard()
    {
        // The second song's 500 is added to the round's best score in the posted total.
        Returning(u => { u.userID = Sara; u.userName = "Sara Lopez"; u.songList[1].highScore = 500; });
        Start();
        Wait(9);
        Do("click JustBe/SongPlay");
        Until(() => Screen == SceneUI.Game, 5);
        // The round is played until endless mode starts. Then every note is missed until the
        // rewind panel opens, and closing it ends the round with the win panel.
        Play(() => GameSetting.EndlessMode, 30);
        Play(() => Piano.panelRewind.activeSelf, 40, miss: n => true);
        Do("click btnCloseRewind");
        Until(() => Get("lb/public/pipe/1").StartsWith("Sara Lopez|"), 5, paced: true);

        Assert.True(Piano.panelGamewin.activeSelf);
        int best = Saved<UserData>("UserData.json").songList[0].highScore;
        Assert.True(best > 0);
        // The posted total is the saved best of song 0 plus 500. A best of 120, for example, posts
        // "|620|".
        Assert.Equal("Sara Lopez|" + (best + 500) + "|" + Sara, Get("lb/public/pipe/1"));
    }

    // ---------- helpers ----------

    [DllImport("libc", SetLastError = true)]
    static extern int mkfifo(string path, int mode);

    /// <summary>Lets the server's read of a FIFO end (at once if it waits, within 5 s otherwise).</summary>
    static void Release(string fifo) => Assert.True(Task.Run(() => File.WriteAllText(fifo, "")).Wait(5000));


    /// <summary>The saved list as the server's catalogue has it (three bundled songs, two to download).</summary>
    static void AllSongs(UserData user)
    {
        user.songList.Add(new SongJson { index = 3, song = "Neon_Nights", displayName = "Neon Nights", price = 60 });
        user.songList.Add(new SongJson { index = 4, song = "Summer_Wave", displayName = "Summer Wave", ads = 2 });
    }

    /// <summary>
    /// Rewrites the server's song list on disk through the given change, so it must run before
    /// Start.
    /// </summary>
    void EditServerList(Action<List<SongJsonSrv>> change)
    {
        string path = Path.Combine(Catalogue, "SongListSrv.json");
        var list = JsonConvert.DeserializeObject<SongListSrvs>(File.ReadAllText(path));
        change(list.SongList);
        File.WriteAllText(path, JsonConvert.SerializeObject(list));
    }

    /// <summary>
    /// Reads a file the game wrote under Data and deserializes it as T.
    /// </summary>
    T Saved<T>(string file) => JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(Data, file)));

    /// <summary>
    /// Makes a blocking GET to the local server and returns the body text without checking the
    /// status code.
    /// </summary>
    string Get(string path)
    {
        using var client = new HttpClient();
        using var response = client.Send(new HttpRequestMessage(System.Net.Http.HttpMethod.Get, Server.Url + path));
        return new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
    }

    /// <summary>The song rows shown, in order.</summary>
    static string[] Rows() => Regex.Matches(Show(), @"SongScrollView/(\w+)/Songname:").Select(m => m.Groups[1].Value).ToArray();

    /// <summary>
    /// Counts a song row's star objects that the dump shows with the On state.
    /// </summary>
    static int Stars(string song) => Regex.Matches(Show(), song + @"/Star\d/On ").Count;

    /// <summary>The world board's rows as "name score", in order.</summary>
    static string[] WorldRows() => Regex.Matches(Show(), @"WorldPlayerCell\(Clone\)#\d/name: (.*)\n.*/score: (.*)\n")
        .Select(m => m.Groups[1].Value.Trim() + " " + m.Groups[2].Value.Trim()).ToArray();

    /// <summary>Each world row's rank: its medal sprite or its number.</summary>
    static string[] WorldRanks() => Regex.Matches(Show(), @"WorldPlayerCell\(Clone\)#\d/(no (<\w+>)|noNumber: (\d+))")
        .Select(m => m.Groups[2].Value + m.Groups[3].Value).ToArray();
}
