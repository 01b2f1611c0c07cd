/*
 * Loads, saves and shows the player's profile, shop items and daily-reward streak, each kept as a
 * JSON file in the persistent data folder and seeded from a bundled Resources text asset on first
 * run. Start launches two delayed coroutines: the first loads the three data sets and then picks
 * the tutorial or daily-reward path, and the second compares a remote version record with a saved
 * copy to choose which song list the UI shows. Hearts regenerate in Update against nextTime, which
 * SaveHeartCounter keeps in step with a PlayerPrefs string. The shop handlers spend diamonds, flip
 * bought and equiped flags, and persist through SaveData, which writes the file and then reads it
 * back through WriteFileAsync. The JSON model classes, the PlayerPrefs key names, the scene
 * switcher and the static game tuning values sit alongside.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Newtonsoft.Json;
using System.IO;
using Evvezo.Utils;
using System;

/// <summary>
/// Holds the loaded data in its fields and pushes it to the UI, reward, shop and ads singletons.
/// UserData must be loaded before most members run, because they read it without a null check.
/// </summary>
public class DataManager : Singleton<DataManager>
{
    /// <summary>
    /// In-memory profile. UserData.json on disk is the source it is reloaded from after every save.
    /// </summary>
    UserData UserData;
    ShopData ShopData;
    DReward DailyRewardData;
    /// <summary>
    /// Local song list copied from the profile. It is shown when no server list text is available.
    /// </summary>
    List<SongJson> SongList;
    List<TipJson> listTips;

    /// <summary>
    /// Time left until the next heart, recomputed every frame in Update.
    /// </summary>
    System.TimeSpan timespan;

    /// <summary>
    /// Due time parsed from PlayerPrefs in HeartCounter. SaveTime writes it back unchanged.
    /// </summary>
    public System.DateTime oldTime;

    /// <summary>
    /// Moment the next heart is added. It is set only through the PlayerPrefs round trip in
    /// SaveHeartCounter and AddHeartByTime.
    /// </summary>
    public System.DateTime nextTime;

    float timer;

    bool isDone;

    /// <summary>
    /// Current scene as set through _Scene. WriteFileAsync refreshes the UI only while this equals
    /// Scene.Menu.
    /// </summary>
    Scene scene;

    [Header("Timing")]
    [Range(0, 10), SerializeField] float delayVersionChecker = 5f;

    #region PATH
    /// <summary>
    /// DataPath, ShopPath and DailyRewardPath are Resources asset paths used for first-run seeds.
    /// The *File names become persistent paths through DefinePlatform.
    /// </summary>
    [Header("Path")]
    public string DataPath = "Data/UserData";
    public string UserDataFile = "UserData";

    public string ShopPath = "Data/ShopData";
    public string ShopDataFile = "ShopData";

    public string DailyRewardPath = "Data/DailyReward";
    public string DailyRewardFile = "DailyReward";

    public string MetaCollectionPath = "Data/MetaCollection";
    public string MetaCollectionFile = "MetaCollection";

    public string SongListSrvPath = "Data/SongListSrv";
    public string SongListSrvFile = "SongListSrv";
    #endregion

    [Header("Meta-Collection")]
    MetaCollection metaCollection;

    /// <summary>
    /// Server song list. MetaCollectionChecker sets it from the AWS controller, or from the saved
    /// SongListSrv.json.
    /// </summary>
    public SongListSrvs songListSrvs;

    /// <summary>
    /// Raw JSON of the saved server song list. When it is empty, the local SongList is shown
    /// instead.
    /// </summary>
    public string songListSrvstext;

    /// <summary>
    /// True when the server data was newly written on this launch. That triggers DefaultSetting and
    /// the server-list branch.
    /// </summary>
    bool IsOutDate;

    public UserData _UserData { get => UserData; set => UserData = value; }

    public ShopData _ShopData { get => ShopData; }

    public DReward _DailyRewadData { get => DailyRewardData; set => DailyRewardData = value; }

    public List<TipJson> LisTips { get => listTips; }

    public Scene _Scene { get => scene; set => scene = value; }

    /// <summary>
    /// The two coroutines wait 4 and 5.5 seconds, so the profile load normally finishes before the
    /// song-list check replaces the song UI.
    /// </summary>
    void Start()
    {
        StartCoroutine(StartCollectData());
        StartCoroutine(MetaCollectionChecker());
    }

    /// <summary>
    /// Loads each data set only if it is still null; otherwise it just re-shows what is in memory.
    /// After that it starts the heart timer and updates the player panel.
    /// </summary>
    IEnumerator StartCollectData()
    {
        yield return new WaitForSeconds(4f);
        if (UserData == null)
        {
            // On first run this seeds and writes the profile. StartCoroutine runs WriteFileAsync
            // up to its only yield, so UserData is set when this returns.
            GetUserData();
        }
        else
        {
            Singleton<UIManager>.Instance.ShowListSong(UserData.songList);
        }
        if (ShopData == null)
        {
            GetShopData();
            
        }
        else
        {
            Singleton<UIManager>.Instance.ShowListBar(ShopData.BlockBar);
            Singleton<UIManager>.Instance.ShowListBackground(ShopData.Background);
        }
        // Needs UserData, which both branches above have filled by now.
        HeartCounter();
        // Show General UI Info
        Singleton<UIManager>.Instance.ShowPlayerData(this.UserData);

        // Daily reward and banner ads apply only to players who have passed both tutorial stages
        // and are in the menu.
        if (this.UserData.passedtutorial && this.UserData.passedunlook)
        {
            if (Singleton<GameController>.Instance._SceneUI.Equals(SceneUI.Menu))
            {
                if (DailyRewardData == null)
                {
                    // Banner ads are requested only on this first daily-reward load, and only when
                    // the profile has not removed ads.
                    GetDailyRewardData();
                    if (UserData.removeads.Equals(false))
                    {
                        SingletonMono<AdsService>.Instance.LoadBannerAds();
                    }
                }
                else
                {
                    Singleton<RewardController>.Instance.ShowDailyReward(this.DailyRewardData);
                }
            }
            else
            {
                yield break;
            }
        }
        else if (!this.UserData.passedtutorial)
        {
            // Players still in the tutorial get sound and music switched on.
            DefaultSetting();
            yield break;
        }

    }

    /// <summary>
    /// Turns sound and music on, both in PlayerPrefs (as the string "1") and in the live
    /// GameSetting flags. MetaCollectionChecker also calls it when fresh data was written.
    /// </summary>
    void DefaultSetting()
    {
        PlayerPrefs.SetString(GameConstant.soundVolumn, "1");
        PlayerPrefs.SetString(GameConstant.musicVolumn, "1");
        GameSetting.Sound = true;
        GameSetting.Music = true;
    }

    /// <summary>
    /// Re-saves the parsed due time, so nextTime becomes equal to oldTime.
    /// </summary>
    void SaveTime() => SaveHeartCounter(oldTime.ToString());

    /// <summary>
    /// Once the profile is loaded, shows the time to the next heart and adds it when due, until the
    /// hearts reach MaximumHeart.
    /// </summary>
    void Update()
    {
        if (UserData == null) return;
        if (UserData.heart >= GameSetting.MaximumHeart)
        {
            Singleton<UIManager>.Instance.HideHeartTimer();
            return;
        }
        // With TimeWaitHeart at 180, a freshly set due time shows 03:00 and counts down to 00:00.
        timespan = nextTime - DateTime.Now;
        Singleton<UIManager>.Instance.SetHeartTimer(timespan.ToString(@"mm\:ss"));
        // Once the due time has passed, AddHeartByTime adds a heart and moves nextTime forward.
        if (timespan.Ticks <= 0) AddHeartByTime();
    }

    // Meta-collection feature
    IEnumerator MetaCollectionChecker()
    {
        yield return new WaitForSeconds(5.5f);
        GetTips();
        string metapath = string.Empty;
        // Set before the connection check, so the offline path can still use a previously saved
        // file.
        string songlstpath = Application.persistentDataPath + "/SongListSrv.json";
        if (CheckInternet() == true) // Neu co ket noi, tien hanh lay thong tin tu Meta-file 
        {
            metaCollection = Singleton<AWSController>.Instance.GetMetaCollection(); // Lay metafile tu AWS
            songListSrvs = Singleton<AWSController>.Instance.GetSongListSrv();
            metapath = Application.persistentDataPath + "/MetaCollection.json"; // Khai bao dia chi file MetaCollection
            songlstpath = Application.persistentDataPath + "/SongListSrv.json";
            // If either saved file is missing, both files are rewritten together so they stay a
            // matching pair.
            if (!File.Exists(metapath) || !File.Exists(songlstpath)) // neu chua have file MetaCollection tien hanh tao moi
            {
                File.WriteAllText(metapath, JsonConvert.SerializeObject(metaCollection));
                File.WriteAllText(songlstpath, JsonConvert.SerializeObject(songListSrvs));
                songListSrvstext = File.ReadAllText(songlstpath);
                IsOutDate = true; // Bien kiem tra profile da outdate hay chua, si outdate tuc new update co new version, dat IsOutDate = true; thoat vong kiem tra

            }
            else if (File.Exists(metapath) && File.Exists(songlstpath))
            {
                string jsontext = File.ReadAllText(metapath);
                string jsonsongtext = File.ReadAllText(songlstpath);
                MetaCollection savedMetaCollection = JsonConvert.DeserializeObject<MetaCollection>(jsontext);
                SongListSrvs savedSongList = JsonConvert.DeserializeObject<SongListSrvs>(jsonsongtext);
                // A higher game version only logs a message. The files are left unchanged, so the
                // same comparison repeats on the next launch.
                if (savedMetaCollection.GameVersion < metaCollection.GameVersion) // neu game version duoc tang len, can Open Playstore de update
                {
                    print(" Open Playstore to update game ");
                }
                else if (savedMetaCollection.GameVersion == metaCollection.GameVersion && savedMetaCollection.DataVersion < metaCollection.DataVersion)
                {
                    print(" Download new Data ");
                    File.WriteAllText(metapath, JsonConvert.SerializeObject(metaCollection));
                    File.WriteAllText(songlstpath, JsonConvert.SerializeObject(songListSrvs));
                    songListSrvstext = File.ReadAllText(songlstpath);
                    IsOutDate = true;
                }
                else
                {
                    print(" Game is up-to-date => Can Play Game ");
                    IsOutDate = false;
                    songListSrvstext = File.ReadAllText(songlstpath);
                }
            }
        }
        else
        {
            // Offline, nothing is fetched, and any previously saved list is used below as current.
            IsOutDate = false;
        }

        if (IsOutDate) DefaultSetting();
        // The file is read again here whichever branch ran, so songListSrvs always reflects what
        // is on disk.
        if (File.Exists(songlstpath))
        {
            songListSrvstext = File.ReadAllText(songlstpath);
            songListSrvs = JsonConvert.DeserializeObject<SongListSrvs>(songListSrvstext);
            if (IsOutDate)
            {
                // When the text is empty, both remaining branches end up showing the local
                // SongList.
                if (!string.IsNullOrEmpty(songListSrvstext))
                {
                    Singleton<UIManager>.Instance.ShowListSong(songListSrvs.SongList);
                }
                else if (CheckInternet() == true)
                {
                    if (!string.IsNullOrEmpty(songListSrvstext))
                    {
                        Singleton<UIManager>.Instance.ShowListSong(songListSrvs.SongList);
                    }
                    else
                    {
                        Singleton<UIManager>.Instance.ShowListSong(SongList);

                    }
                }
                else
                {
                    Singleton<UIManager>.Instance.ShowListSong(SongList);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(songListSrvstext))
                {
                    Singleton<UIManager>.Instance.ShowListSong(songListSrvs.SongList);
                }
                else
                {
                    Singleton<UIManager>.Instance.ShowListSong(SongList);
                }
            }
        }
        else
        {
            Singleton<UIManager>.Instance.ShowListSong(SongList);
        }
    }

    /// <summary>
    /// Overwrites the file at path with data, replacing any existing content.
    /// </summary>
    void WriteMetaData(string data, string path)
    {
        File.WriteAllText(path, data);
    }

    /// <summary>
    /// The daily streak is tracked by date, using the time saved under
    /// GameConstant.dailyTimer. The RewardController index always points at the reward day to show.
    /// </summary>
    public void GetDailyRewardData()
    {
        string filepath = string.Empty;

        filepath = Application.persistentDataPath + "/DailyReward.json";

        // On first run the streak is seeded from Resources and written out. The reload in
        // WriteFileAsync then shows the reward panel in the menu.
        if (!File.Exists(filepath))
        {
            DailyRewardData = JsonConvert.DeserializeObject<DReward>(Resources.Load<TextAsset>(DailyRewardPath).ToString());
            var jsonData = JsonConvert.SerializeObject(DailyRewardData);
            StartCoroutine(WriteFileAsync(filepath, jsonData, DailyRewardFile, SaveType.DailyRewardData));
        }
        else
        {
            var datapath = DefinePlatform(DailyRewardFile);
            var json = File.ReadAllText(datapath);
            DailyRewardData = JsonConvert.DeserializeObject<DReward>(json);
            // A finished streak shows nothing more.
            if (DailyRewardData.Done.Equals(true)) return;
            // GetString returns an empty string when the key was never saved, which is treated as
            // a streak starting at day 0.
            if (string.IsNullOrEmpty(PlayerPrefs.GetString(GameConstant.dailyTimer)))
            {
                Singleton<RewardController>.Instance.index = 0;
                Singleton<RewardController>.Instance.ClaimActive(true);
            }
            else
            {
                // An unparsable saved value falls back to now, so it counts as today.
                DateTime lastDaily = DateTime.TryParse(PlayerPrefs.GetString(GameConstant.dailyTimer), out lastDaily) ? lastDaily : DateTime.Now;
                // The same date counts as today.
                if (DateTime.Now.Date.Equals(lastDaily.Date)) // ngay hom nay
                {
                    Singleton<RewardController>.Instance.ShowDailyReward(DailyRewardData);
                    // Leaves index at the last received day. For example, days 0, 1 and 2 received
                    // gives index 2; if none is received, index keeps its previous value.
                    for (int i = 0; i < DailyRewardData.DailyReward.Count; i++)
                    {
                        if (DailyRewardData.DailyReward[i].Recieved.Equals(true))
                        {
                            Singleton<RewardController>.Instance.index = i;
                        }
                    }

                    if (DailyRewardData.DailyReward[Singleton<RewardController>.Instance.index].Recieved.Equals(true))
                    {
                        // Today's reward is already taken, so the panel reopens only when
                        // OpenRewardSetting asks for it.
                        if (GameSetting.OpenRewardSetting.Equals(true))
                        {
                            Singleton<RewardController>.Instance.ShowDailyReward(DailyRewardData);
                        }
                        else
                        {
                            Singleton<RewardController>.Instance.HideDailyReward();
                        }
                    }
                    else
                    { // chua nhan        
                        Singleton<RewardController>.Instance.SetActiveDay(Singleton<RewardController>.Instance.index);
                        Singleton<RewardController>.Instance.ClaimActive(true);
                        Singleton<RewardController>.Instance.ShowDailyReward(DailyRewardData);
                    }
                    return;
                }
                else // hom khac
                {
                    // Dates are compared by their distance in days. For example, Saturday to
                    // Sunday gives a distance of 1.
                    if (DateTime.Now.Date > lastDaily.Date)
                    {
                        // Uses calendar dates only, so 23:59 to 00:01 the next day counts as a
                        // distance of 1.
                        int distanceday = (DateTime.Now.Date - lastDaily.Date).Days;
                        if (distanceday.Equals(1)) // chi cach ngay hom qua
                        {
                            for (int i = 0; i < DailyRewardData.DailyReward.Count; i++)
                            {
                                if (DailyRewardData.DailyReward[i].Recieved.Equals(true))
                                {
                                    // Points at the day after the last received one. For example,
                                    // days 0 to 2 received gives index 3.
                                    Singleton<RewardController>.Instance.index = i + 1;
                                }
                            }
                            Singleton<RewardController>.Instance.SetActiveDay(Singleton<RewardController>.Instance.index);
                            Singleton<RewardController>.Instance.ShowDailyReward(DailyRewardData);
                            Singleton<RewardController>.Instance.ClaimActive(true);
                            return;
                        }
                        else if (distanceday > 1) // chi cach ngay 
                        {
                            // Missing more than one day breaks the streak. Every day is marked
                            // unreceived, the reset is saved, and the bottom check then offers day
                            // 0.
                            foreach (var item in DailyRewardData.DailyReward)
                            {
                                item.Recieved = false;
                            }
                            SaveData(DailyRewardData, Singleton<DataManager>.Instance.DailyRewardFile);
                            Singleton<RewardController>.Instance.index = 0;
                        }
                    }
                    else
                    {
                        // The saved date is later than today, for example after the device clock
                        // moved back, so claiming is disabled.
                        Singleton<RewardController>.Instance.ClaimActive(false);
                    }
                }
            }
        }
        // Shows the panel with the current index active and claimable unless that day is already
        // received, in which case it only logs.
        if (DailyRewardData.DailyReward[Singleton<RewardController>.Instance.index].Recieved.Equals(true))
        {
            print("Da nhan du 7 ngay");
        }
        else
        {
            Singleton<RewardController>.Instance.ShowDailyReward(DailyRewardData);
            Singleton<RewardController>.Instance.SetActiveDay(Singleton<RewardController>.Instance.index);
            Singleton<RewardController>.Instance.ClaimActive(true);
        }
    }

    /// <summary>
    /// Seeds the shop from Resources on first run. Otherwise it loads the saved file and shows the
    /// bar and background lists at once.
    /// </summary>
    void GetShopData()
    {
        string filepath = string.Empty;
        filepath = Application.persistentDataPath + "/ShopData.json";
        if (!File.Exists(filepath))
        {
            ShopData = JsonConvert.DeserializeObject<ShopData>(Resources.Load<TextAsset>(ShopPath).ToString());
            var jsonData = JsonConvert.SerializeObject(ShopData);
            StartCoroutine(WriteFileAsync(filepath, jsonData, ShopDataFile, SaveType.ShopData));
        }
        else
        {
            var path = DefinePlatform(ShopDataFile);
            var json = File.ReadAllText(path);
            ShopData = JsonConvert.DeserializeObject<ShopData>(json);
            Singleton<UIManager>.Instance.ShowListBar(ShopData.BlockBar);
            Singleton<UIManager>.Instance.ShowListBackground(ShopData.Background);
        }

    }
    void GetTips()
    {
        // Tips are read only from the bundled asset and are never written to disk.
        var jsonTips = Resources.Load<TextAsset>("Data/Tips").ToString();
        ListTips listtips = JsonConvert.DeserializeObject<ListTips>(jsonTips);
        listTips = listtips.Tips;
    }

    /// <summary>
    /// Seeds the profile from Resources on first run and asks PreLoadSongData to write its data.
    /// Otherwise it loads the saved profile and shows its songs.
    /// </summary>
    void GetUserData()
    {
        string filepath = string.Empty;
        string songsrvpath = string.Empty;

        filepath = Application.persistentDataPath + "/UserData.json";
        songsrvpath = Application.persistentDataPath + "/SongListSrv.json";

        if (!File.Exists(filepath))
        {
            UserData = JsonConvert.DeserializeObject<UserData>(Resources.Load<TextAsset>(DataPath).ToString());
            var jsonData = JsonConvert.SerializeObject(UserData);
            StartCoroutine(WriteFileAsync(filepath, jsonData, UserDataFile, SaveType.UserData));
            SongList = UserData.songList;
            PreLoadSongData.Instance.WriteData();
        }
        else
        {
            var path = DefinePlatform(UserDataFile);
            var json = File.ReadAllText(path);
            UserData = JsonConvert.DeserializeObject<UserData>(json);
            SongList = UserData.songList;
            Singleton<UIManager>.Instance.ShowListSong(SongList);
        }
    }

    /// <summary>
    /// Writes data to path, then reloads the field for type from the file named by filename. It
    /// runs to completion in one step because its only yield is at the end.
    /// </summary>
    IEnumerator WriteFileAsync(string path, string data, string filename, SaveType type)
    {
        File.WriteAllText(path, data);
        var datapath = DefinePlatform(filename);
        var json = File.ReadAllText(datapath);
        if (type.Equals(SaveType.UserData)) { UserData = JsonConvert.DeserializeObject<UserData>(json); }
        if (type.Equals(SaveType.ShopData)) { ShopData = JsonConvert.DeserializeObject<ShopData>(json); }
        if (type.Equals(SaveType.DailyRewardData)) { DailyRewardData = JsonConvert.DeserializeObject<DReward>(json); }

        // Runs for every save type, so UserData must already be loaded before any shop or reward
        // save.
        SongList = UserData.songList;


        // UI refreshes happen only while the scene is the menu. Saves made in other scenes update
        // the fields silently.
        if (scene.Equals(Scene.Menu))
        {
            if (type.Equals(SaveType.ShopData))
            {
                Singleton<UIManager>.Instance.ShowListBar(ShopData.BlockBar);
                Singleton<UIManager>.Instance.ShowListBackground(ShopData.Background);
            }

            if (type.Equals(SaveType.UserData))
            {
                Singleton<UIManager>.Instance.RefreshUI(this.UserData);
                Singleton<ShopIAPController>.Instance.RefreshIAPShop(this.UserData);
            }
            if (type.Equals(SaveType.DailyRewardData))
            {
                Singleton<RewardController>.Instance.ShowDailyReward(DailyRewardData);
            }
            if (type.Equals(SaveType.UserData))
            {
                // Online, the server list from songListSrvs is shown; offline, the profile's own
                // list is shown.
                if (CheckInternet())
                {
                    Singleton<UIManager>.Instance.ShowListSong(songListSrvs.SongList); // Ton bo nho nhieu
                }
                else
                {
                    Singleton<UIManager>.Instance.RefreshUI(this.UserData);
                    Singleton<UIManager>.Instance.ShowListSong(SongList);
                }
            }
        }
        yield return null;
    }

    /// <summary>
    /// Returns the raw JSON of the persistent file with this base name.
    /// </summary>
    public string ReadData(string filename)
    {
        var path = DefinePlatform(filename);
        var json = File.ReadAllText(path);
        return json;
    }
    /// <summary>
    /// The write target is fixed to the profile file, while the read-back uses filename. Callers
    /// pass UserDataFile so both refer to the same file.
    /// </summary>
    public void SaveData(UserData data, string filename = null)
    {
        string json = JsonConvert.SerializeObject(data);
        var filepath = DefinePlatform(UserDataFile);
        StartCoroutine(WriteFileAsync(filepath, json, filename, SaveType.UserData));
    }

    public void SaveData(ShopData data, string filename = null)
    {
        var json = JsonConvert.SerializeObject(data);
        var filepath = DefinePlatform(ShopDataFile);
        StartCoroutine(WriteFileAsync(filepath, json, filename, SaveType.ShopData));
    }
    public void SaveData(DReward data, string filename = null)
    {
        var json = JsonConvert.SerializeObject(data);
        var filepath = DefinePlatform(DailyRewardFile);
        StartCoroutine(WriteFileAsync(filepath, json, filename, SaveType.DailyRewardData));
    }

    /// <summary>
    /// Replaces the in-memory profile with the saved one, discarding any changes not yet saved.
    /// </summary>
    public void UpdateData()
    {
        var path = DefinePlatform(UserDataFile);
        var json = File.ReadAllText(path);
        UserData = JsonConvert.DeserializeObject<UserData>(json);
    }

    /// <summary>
    /// Sums the high scores of all songs and posts the total only when it is positive. For example,
    /// 120 + 0 + 85 posts 205.
    /// </summary>
    public IEnumerator CalculateHighScorenPost()
    {
        int highScore = 0;
        for (int i = 0; i < UserData.songList.Count; i++)
        {
            highScore += UserData.songList[i].highScore;
        }
        if (highScore > 0)
        {
            StartCoroutine(Singleton<DreamloController>.Instance.AddScore(UserData.userName, highScore, UserData.userID));
        }
        yield return null;
    }

    /// <summary>
    /// Same sum as above without posting. An empty song list gives 0.
    /// </summary>
    public int CalculateHighScore()
    {
        int highScore = 0;
        for (int i = 0; i < UserData.songList.Count; i++)
        {
            highScore += UserData.songList[i].highScore;
        }
        return highScore;
    }

    /// <summary>
    /// Adds one regeneration step and saves and reloads the profile. If still under the cap, it
    /// schedules the next heart TimeWaitHeart seconds ahead. For example, 13 hearts become 14, with
    /// the next due in 180 s.
    /// </summary>
    void AddHeartByTime()
    {
        isDone = true;
        UserData.heart += GameSetting.AddHearByTime;
        SaveData(UserData, UserDataFile);
        UpdateData();
        Singleton<UIManager>.Instance.ShowPlayerData(this.UserData);
        // Reaching the cap leaves nextTime as it is. Update then hides the timer instead of
        // counting.
        if (UserData.heart == GameSetting.MaximumHeart) // So tim bang so toi da
        {
            return;
        }
        else if (UserData.heart < GameSetting.MaximumHeart)
        {
            SaveHeartCounter(DateTime.Now.AddSeconds(GameSetting.TimeWaitHeart).ToString());
            DateTime nextTime;
            DateTime.TryParse(PlayerPrefs.GetString(GameConstant.heartTimer), out nextTime);
            this.nextTime = nextTime;
            isDone = false;
        }
    }

    /// <summary>
    /// Sets the heart due time at startup. A stored "0" below the cap starts a fresh wait.
    /// </summary>
    void HeartCounter()
    {
        if (PlayerPrefs.GetString(GameConstant.heartTimer).Equals("0") && UserData.heart < GameSetting.MaximumHeart)
        {
            SaveHeartCounter(DateTime.Now.AddSeconds(GameSetting.TimeWaitHeart).ToString());
        }
        else
        {
            // A saved due time already in the past is pushed forward a full wait from now; one
            // still ahead is kept and counted down.
            DateTime.TryParse(PlayerPrefs.GetString(GameConstant.heartTimer), out oldTime);
            // A due time that passed while the game was closed is reset to a full wait from now,
            // so time spent closed adds no hearts. A failed parse leaves DateTime.MinValue, which
            // also takes this branch.
            if (oldTime < DateTime.Now)
            {
                SaveHeartCounter(DateTime.Now.AddSeconds(GameSetting.TimeWaitHeart).ToString());
            }
            else SaveTime();
        }
    }

    /// <summary>
    /// Stores the due time as a string and parses that same string into nextTime, so memory and
    /// PlayerPrefs hold the same value. A failed parse gives DateTime.MinValue, which Update treats
    /// as already due.
    /// </summary>
    public void SaveHeartCounter(string timer)
    {
        PlayerPrefs.SetString(GameConstant.heartTimer, timer);
        DateTime nextTime;
        DateTime.TryParse(PlayerPrefs.GetString(GameConstant.heartTimer), out nextTime);
        this.nextTime = nextTime;
    }


    // =================== ADS + IAP ======================

    public void HandleEquipedClicked(int index) // Xu li su kien chon blockbar trong shop
    {

        Singleton<AudioController>.Instance.PlayClickSound();
        // Only bought bars can be equipped. The list is redrawn either way.
        if (ShopData.BlockBar[index].bought)
        {
            ShopData.BlockBar[index].equiped = true;
            foreach (var item in ShopData.BlockBar)
            {
                // Items are matched by name, so this clears every other bar and leaves one
                // equipped.
                if (item.name != ShopData.BlockBar[index].name)
                {
                    item.equiped = false;
                }
                if (item.name == ShopData.BlockBar[index].name)
                {
                    Singleton<FirebaseController>.Instance.AnalyticsPlayerEvent("Equiped Blockbar: " + item.name);
                    Singleton<UnityAnalyticsController>.Instance.AnalyticsPlayerEvent("Equiped Blockbar: " + item.name);
                }
            }
            SaveData(ShopData, ShopDataFile);
        }
        Singleton<UIManager>.Instance.ShowListBar(ShopData.BlockBar);
    }
    /// <summary>
    /// Reloads the shop from disk first, dropping unsaved in-memory shop changes. The affordability
    /// check uses the price argument, while the amount deducted is the bar's stored price.
    /// </summary>
    public void HandleUnlockBarClicked(string barname, int price, int index) // Xu li su kien mua thue blockbar bang diamond trong shop
    {
        Singleton<FirebaseController>.Instance.AnalyticsPlayerEvent("Unlock Blockbar: " + barname);
        Singleton<UnityAnalyticsController>.Instance.AnalyticsPlayerEvent("Unlock Blockbar: " + barname);
        Singleton<AudioController>.Instance.PlayClickSound();

        var path = DefinePlatform(ShopDataFile);
        var json = File.ReadAllText(path);
        ShopData = JsonConvert.DeserializeObject<ShopData>(json);
        if (UserData.diamond >= price && !ShopData.BlockBar[index].bought)
        {
            UserData.diamond -= ShopData.BlockBar[index].price;
            ShopData.BlockBar[index].bought = true;
            // Both files are saved, so the diamond spend and the bought flag persist together.
            SaveData(ShopData, ShopDataFile);
            SaveData(UserData, UserDataFile);
        }
        else
        {
            // An already-bought bar also reaches this branch.
            Singleton<UIManager>.Instance.ShowNotify("Not Enough Diamond", NotifyType.ShowShopIAP);
        }
    }
    /// <summary>
    /// Same equip rule as for bars: the item must be bought, every other item is unequipped, and
    /// the list is redrawn.
    /// </summary>
    public void HandleEquipedBackgroundClicked(int index) // handle evnt equiped background
    {
        Singleton<AudioController>.Instance.PlayClickSound();
        if (ShopData.Background[index].bought)
        {
            ShopData.Background[index].equiped = true;
            foreach (var item in ShopData.Background)
            {
                if (item.name != ShopData.Background[index].name)
                {
                    item.equiped = false;
                }
                if (item.name == ShopData.Background[index].name)
                {
                    Singleton<FirebaseController>.Instance.AnalyticsPlayerEvent("Equiped Background: " + item.name);
                    Singleton<UnityAnalyticsController>.Instance.AnalyticsPlayerEvent("Equiped Background: " + item.name);
                }
            }
            SaveData(ShopData, ShopDataFile);
        }
        Singleton<UIManager>.Instance.ShowListBackground(ShopData.Background);
    }

    /// <summary>
    /// Same flow as the bar unlock, applied to backgrounds: reload the shop, check, deduct the
    /// stored price, and save both files.
    /// </summary>
    public void HandleUnlockBackgroundClicked(string barname, int price, int index) // Xu li su kien mua thu background bng diamond trong shop
    {
        Singleton<FirebaseController>.Instance.AnalyticsPlayerEvent("Unlock Background: " + barname);
        Singleton<UnityAnalyticsController>.Instance.AnalyticsPlayerEvent("Unlock Background: " + barname);
        Singleton<AudioController>.Instance.PlayClickSound();
        var path = DefinePlatform(ShopDataFile);
        var json = File.ReadAllText(path);
        ShopData = JsonConvert.DeserializeObject<ShopData>(json);
        if (UserData.diamond >= price && !ShopData.Background[index].bought)
        {
            UserData.diamond -= ShopData.Background[index].price;
            ShopData.Background[index].bought = true;
            SaveData(ShopData, ShopDataFile);
            SaveData(UserData, UserDataFile);
        }
        else
        {
            Singleton<UIManager>.Instance.ShowNotify("Not Enough Diamond ", NotifyType.ShowShopIAP);
        }
    }


    /// <summary>
    /// Reloads the profile from disk, then checks and deducts using the price argument and marks
    /// the song bought by list position.
    /// </summary>
    public void HandleUnlockSongClicked(string songname, int price, int index)
    {
        Singleton<FirebaseController>.Instance.AnalyticsPlayerEvent("Unlock Song: " + songname);
        Singleton<UnityAnalyticsController>.Instance.AnalyticsPlayerEvent("Unlock Song: " + songname);
        Singleton<AudioController>.Instance.PlayClickSound();
        var path = DefinePlatform(UserDataFile);
        var json = File.ReadAllText(path);
        UserData = JsonConvert.DeserializeObject<UserData>(json);
        if (UserData.diamond >= price && !UserData.songList[index].bought)
        {
            UserData.diamond -= price;
            UserData.songList[index].bought = true;
            SaveData(UserData, UserDataFile);
        }
        else
        {
            Singleton<UIManager>.Instance.ShowNotify("Not Enough Diamond ", NotifyType.ShowShopIAP);
        }
    }
    public void ShowIAPShop()
    {
        Singleton<ShopIAPController>.Instance.ShowIAPShop(this.UserData);
    }

    /// <summary>
    /// True for mobile data or local-network reachability. This reflects only the kind of
    /// connection available, not whether a server answers.
    /// </summary>
    bool CheckInternet()
    {
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            return true;
        }
        else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Builds the persistent JSON path. For example, "UserData" becomes persistentDataPath +
    /// "/UserData.json", the same path the load methods build by hand.
    /// </summary>
    string DefinePlatform(string file) => Application.persistentDataPath + "/" + file + ".json";

    private void OnDisable()
    {
        // Cancels any pending startup coroutines, including the delayed loads if the object is
        // disabled during their waits.
        StopAllCoroutines();
    }

}
[System.Serializable]
public class SongListSrvs
{
    public List<SongJsonSrv> SongList;
}
[System.Serializable]
public class MetaCollection
{
    public int GameVersion;
    public int DataVersion;
}

[System.Serializable]
public class ShopData
{
    public List<BarJson> BlockBar;
    public List<BackgroundJson> Background;
}

[System.Serializable]
public class SongJsonSrv
{
    public int index; // index song
    public string song; // ten file
    public string displayName;
    public int ads;
    public int price;
}
[System.Serializable]
public class BarJson
{
    public int index; // index Blockbar
    public string name; // ten file
    public string display; // ten de hien thi hoac ban.
    public int price; // gia mua
    public int ads; // require ads after 3 times
    public bool bought; // trang thai da mua hay chua
    public bool equiped; // trang thai da mac hay chua
}

[System.Serializable]
public class BackgroundJson
{
    public int index;
    public string name; // ten file
    public string display; // ten de hien thi hoac ban.
    public int price; // gia mua
    public int ads; // require ads after 3 times
    public bool bought; // trang thai da mua hay chua
    public bool equiped; // trang thai da mac hay chua
}
/// <summary>
/// Player profile persisted as UserData.json. Hearts are refilled up to GameSetting.MaximumHeart,
/// and diamonds are spent by the unlock handlers.
/// </summary>
[System.Serializable]
public class UserData
{
    public string userID;
    public string userName;
    public int day;
    public int heart;
    public int diamond;
    public bool removeads;
    public bool passedtutorial;
    public bool passedunlook;
    public List<SongJson> songList;
}

[System.Serializable]
public class SongJson
{
    public int index;
    public string song;
    public string displayName;
    public bool bought;
    public int ads;
    public int price;
    /// <summary>
    /// Summed over all songs by CalculateHighScore and CalculateHighScorenPost.
    /// </summary>
    public int highScore;
    public int perfectPercent;
    public bool downloaded;
}
[System.Serializable]
public class ListTips
{
    public List<TipJson> Tips;
}
[System.Serializable]
public class TipJson
{
    public string name;
    public string content;
}
/// <summary>
/// PlayerPrefs key names. heartTimer holds the heart due time as a string, and dailyTimer is read
/// back as the date of the last daily reward.
/// </summary>
public static class GameConstant
{
    // Constant ==> Key save Local data
    public static string heartTimer = "htimer";
    public static string musicVolumn = "musicvolumn";
    public static string soundVolumn = "soundvolumn";
    public static string dailyTimer = "dtimer";
}

/// <summary>
/// Switches between full-screen UI roots by GameObject name and enables the matching controller for
/// each scene.
/// </summary>
public class GameController : Singleton<GameController>
{
    public SceneUI sceneUI;

    [Header("1-Loading 2-Menu 3-Game 4-Tutorial 5-Downloading")] public GameObject[] ScenesUI;

    public GameObject ExitGame;

    public SceneUI _SceneUI { get => sceneUI; set => sceneUI = value; }

    /// <summary>
    /// Starts in the loading scene. It relies on ScenesUI having at least three entries, and hides
    /// the second and third by zero scale.
    /// </summary>
    void Start()
    {
        ExitGame.SetActive(false);
        sceneUI = SceneUI.Loading;
        Singleton<UIManager>.Instance.SceneDisable();
        Singleton<PianoController>.Instance.SceneDisable();
        ScenesUI[0].transform.localScale = new Vector3(1, 1, 1);
        ScenesUI[1].transform.localScale = new Vector3(0, 0, 0);
        ScenesUI[2].transform.localScale = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Activates and scales up the root whose name matches, and deactivates every other root. The
    /// name also picks the controller that alone is enabled. A name matching no root hides them
    /// all.
    /// </summary>
    public void ChangeScene(string name)
    {
        foreach (var item in ScenesUI)
        {
            if (item.name.Equals(name))
            {
                item.SetActive(true);
                item.transform.localScale = new Vector3(1, 1, 1);
                if (name.Equals("Loading"))
                {
                    sceneUI = SceneUI.Loading;
                    Singleton<UIManager>.Instance.SceneDisable();
                    Singleton<PianoController>.Instance.SceneDisable();
                    TutorialController.Instance.SceneDisable();
                    PreGameDownloading.Instance.SceneDisable();
                }
                else if (name.Equals("Menu"))
                {
                    sceneUI = SceneUI.Menu;
                    Singleton<UIManager>.Instance.SceneEnable();
                    Singleton<PianoController>.Instance.SceneDisable();
                    TutorialController.Instance.SceneDisable();
                    PreGameDownloading.Instance.SceneDisable();
                }
                else if (name.Equals("Game"))
                {
                    sceneUI = SceneUI.Game;
                    Singleton<UIManager>.Instance.SceneDisable();
                    Singleton<PianoController>.Instance.SceneEnable();
                    TutorialController.Instance.SceneDisable();
                    PreGameDownloading.Instance.SceneDisable();
                }
                else if (name.Equals("Tutorial"))
                {
                    sceneUI = SceneUI.Tutorial;
                    Singleton<UIManager>.Instance.SceneDisable();
                    Singleton<PianoController>.Instance.SceneDisable();
                    TutorialController.Instance.SceneEnable();
                    PreGameDownloading.Instance.SceneDisable();
                }
                else if (name.Equals("Downloading"))
                {
                    sceneUI = SceneUI.Downloading;
                    Singleton<UIManager>.Instance.SceneDisable();
                    Singleton<PianoController>.Instance.SceneDisable();
                    TutorialController.Instance.SceneDisable();
                    PreGameDownloading.Instance.SceneEnable();
                }
            }
            else
            {
                item.SetActive(false);
            }
        }
    }

    /// <summary>
    /// In the menu, Escape toggles the exit prompt; in other scenes it does nothing here.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if(sceneUI.Equals(SceneUI.Menu))
            {
                if (ExitGame.activeSelf)
                {
                    ExitGame.SetActive(false);
                }
                else
                {
                    ExitGame.SetActive(true);
                }
            }
            
        }
    }

    public void BtnYes()
    {
        Application.Quit();
    }
    public void BtnNo()
    {
        ExitGame.SetActive(false);
    }

}
/// <summary>
/// Global mutable settings shared across controllers. They are plain statics, so values set at
/// runtime last until the app quits.
/// </summary>
public static class GameSetting
{
    public static float TimeWait = 3.5f; // thoi gian cho doi tv length
    public static float AudioWait = 4.15f; // thoi gian cho doi audio
    public static bool Sound; // tat / bat am thanh soundeffect
    public static bool Music; // tat / bat am thanh ve nhac
    public static string BarName;
    public static string SongName;
    public static float PosGenPrevious; // vi tri y vat mang tru~ trong GameScene
    public static bool Gift; // mo hop qua
    public static bool EndlessMode; // kich hoat endless mode
    public static int ScoreInNormalMode; // diem cua mode thuong
    public static int PerfectInNornamMode; // diem perfect cua mode thuong
    public static int CurrentScore;// diem cua mode endless
    public static int CurrentPerfect; // diem perfect cua mode endless
    public static bool GameWin; // win hoac lose de cho hien bang; 
    public static int TimesPlay; // so lan choi <3 3 thi give ads ;
    public static string Background; // ten background;

    public static float BarWidth = 1.9f; // do dai chieu ngang cua cac thanh bar dang lon len xuong;
    public static float GameWidth = 4f; // chieu rong world space cua may mo Piano
    public static float InstantWidth = 5.25f; //của thanh vòng gốc // chieu rong instantiate
    public static float GameHeight = 6.7f; // chieu cao cua world space ke ~ vay
    /// <summary>
    /// Computed once at load: 4 / 9 * 16 ≈ 7.11, times the factor, gives about 1.60.
    /// </summary>
    public static float HeightTool = (GameWidth / 9 * 16) * 0.22561142f; // chieu cao cua PianoTool theo man hinh 16:9

    public static int FreeFallHeight = 4; // khoang rot tu do cua thang Bar
    public static int GameEnd = -3; // khoang rot vuot qua vi tri nay thi destroy

    public static int NodeMini = 10; // chieu ngang cua thanh nho nhat


    //CloseRewadVideoController
    public static int RewardVideoIndex;
    /// <summary>
    /// When true, GetDailyRewardData reopens the reward panel even after today's reward was
    /// claimed.
    /// </summary>
    public static bool OpenRewardSetting;

    //ChestController
    public static int SongIndex;

    public static bool ShowBanner;
    /// <summary>
    /// With TimeWaitHeart 180 and AddHearByTime 1, refilling from 0 to 15 takes 15 × 180 = 2700 s,
    /// or 45 minutes of running time.
    /// </summary>
    public static int MaximumHeart = 15;
    public static int TimeWaitHeart = 180; // Giay
    public static int AddHearByTime = 1;


    public static float velo = 1f; // ty le toc do. mac dinh = 1
    public static float time = 0.7f; // thoi gian roi cua thanh bar
    public static int RewindCashValue = 5; // so kim cuong duoc them vao khi kich hoat rewind
    public static float RewindTimeCounter = 10f; // khoang thoi gian xuat ... hien tai

    //GameController
    public static float VeloYMini = 700f; // van toc roi mini cua thanh bar
    public static float VeloXMax = 160f; // van to roi max cua thanh bar
    public static int perfectSpeed = 2; // heso de dua thanh bar vao
    public static float particleSpeed = 0.7f; // toc do cua particle
    public static float particleNormalSpeed = 5.6f; // toc do cua particle death
    public static bool ShowDailyReward = false;

}
