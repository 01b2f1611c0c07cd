/*
 * Drives the main menu of a song game. It wires buttons and sliders to tab switching, shop and ad
 * purchases and sound settings, fills scroll views with song, bar, background and leaderboard
 * cells, previews songs, and starts a game or a download when a song is picked. SceneEnable has to
 * run before the menu is used: it takes the user profile from DataManager, sets up the settings,
 * adds listeners and chooses the server or saved song list. SceneDisable undoes the listeners and
 * stops coroutines. State is shared through static GameSetting fields and through the DataManager
 * profile, which this class edits and saves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.IO;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using UnityEngine.Analytics;
using Evvezo.Utils;

/// <summary>
/// Other code reaches this object as Singleton&lt;UIManager&gt;.Instance, and the download branches
/// below call their own ShowNotify that way too. The public fields are scene references set in the
/// Inspector, and the methods use them without null checks.
/// </summary>
public class UIManager : Singleton<UIManager>
{
    //Input stuff, pls add comment for these header because
    //everything about your code will ended up here
    #region Visualize - Particle - ClickEffect
    [Header("Components")]
    public AudioVisualize visualize;
    public ParticleMainmenu parMainmenu;
    public ClickEffect effClicked;
    #endregion

    #region Menu-Side
    //Music
    [Header("Audio")]
    public AudioSource source;
    /// <summary>
    /// Menu clip put back into source by BackFromGame; previews replace source.clip with song
    /// clips.
    /// </summary>
    public AudioClip background;
    /// <summary>
    /// Set to true by BackFromGame and to false when a preview starts.
    /// </summary>
    private bool backfromgame;

    //UI
    //Scroll View
    [Header("UI")]
    public GameObject SongScrollView;
    public GameObject BarScrollView;
    public GameObject BackgroundScrollView;
    /// <summary>
    /// Cell prefabs, instantiated once per list entry by the ShowList methods; one ContinueCell is
    /// appended after the song cells.
    /// </summary>
    public GameObject BackgroundCell;
    public GameObject SongCell;
    public GameObject BarCell;
    public GameObject ContinueCell;

    //menu UI
    public GameObject Loading;
    public GameObject Unlock;
    /// <summary>
    /// Heart, Diamond and HeartTimer are written by RefreshUI, ShowPlayerData, SetHeartTimer and
    /// HideHeartTimer; NotEnoughHeart flashes for 1.5 seconds when a song is picked with no heart
    /// left.
    /// </summary>
    public Text Heart;
    public Text Diamond;
    public Text HeartTimer;
    public GameObject NotEnoughHeart;
    /// <summary>
    /// Shared notice panel: ShowNotify puts the message into its first Text child, and notifyType
    /// decides what HideNotify does after closing it.
    /// </summary>
    public GameObject Notify;

    #region Leaderboard
    [Header("Leaderboard Friend & World")]
    public Transform WorldPlayerTransform;
    public GameObject WorldPlayerCell;
    public GameObject PlayerPosition;
    public Transform FriendPlayerTransform;
    public GameObject FriendPlayerCell;
    /// <summary>
    /// The player's 1-based rank and "best of" percentage, reset and recomputed by each
    /// ShowWorldLeaderboard call.
    /// </summary>
    private int playerNo;
    private int playerPos;
    #endregion

    //Animation
    [Header("Animator")]
    public Animator animator;

    //Tab
    [Header("Tabs")]
    public Tab tab;
    /// <summary>
    /// Tab panels; ChangeTabs matches each to a Tab by a case-insensitive substring of its name,
    /// and ReleasePanel hides the rest by scaling them to zero.
    /// </summary>
    public GameObject[] Panels;
    /// <summary>
    /// Set to 1 each time a preview or replay starts playing.
    /// </summary>
    private float playTime;

    //Animate Tabs
    public GameObject TabSelected;
    /// <summary>
    /// Anchored position SelectTab moves the TabSelected highlight to; only x changes between tabs,
    /// y stays at -48.
    /// </summary>
    public Vector2 target;
    /// <summary>
    /// Highlight sprites indexed by imgindex, 0 to 4 for Music, Bar, Background, Ranking and
    /// Setting.
    /// </summary>
    public Sprite[] tabimg;
    private int imgindex;
    public bool isAnimating;

    //Button
    [Header("Button")]
    public Button BtnRemoveAds;
    public Button BtnRemoveAds1;
    public Button BtnShopIAP;
    public Button BtnShopIAP1;
    public Button BtnMusic;
    public Button BtnBar;
    public Button BtnBackground;
    public Button BtnRanking;
    public Button BtnSetting;
    /// <summary>
    /// Used as on/off switches: SaveSound and SaveMusic treat a value of exactly 1 as on and any
    /// other value as off.
    /// </summary>
    public Slider ToggleSound;
    public Slider ToggleMusic;
    public Text[] TextSound;
    public Text[] TextMusic;
    /// <summary>
    /// Index 0 of each image pair is shown when the setting is on and index 1 when it is off;
    /// TextSound and TextMusic go the other way, with index 1 enabled when on.
    /// </summary>
    public GameObject[] SoundImage;
    public GameObject[] MusicImage;
    public GameObject[] RemoveAdsImage;
    public Text TxtSound;
    public Text TxtMusic;
    public Button BtnSettingShop, BtnSettingReward, BtnSettingRemoveAds;

    //New Button State Set Active
    [Header("New-UI")]
    public GameObject[] LayersMenu;
    /// <summary>
    /// Listeners are added in SetupButton and removed in one loop in SceneDisable.
    /// </summary>
    public Button nBtnRanking, nBtnShopping, nBtnSetting, nBtnBlockbar, nBtnBackground, nBtnExitShop, nBtnExitAll;

    //Equiped
    [Header("Bar Equiped")]
    public Text BarName;
    /// <summary>
    /// Filled with a sprite built from a Resources texture for whichever entry is marked equipped.
    /// </summary>
    public Image BarImage;
    [Header("Background Used")]
    public Text BackgroundName;
    public Image BackgroundImage;
    [Header("Background")]
    public Image MainBackground;
    #endregion

    #region Global
    [Header("LocalPriceAds")]
    public Text barRemoveAds;
    /// <summary>
    /// Price labels that SelectTab refreshes from the store's localPrice[3] when the Bar or
    /// Background tab opens.
    /// </summary>
    public Text backgroundRemoveAds;
    #endregion

    //Path
    [Header("Path")]
    string songSavePath = "/Data/Songs/MP3/";
    /// <summary>
    /// Paths are joined onto Application.persistentDataPath, e.g. a song named X lives at
    /// persistentDataPath + "/Data/Songs/MP3/X.mp3" with its data at "/Data/Songs/Json/X.json";
    /// HandlePLayClicked and LoadClip build them the same way.
    /// </summary>
    string dataSavePath = "/Data/Songs/Json/";
    string songExtent = ".mp3";
    string dataExtent = ".json";

    //gloabal parameter
    private UserData data;
    /// <summary>
    /// Type of the notice currently shown, read by HideNotify.
    /// </summary>
    private NotifyType notifyType;
    /// <summary>
    /// Scratch lists reused by the server ShowListSong overload and cleared at the start of each
    /// merge, so no result carries over between calls.
    /// </summary>
    private List<SongJson> songToAdd = new List<SongJson>();
    private List<string> jsonSong = new List<string>();
    private List<string> songlstSong = new List<string>();
    private List<SongJson> songToAddSorted = new List<SongJson>();

    #region MainMenu
    /// <summary>
    /// Escape closes the notice only while it is visible; closing a ShowShopIAP notice this way
    /// also opens the shop.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && Notify.activeSelf)
        {
            HideNotify();
        }
    }
    /// <summary>
    /// Must run each time the menu opens, before the player uses it. The order matters: the sliders
    /// lose their listeners first, SettingPanel then sets their values, and SetupButton adds
    /// listeners only afterwards, so setting the saved values does not fire SaveSound or SaveMusic
    /// and toggle music during setup.
    /// </summary>
    public void SceneEnable()
    {
        //Load banner unless user removed ads
        if (!GameSetting.ShowBanner && Singleton<DataManager>.Instance._UserData.passedunlook)
        {
            // The banner is requested only when GameSetting.ShowBanner is false, the unlock step
            // has been passed and ads were not removed.
            if (!Singleton<DataManager>.Instance._UserData.removeads)
                SingletonMono<AdsService>.Instance.LoadBannerAds();
        }
        // Setting Slider.value raises onValueChanged when the value changes, so old listeners are
        // cleared before SettingPanel writes the values.
        ToggleMusic.onValueChanged.RemoveAllListeners();
        ToggleSound.onValueChanged.RemoveAllListeners();

        data = Singleton<DataManager>.Instance._UserData;
        // A heart count above the maximum is clamped and saved; counts at or below it are left
        // untouched and nothing is saved.
        if (data.heart > GameSetting.MaximumHeart)
        {
            data.heart = GameSetting.MaximumHeart;
            Singleton<DataManager>.Instance.SaveData(data, Singleton<DataManager>.Instance.UserDataFile);
        }
        // These components sit on this same object and are switched off again by SceneDisable.
        // Music starts at full volume here and is stopped a few lines below if the music setting
        // is off.
        GetComponent<AudioSource>().enabled = true;
        GetComponent<AudioVisualize>().enabled = true;
        GetComponent<ParticleMainmenu>().enabled = true;
        GetComponent<ClickEffect>().enabled = true;
        GetComponent<AudioSource>().Play();
        GetComponent<AudioSource>().volume = 1;
        // Resets the view to the Music tab on the Menu layer whatever was open before.
        ChangeTabs(Tab.Music);
        NotEnoughHeart.SetActive(false);
        Loading.SetActive(false);
        Singleton<DataManager>.Instance._Scene = Scene.Menu;
        SetLayerMenu(Layer.Menu);
        ResetGameSettingValue();
        SettingPanel();
        SetupButton();
        // Online, the server list is merged with the saved list before display; offline, the saved
        // list is shown as it is.
        if (CheckInternet() == true)
            ShowListSong(Singleton<DataManager>.Instance.songListSrvs.SongList);
        else
            ShowListSong(Singleton<DataManager>.Instance._UserData.songList);
        Unlock.SetActive(false);
        // The Unlock panel appears only after the tutorial is passed and while the unlock step is
        // not yet passed.
        if (data.passedtutorial && !data.passedunlook)
        {
            Unlock.SetActive(true);
        }
        if (!GameSetting.Music)
        {
            source.Stop();
        }

        // Schedules one Replay 15 seconds from now.
        PlayShortLoop();
    }

    /// <summary>
    /// This mirrors SceneEnable. Clearing the listeners stops them from being added twice on the
    /// next enable.
    /// </summary>
    public void SceneDisable()
    {
        BtnSettingShop.onClick.RemoveAllListeners();
        BtnSettingReward.onClick.RemoveAllListeners();
        BtnSettingRemoveAds.onClick.RemoveAllListeners();

        BtnRemoveAds.onClick.RemoveAllListeners();
        BtnRemoveAds1.onClick.RemoveAllListeners();
        BtnShopIAP.onClick.RemoveAllListeners();
        BtnShopIAP1.onClick.RemoveAllListeners();
        BtnMusic.onClick.RemoveAllListeners();
        BtnBar.onClick.RemoveAllListeners();
        BtnBackground.onClick.RemoveAllListeners();
        BtnRanking.onClick.RemoveAllListeners();
        BtnSetting.onClick.RemoveAllListeners();
        foreach (var tab in new[] { nBtnRanking, nBtnShopping, nBtnSetting, nBtnBlockbar, nBtnBackground, nBtnExitShop, nBtnExitAll }) tab.onClick.RemoveAllListeners();
        ToggleMusic.onValueChanged.RemoveAllListeners();
        ToggleSound.onValueChanged.RemoveAllListeners();
        // Pauses the menu's audio, visualizer, particles and click effect until the next
        // SceneEnable.
        GetComponent<AudioSource>().enabled = false;
        GetComponent<AudioVisualize>().enabled = false;
        GetComponent<ParticleMainmenu>().enabled = false;
        GetComponent<ClickEffect>().enabled = false;
        // Stops LoadClip and a pending LoadGameSceneAsync; Replay, HideNotify and other calls
        // scheduled with Invoke are not coroutines and still fire.
        StopAllCoroutines();
    }

    /// <summary>
    /// Restores the menu clip after a game; it plays only if music is on.
    /// </summary>
    public void BackFromGame()
    {
        backfromgame = true;
        source.clip = background;
        if (GameSetting.Music)
        {
            source.Play();
        }
    }

    /// <summary>
    /// Clears the previous round's result fields in GameSetting so a new game from the menu starts
    /// with no win, no score and endless mode off.
    /// </summary>
    private void ResetGameSettingValue()
    {
        GameSetting.GameWin = false;
        GameSetting.ScoreInNormalMode = 0;
        GameSetting.PerfectInNornamMode = 0;
        GameSetting.EndlessMode = false;
    }

    #region SetupButton
    /// <summary>
    /// Each call adds one more listener per control, so it must pair with SceneDisable; calling it
    /// twice without SceneDisable makes every button act twice.
    /// </summary>
    private void SetupButton()
    {
        //setting button
        BtnSettingShop.onClick.AddListener(() =>
        {
            Singleton<ShopIAPController>.Instance.ShowIAPShop(Singleton<DataManager>.Instance._UserData);
        });
        // The flag is set before daily reward data is requested, so it is already true when that
        // request runs.
        BtnSettingReward.onClick.AddListener(() =>
        {
            GameSetting.OpenRewardSetting = true;
            Singleton<DataManager>.Instance.GetDailyRewardData();
        });
        // The three remove-ads buttons share one rule: if ads are already removed only a notice
        // shows, otherwise the purchase starts.
        BtnSettingRemoveAds.onClick.AddListener(() =>
        {
            if (Singleton<DataManager>.Instance._UserData.removeads)
            {
                ShowNotify("Ads have been removed ", NotifyType.AutoHide);
            }
            else
            {
                Singleton<UnityPurchaser>.Instance.BuyRemoveAds();
            }
        });

        //Shop Button
        BtnRemoveAds.onClick.AddListener(() =>
        {
            if (Singleton<DataManager>.Instance._UserData.removeads)
            {
                ShowNotify("Ads have been removed ", NotifyType.AutoHide);
            }
            else
            {
                Singleton<UnityPurchaser>.Instance.BuyRemoveAds();
            }
        });
        BtnRemoveAds1.onClick.AddListener(() =>
        {
            if (Singleton<DataManager>.Instance._UserData.removeads)
            {
                ShowNotify("Ads have been removed ", NotifyType.AutoHide);
            }
            else
            {
                Singleton<UnityPurchaser>.Instance.BuyRemoveAds();
            }
        });

        //IAP Button
        BtnShopIAP.onClick.AddListener(() =>
        {
            Singleton<ShopIAPController>.Instance.ShowIAPShop(Singleton<DataManager>.Instance._UserData);
        });
        BtnShopIAP1.onClick.AddListener(() =>
        {
            Singleton<ShopIAPController>.Instance.ShowIAPShop(Singleton<DataManager>.Instance._UserData);
        });

        //Menu State
        nBtnRanking.onClick.AddListener(() =>
        {
            // Ranking and Setting show the Exit layer, and the shop tabs show the Shop layer; the
            // exit buttons below go back to the Music tab on the Menu layer.
            Singleton<AudioController>.Instance.PlayClickSound();
            ChangeTabs(Tab.Ranking);
            SetLayerMenu(Layer.Exit);
        });

        // The shop always opens on the Bar tab, with the Blockbar button marked active and the
        // Background button inactive; the two buttons below keep that pair in step.
        nBtnShopping.onClick.AddListener(() =>
        {
            Singleton<AudioController>.Instance.PlayClickSound();
            ChangeTabs(Tab.Bar);
            SetLayerMenu(Layer.Shop);
            nBtnBackground.gameObject.GetComponent<SetActiveButton>().SetInActive();
            nBtnBlockbar.gameObject.GetComponent<SetActiveButton>().SetActive();
        });

        nBtnSetting.onClick.AddListener(() =>
        {
            Singleton<AudioController>.Instance.PlayClickSound();
            ChangeTabs(Tab.Setting);
            SetLayerMenu(Layer.Exit);
        });

        nBtnBackground.onClick.AddListener(() =>
        {
            Singleton<AudioController>.Instance.PlayClickSound();
            ChangeTabs(Tab.Background);
            SetLayerMenu(Layer.Shop);
            nBtnBackground.gameObject.GetComponent<SetActiveButton>().SetActive();
            nBtnBlockbar.gameObject.GetComponent<SetActiveButton>().SetInActive();
        });
        nBtnBlockbar.onClick.AddListener(() =>
        {
            Singleton<AudioController>.Instance.PlayClickSound();
            ChangeTabs(Tab.Bar);
            SetLayerMenu(Layer.Shop);
            nBtnBackground.gameObject.GetComponent<SetActiveButton>().SetInActive();
            nBtnBlockbar.gameObject.GetComponent<SetActiveButton>().SetActive();
        });

        nBtnExitShop.onClick.AddListener(() =>
        {
            Singleton<AudioController>.Instance.PlayClickSound();
            ChangeTabs(Tab.Music);
            SetLayerMenu(Layer.Menu);
        });
        nBtnExitAll.onClick.AddListener(() =>
        {
            Singleton<AudioController>.Instance.PlayClickSound();
            ChangeTabs(Tab.Music);
            SetLayerMenu(Layer.Menu);
        });

        //Tab Button
        BtnMusic.onClick.AddListener(() =>
        {
            Singleton<AudioController>.Instance.PlayClickSound();
            ChangeTabs(Tab.Music);
        });
        BtnBar.onClick.AddListener(() =>
        {
            Singleton<AudioController>.Instance.PlayClickSound();
            ChangeTabs(Tab.Bar);
        });
        BtnBackground.onClick.AddListener(() =>
        {
            Singleton<AudioController>.Instance.PlayClickSound();
            ChangeTabs(Tab.Background);
        });
        BtnRanking.onClick.AddListener(() =>
        {
            Singleton<AudioController>.Instance.PlayClickSound();
            ChangeTabs(Tab.Ranking);
        });
        BtnSetting.onClick.AddListener(() =>
        {
            Singleton<AudioController>.Instance.PlayClickSound();
            ChangeTabs(Tab.Setting);
        });

        //Sound Button
        ToggleMusic.onValueChanged.AddListener((float value) =>
        {
            // The slider value goes straight to SaveMusic, which saves it and pauses or resumes
            // music at once; SaveSound below only saves the flag.
            SaveMusic(value);
        });
        ToggleSound.onValueChanged.AddListener((float value) =>
        {
            SaveSound(value);
        });
    }
    #endregion

    #region Set UI for mainMenu
    /// <summary>
    /// Every layer object whose name contains the layer's name is shown and all others are hidden,
    /// so a layer name that is part of another object's name shows that object too.
    /// </summary>
    private void SetLayerMenu(Layer layer)
    {
        foreach (GameObject go in LayersMenu)
        {
            if (go.name.Contains(layer.ToString()))
            {
                go.SetActive(true);
            }
            else
            {
                go.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Pause keeps the clip position, so TurnOnMusic resumes where it stopped.
    /// </summary>
    void TurnOffMusic()
    {
        source.Pause();
    }

    /// <summary>
    /// UnPause only resumes a paused clip; if the clip was stopped instead, nothing is playing
    /// afterwards, so Play starts it from the beginning.
    /// </summary>
    void TurnOnMusic()
    {
        source.UnPause();
        if (!source.isPlaying)
        {
            source.Play();
        }
    }

    /// <summary>
    /// Logs the tab change to both analytics services, then shows every panel whose lower-case name
    /// contains the tab name and scales all others to zero. The tab field and the highlight change
    /// only when at least one panel matches; if two panels match, SelectTab and ReleasePanel run
    /// for each.
    /// </summary>
    void ChangeTabs(Tab t)
    {
        Singleton<FirebaseController>.Instance.AnalyticsPlayerEvent("Change Tab" + t.ToString());
        Singleton<UnityAnalyticsController>.Instance.AnalyticsPlayerEvent("Change Tab" + t.ToString());
        foreach (GameObject go in Panels)
        {
            if (go.name.ToLower().Contains(t.ToString().ToLower()))
            {
                tab = t;
                SelectTab(t.ToString());
                ReleasePanel(go, true);
            }
            else
            {
                ReleasePanel(go, false);
            }
        }
    }
    /// <summary>
    /// The checks are separate ifs, not else-ifs, so a name holding two tab words ends with the
    /// later branch's position and sprite. The highlight x goes 5, 100, 195, 290, 386 for the five
    /// tabs; a name matching none keeps the previous target and imgindex.
    /// </summary>
    void SelectTab(string tabname)
    {
        if (tabname.Contains("Music"))
        {
            target = new Vector2(5, -48);
            imgindex = 0;
        }
        if (tabname.Contains("Bar"))
        {
            target = new Vector2(100, -48);
            imgindex = 1;
            // localPrice[3] is read as the remove-ads price; if reading it throws for any reason,
            // such as prices not loaded yet, the label shows dashes instead.
            try
            {
                barRemoveAds.text = "Remove Ads " + Singleton<UnityPurchaser>.Instance.localPrice[3];
            }
            catch
            {
                barRemoveAds.text = "Remove Ads " + " ---";
            }
        }
        if (tabname.Contains("Background"))
        {
            target = new Vector2(195, -48);
            imgindex = 2;
            try
            {
                backgroundRemoveAds.text = "Remove Ads " + Singleton<UnityPurchaser>.Instance.localPrice[3];
            }
            catch
            {
                backgroundRemoveAds.text = "Remove Ads " + "---";
            }
        }
        if (tabname.Contains("Ranking"))
        {
            target = new Vector2(290, -48);
            imgindex = 3;
        }
        if (tabname.Contains("Setting"))
        {
            target = new Vector2(386, -48);
            imgindex = 4;
        }
        TabSelected.GetComponent<RectTransform>().anchoredPosition = target;
        TabSelected.GetComponent<Image>().sprite = tabimg[imgindex];
    }

    /// <summary>
    /// Panels are hidden by scale, not by SetActive, so hidden panels stay active and keep their
    /// state.
    /// </summary>
    void ReleasePanel(GameObject go, bool show)
    {
        if (show)
        {
            go.transform.localScale = new Vector3(1, 1, 1);
            // Unlike ChangeTabs this match is exact and case-sensitive: only a panel named exactly
            // "Ranking" hides the visualizer panel, the four other names show it, and any other
            // name leaves it as it was.
            switch (go.name)
            {
                case "Music":
                    Singleton<AudioVisualize>.Instance.VisualPanel.localScale = new Vector3(1, 1, 1);
                    break;
                case "Bar":
                    Singleton<AudioVisualize>.Instance.VisualPanel.localScale = new Vector3(1, 1, 1);
                    break;
                case "Background":
                    Singleton<AudioVisualize>.Instance.VisualPanel.localScale = new Vector3(1, 1, 1);
                    break;
                case "Ranking":
                    Singleton<AudioVisualize>.Instance.VisualPanel.localScale = new Vector3(0, 0, 0);
                    break;
                case "Setting":
                    Singleton<AudioVisualize>.Instance.VisualPanel.localScale = new Vector3(1, 1, 1);
                    break;
            }
        }
        else
        {
            go.transform.localScale = new Vector3(0, 0, 0);
        }
    }
    #endregion

    #region Setting
    /// <summary>
    /// Loads both flags from PlayerPrefs into GameSetting and draws the matching slider positions,
    /// images, label alpha (255 on, 125 off) and on/off texts.
    /// </summary>
    public void SettingPanel()
    {
        GameSetting.Sound = GetSetting(GameConstant.soundVolumn);
        GameSetting.Music = GetSetting(GameConstant.musicVolumn);
        if (GameSetting.Sound)
        {
            ToggleSound.value = 1;
        }
        else
        {
            ToggleSound.value = 0;
        }
        if (GameSetting.Music)
        {
            ToggleMusic.value = 1;
        }
        else
        {
            ToggleMusic.value = 0;
        }

        if (GameSetting.Sound)
        {
            SoundImage[0].SetActive(true);
            SoundImage[1].SetActive(false);
            TxtSound.color = new Color32(255, 255, 255, 255);
            TextSound[0].enabled = false;
            TextSound[1].enabled = true;

        }
        else
        {
            SoundImage[0].SetActive(false);
            SoundImage[1].SetActive(true);
            TxtSound.color = new Color32(255, 255, 255, 125);
            TextSound[0].enabled = true;
            TextSound[1].enabled = false;
        }

        if (GameSetting.Music)
        {
            MusicImage[0].SetActive(true);
            MusicImage[1].SetActive(false);
            TxtMusic.color = new Color32(255, 255, 255, 255);
            TextMusic[0].enabled = false;
            TextMusic[1].enabled = true;
        }
        else
        {
            MusicImage[0].SetActive(false);
            MusicImage[1].SetActive(true);
            TxtMusic.color = new Color32(255, 255, 255, 125);
            TextMusic[0].enabled = true;
            TextMusic[1].enabled = false;

        }
    }


    /// <summary>
    /// Stores "1" or "0", the strings GetSetting reads back, then redraws the sound widgets and
    /// updates GameSetting.Sound.
    /// </summary>
    public void SaveSound(float value)
    {
        if (value == 1)
        {
            PlayerPrefs.SetString(GameConstant.soundVolumn, "1");
            SoundImage[0].SetActive(true);
            SoundImage[1].SetActive(false);
            TxtSound.color = new Color32(255, 255, 255, 255);
            TextSound[0].enabled = false;
            TextSound[1].enabled = true;
            GameSetting.Sound = true;
        }
        else
        {
            PlayerPrefs.SetString(GameConstant.soundVolumn, "0");
            SoundImage[0].SetActive(false);
            SoundImage[1].SetActive(true);
            TxtSound.color = new Color32(255, 255, 255, 125);
            TextSound[0].enabled = true;
            TextSound[1].enabled = false;
            GameSetting.Sound = false;
        }
    }
    /// <summary>
    /// Same as SaveSound, and also resumes or pauses the current clip at once.
    /// </summary>
    public void SaveMusic(float value)
    {
        if (value == 1)
        {
            PlayerPrefs.SetString(GameConstant.musicVolumn, "1");
            MusicImage[0].SetActive(true);
            MusicImage[1].SetActive(false);
            TxtMusic.color = new Color32(255, 255, 255, 255);
            TextMusic[0].enabled = false;
            TextMusic[1].enabled = true;
            GameSetting.Music = true;
            TurnOnMusic();
        }
        else
        {
            PlayerPrefs.SetString(GameConstant.musicVolumn, "0");
            MusicImage[0].SetActive(false);
            MusicImage[1].SetActive(true);
            TxtMusic.color = new Color32(255, 255, 255, 125);
            TextMusic[0].enabled = true;
            TextMusic[1].enabled = false;
            GameSetting.Music = false;
            TurnOffMusic();
        }
    }
    /// <summary>
    /// PlayerPrefs.GetString returns an empty string for a missing key, so a first launch counts as
    /// on for both sound and music; any stored value other than "1" counts as off.
    /// </summary>
    private bool GetSetting(string key)
    {
        if (PlayerPrefs.GetString(key).Equals("1") || string.IsNullOrEmpty(PlayerPrefs.GetString(key)))
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    #endregion

    #region Notify
    /// <summary>
    /// AutoHide closes the notice after 2 seconds through Invoke; TapToHide and ShowShopIAP stay
    /// open until HideNotify is called, for example by Escape in Update.
    /// </summary>
    public void ShowNotify(string str, NotifyType nType)
    {
        Notify.SetActive(true);
        Notify.GetComponentInChildren<Text>().text = str;
        notifyType = nType;
        switch (nType)
        {
            case NotifyType.AutoHide:
                Invoke("HideNotify", 2f);
                break;
            case NotifyType.TapToHide:
                break;
            case NotifyType.ShowShopIAP:
                break;
        }
    }

    /// <summary>
    /// After closing, a notice of type ShowShopIAP opens the IAP shop; the other types only close.
    /// </summary>
    public void HideNotify()
    {
        Notify.SetActive(false);
        if (notifyType.Equals(NotifyType.ShowShopIAP))
        {
            Singleton<DataManager>.Instance.ShowIAPShop();
        }
    }

    #endregion

    #region TabMusic
    /// <summary>
    /// The scroll extent is 30 per entry, e.g. 8 bars give 240. Destroy takes effect at the end of
    /// the frame, so old cells are still children while the new ones are added.
    /// </summary>
    public void ShowListBar(List<BarJson> json)
    {
        BarScrollView.GetComponent<ScrollRect>().endRect = 30 * json.Count;
        foreach (Transform child in BarScrollView.transform)
        {
            Destroy(child.gameObject);
        }
        foreach (BarJson d in json)
        {
            GameObject cell = Instantiate(BarCell, BarScrollView.transform);
            BarDefine bCell = cell.GetComponent<BarDefine>();
            bCell.Data = d;
            bCell.SetUI();
        }

        // The equipped entry sets the label, the preview sprite from
        // Resources/Sprites/BlockBarTheme and GameSetting.BarName. If several are marked, the last
        // one wins; if none is, all three keep their old values.
        foreach (BarJson b in json)
        {
            if (b.equiped == true)
            {
                BarName.text = b.display;
                Texture2D tex = Resources.Load<Texture2D>("Sprites/BlockBarTheme/" + b.name);
                // new Vector2() puts the sprite pivot at the bottom-left corner.
                BarImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2());
                GameSetting.BarName = b.name;
            }
        }
    }
    /// <summary>
    /// Same steps as ShowListBar, with background themes from Resources/Sprites/BackgroundTheme and
    /// GameSetting.Background.
    /// </summary>
    public void ShowListBackground(List<BackgroundJson> json)
    {
        BackgroundScrollView.GetComponent<ScrollRect>().endRect = 30 * json.Count;
        foreach (Transform child in BackgroundScrollView.transform)
        {
            Destroy(child.gameObject);
        }
        foreach (BackgroundJson d in json)
        {
            GameObject cell = Instantiate(BackgroundCell, BackgroundScrollView.transform);
            BackgroundDefine bCell = cell.GetComponent<BackgroundDefine>();
            bCell.Data = d;
            bCell.SetUI();
        }

        foreach (BackgroundJson b in json)
        {
            if (b.equiped == true)
            {
                BackgroundName.text = b.display;
                Texture2D tex = Resources.Load<Texture2D>("Sprites/BackgroundTheme/" + b.name);
                BackgroundImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2());
                GameSetting.Background = b.name;
            }
        }
    }
    #endregion

    #region List Song
    /// <summary>
    /// Shows the saved list as it is, at 75 per entry for the scroll extent, e.g. 4 songs give 300.
    /// </summary>
    public void ShowListSong(List<SongJson> json)
    {
        SongScrollView.GetComponent<ScrollRect>().endRect = 75 * json.Count;
        // Indexing by GetChild(i) while destroying works because Destroy is deferred, so
        // childCount does not shrink during the loop.
        for (int i = 0; i < SongScrollView.transform.childCount; i++)
        {
            Destroy(SongScrollView.transform.GetChild(i).gameObject);
        }
        foreach (SongJson d in json)
        {
            GameObject cell = Instantiate(SongCell, SongScrollView.transform);
            CellDefine thisCell = cell.GetComponent<CellDefine>();
            thisCell.Data = d;
            thisCell.SetUI();
        }
        // The loop runs once: exactly one ContinueCell goes after the songs.
        for (int i = 0; i < 1; i++)
        {
            Instantiate(ContinueCell, SongScrollView.transform);
        }
    }

    /// <summary>
    /// Merges the server list into the saved profile. An empty server list falls back to the saved
    /// list. Fewer server songs than saved, or more, or the same count with a name missing locally,
    /// rebuilds and saves the saved list. In those rebuild branches only the saved list is
    /// rewritten and no song cells are made here. When counts match and every server name exists
    /// locally, cells are built from the merge without saving.
    /// </summary>
    public void ShowListSong(List<SongJsonSrv> json)
    {
        SongScrollView.GetComponent<ScrollRect>().endRect = 75 * json.Count;
        for (int i = 0; i < SongScrollView.transform.childCount; i++)
        {
            Destroy(SongScrollView.transform.GetChild(i).gameObject);
        }
        UserData data = Singleton<DataManager>.Instance._UserData;
        List<SongJson> songsFromLocalUser = data.songList;
        // With an empty server list the saved list is shown through the other overload, which adds
        // its own ContinueCell before this one returns.
        if (json.Count.Equals(0))
        {
            ShowListSong(songsFromLocalUser);
            return;
        }
        else
        if (json.Count < songsFromLocalUser.Count)
        {
            print("Delete Old Song");
            songToAdd.Clear();
            jsonSong.Clear();
            songlstSong.Clear();
            songToAddSorted.Clear();
            for (int i = 0; i < json.Count; i++)
            {
                jsonSong.Add(json[i].song);
            }
            for (int i = 0; i < songsFromLocalUser.Count; i++)
            {
                songlstSong.Add(songsFromLocalUser[i].song);
            }
            // Saved names the server no longer lists drop out, since only server songs are kept.
            // These are server names with no saved entry. They are added below as unbought, with
            // zero score.
            List<string> songsNeedToAdd = jsonSong.Except(songlstSong).ToList();
            // Songs the server and saved list share come first, in server order, each taking name,
            // index, price and ads from the server and bought, high score and perfect percent from
            // the saved entry.
            for (int i = 0; i < json.Count; i++)
            {
                for (int j = 0; j < songsFromLocalUser.Count; j++)
                {
                    if (json[i].song.Equals(songsFromLocalUser[j].song))
                    {
                        SongJson songToEncode = new SongJson();
                        songToEncode.index = json[i].index;
                        songToEncode.displayName = json[i].displayName;
                        songToEncode.song = json[i].song;
                        songToEncode.ads = json[i].ads;
                        songToEncode.price = json[i].price;
                        songToEncode.bought = songsFromLocalUser[j].bought;
                        songToEncode.highScore = songsFromLocalUser[j].highScore;
                        songToEncode.perfectPercent = songsFromLocalUser[j].perfectPercent;
                        if (!songToAdd.Contains(songToEncode)) songToAdd.Add(songToEncode);
                    }
                }
            }
            // New server songs are appended after the shared ones, still in server order, so the
            // saved order can differ from server order.
            for (int i = 0; i < json.Count; i++)
            {
                for (int j = 0; j < songsNeedToAdd.Count; j++)
                {
                    if (json[i].song.Equals(songsNeedToAdd[j]))
                    {
                        SongJson songToEncode = new SongJson();
                        songToEncode.index = json[i].index;
                        songToEncode.song = json[i].song;
                        songToEncode.displayName = json[i].displayName;
                        songToEncode.bought = false;
                        songToEncode.ads = json[i].ads;
                        songToEncode.price = json[i].price;
                        songToEncode.highScore = 0;
                        songToEncode.perfectPercent = 0;
                        if (!songToAdd.Contains(songToEncode)) songToAdd.Add(songToEncode);
                    }
                }
            }
            // The saved list is replaced in place and written out at once.
            data.songList.Clear();
            for (int i = 0; i < songToAdd.Count; i++)
            {
                data.songList.Add(songToAdd[i]);
            }
            Singleton<DataManager>.Instance.SaveData(data, Singleton<DataManager>.Instance.UserDataFile);
        }
        else
        if (songsFromLocalUser.Count < json.Count || json.Exists(s => !songsFromLocalUser.Exists(l => l.song.Equals(s.song))))
        {
            // Example: server [A, B, C] and saved [B, D] reach this branch because 2 < 3;
            // songsNeedToAdd is [A, C], the saved list becomes [B with its progress, A, C], and D
            // is dropped. The Exists check also catches equal counts, e.g. server [A, B] with
            // saved [A, C] gives [A, B].
            print(" Update songs from server to local ");
            songToAdd.Clear();
            jsonSong.Clear();
            songlstSong.Clear();
            songToAddSorted.Clear();
            for (int i = 0; i < json.Count; i++)
            {
                jsonSong.Add(json[i].song);
            }
            for (int i = 0; i < songsFromLocalUser.Count; i++)
            {
                songlstSong.Add(songsFromLocalUser[i].song);
            }
            // Except yields the distinct server names with no saved entry of the same name.
            List<string> songsNeedToAdd = jsonSong.Except(songlstSong).ToList();
            for (int i = 0; i < json.Count; i++)
            {
                for (int j = 0; j < songsFromLocalUser.Count; j++)
                {
                    if (json[i].song.Equals(songsFromLocalUser[j].song))
                    {
                        SongJson songToEncode = new SongJson();
                        songToEncode.index = json[i].index;
                        songToEncode.displayName = json[i].displayName;
                        songToEncode.song = json[i].song;
                        songToEncode.ads = json[i].ads;
                        songToEncode.price = json[i].price;
                        songToEncode.bought = songsFromLocalUser[j].bought;
                        songToEncode.highScore = songsFromLocalUser[j].highScore;
                        songToEncode.perfectPercent = songsFromLocalUser[j].perfectPercent;
                        if (!songToAdd.Contains(songToEncode)) songToAdd.Add(songToEncode);
                    }
                }
            }
            for (int i = 0; i < json.Count; i++)
            {
                for (int j = 0; j < songsNeedToAdd.Count; j++)
                {
                    if (json[i].song.Equals(songsNeedToAdd[j]))
                    {
                        SongJson songToEncode = new SongJson();
                        songToEncode.index = json[i].index;
                        songToEncode.song = json[i].song;
                        songToEncode.displayName = json[i].displayName;
                        songToEncode.bought = false;
                        songToEncode.ads = json[i].ads;
                        songToEncode.price = json[i].price;
                        songToEncode.highScore = 0;
                        songToEncode.perfectPercent = 0;
                        if (!songToAdd.Contains(songToEncode)) songToAdd.Add(songToEncode);
                    }
                }
            }
            data.songList.Clear();
            for (int i = 0; i < songToAdd.Count; i++)
            {
                data.songList.Add(songToAdd[i]);
            }
            Singleton<DataManager>.Instance.SaveData(data, Singleton<DataManager>.Instance.UserDataFile);
        }
        else
        {
            // Counts are equal and every server name exists locally, so cells are built in server
            // order from the merged data and nothing is saved.
            print(" Game & Data is UpToDate ");
            for (int i = 0; i < json.Count; i++)
            {
                for (int j = 0; j < songsFromLocalUser.Count; j++)
                {
                    if (json[i].song.Equals(songsFromLocalUser[j].song))
                    {
                        GameObject cell = Instantiate(SongCell, SongScrollView.transform);
                        CellDefine thisCell = cell.GetComponent<CellDefine>();
                        SongJson songToEncode = new SongJson();
                        songToEncode.index = json[i].index;
                        songToEncode.displayName = json[i].displayName;
                        songToEncode.song = json[i].song;
                        songToEncode.ads = json[i].ads;
                        songToEncode.price = json[i].price;
                        songToEncode.bought = songsFromLocalUser[j].bought;
                        songToEncode.highScore = songsFromLocalUser[j].highScore;
                        songToEncode.perfectPercent = songsFromLocalUser[j].perfectPercent;
                        thisCell.Data = songToEncode;
                        thisCell.SetUI();
                    }
                }
            }
        }
        // One ContinueCell closes the list in every branch that reaches here.
        for (int i = 0; i < 1; i++)
        {
            Instantiate(ContinueCell, SongScrollView.transform);
        }
    }

    /// <summary>
    /// Appends one song and saves the profile at once.
    /// </summary>
    private void AddSong(UserData data, SongJson sj)
    {
        data.songList.Add(sj);
        Singleton<DataManager>.Instance.SaveData(data, Singleton<DataManager>.Instance.UserDataFile);
    }
    #endregion

    #region Set Data of user to UI
    /// <summary>
    /// Updates only the diamond count; RefreshUI updates hearts as well.
    /// </summary>
    public void ShowPlayerData(UserData data)
    {
        Diamond.text = data.diamond + "";
    }

    /// <summary>
    /// A coroutine with no wait before yield break, so it runs to the end in the step that starts
    /// it. The player row is found by comparing each score's id as a string with the user's userID;
    /// if no row matches, PlayerPosition stays hidden, and if several match, the last one sets the
    /// text.
    /// </summary>
    public IEnumerator ShowWorldLeaderboard(List<Score> lstscore)
    {
        playerNo = 0;
        playerPos = 0;
        PlayerPosition.SetActive(false);
        UserData user = Singleton<DataManager>.Instance._UserData;
        // The scroll extent is 80 per score, e.g. 25 scores give 2000.
        WorldPlayerTransform.GetComponent<ScrollRect>().endRect = 80 * lstscore.Count;
        foreach (Transform child in WorldPlayerTransform)
        {

            Destroy(child.gameObject);
        }

        if (lstscore.Count > 0)
        {
            for (int i = 0; i < lstscore.Count; i++)
            {
                Score d = lstscore[i];
                if (d.id.ToString().Equals(user.userID))
                {
                    PlayerPosition.SetActive(true);
                    playerNo = i + 1;
                    // The percentage uses rank over count, truncated: rank 3 of 50 gives 3 / 50 *
                    // 100 = 6, so the text says 94%. Ranks at or past count - 1 (the last two
                    // places, e.g. 9 or 10 of 10) get the fixed 5% text instead.
                    if (playerNo < lstscore.Count - 1)
                    {
                        playerPos = 100 - ((int)(((float)playerNo / lstscore.Count) * 100.0f));
                        PlayerPosition.GetComponentInChildren<Text>().text = "You are " + playerPos.ToString() + "% best of the world";
                    }
                    else
                    {
                        PlayerPosition.GetComponentInChildren<Text>().text = "You are 5% best of the world";
                    }
                }
                GameObject cell = Instantiate(WorldPlayerCell, WorldPlayerTransform);
                WorldScoreDefine cellDef = cell.GetComponent<WorldScoreDefine>();
                cellDef.data = lstscore[i];
                cellDef._no = i + 1;
                // A failing SetUI is swallowed so one bad entry does not stop the rest of the list
                // being built.
                try
                {
                    cellDef.SetUI();
                }
                catch { }
            }
        }
        yield break;
    }
    /// <summary>
    /// Like the world list but with no scroll extent, no player percentage and no guard around
    /// SetUI.
    /// </summary>
    public void ShowFriendLeaderboard(List<Score> lstscore)
    {

        foreach (Transform child in FriendPlayerTransform)
            Destroy(child.gameObject);
        if (lstscore.Count > 0)
        {
            for (int i = 0; i < lstscore.Count; i++)
            {
                GameObject cell = Instantiate(FriendPlayerCell, FriendPlayerTransform);
                FriendScoreDefine cellDef = cell.GetComponent<FriendScoreDefine>();
                cellDef.data = lstscore[i];
                cellDef._no = i + 1;
                cellDef.SetUI();
            }
        }
    }
    #endregion

    #region PlayMusic
    /// <summary>
    /// Both analytics events are sent even when music is off and nothing plays. A clip whose name
    /// matches the song and is still playing is left alone; otherwise LoadClip loads and plays it.
    /// </summary>
    public void HandlePlayShort(string songname)
    {
        Singleton<FirebaseController>.Instance.AnalyticsPlayerEvent("Play Demo: " + songname);
        Singleton<UnityAnalyticsController>.Instance.AnalyticsPlayerEvent("Play Demo: " + songname);
        if (!GameSetting.Music)
        {
            return;
        }
        backfromgame = false;
        if (source.isPlaying && source.clip.name.Equals(songname))
        {
            return;
        }
        else
        {
            StartCoroutine(LoadClip(songname));
        }
    }

    /// <summary>
    /// Invoke runs Replay only once; a later replay happens only when SceneEnable or LoadClip
    /// schedules another.
    /// </summary>
    public void PlayShortLoop()
    {
        Invoke("Replay", 15f);
    }

    /// <summary>
    /// Play restarts the current clip from the beginning at full volume, and only when music is on.
    /// </summary>
    public void Replay()
    {
        source.volume = 1f;
        playTime = 1f;
        if (GameSetting.Music)
            source.Play();
    }


    #endregion

    #region Load Game
    /// <summary>
    /// Picks one of three routes: the three songs named next start at once from built-in audio, a
    /// song with both files on disk and marked downloaded starts the game, and anything else is
    /// downloaded if online or gives a notice and a Menu reload if offline. Hearts are spent only
    /// on the routes that start a game, never on a download.
    /// </summary>
    public void HandlePLayClicked(string songname, int songindex)
    {
        Singleton<FirebaseController>.Instance.AnalyticsPlayerEvent("Play " + songname);
        Singleton<UnityAnalyticsController>.Instance.AnalyticsPlayerEvent("Play" + songname);
        // Every save replaces the profile object, so the one saved below is taken afresh.
        data = Singleton<DataManager>.Instance._UserData;
        // With no heart left nothing starts: the notice shows for a moment.
        if (data.heart <= 0)
        {
            NotEnoughHeart.SetActive(true);
            Invoke("HideHeartNotify", 1.5f);
            return;
        }
        // These three names skip all file checks. LoadClip treats a fourth name,
        // EnergyActionOpliftingPop, as built-in too, but here that song goes through the file
        // checks like any downloaded song.
        if (songname.Equals("JustBe") || songname.Equals("Accomplishments") || songname.Equals("Trap_To_The_Future"))
        {
            source.Stop();
            Singleton<AudioController>.Instance.PlayClickSound();
            GameSetting.SongName = songname;
            GameSetting.SongIndex = songindex;
            Loading.SetActive(true);
            animator.enabled = true;
            StartCoroutine(LoadGameSceneAsync());
            // A heart is spent, and the user data and the heart counter are saved before the scene
            // switch, which LoadGameSceneAsync delays by 2 seconds. The next refill time is now
            // plus TimeWaitHeart seconds.
            data.heart--;
            Singleton<DataManager>.Instance.SaveData(data, Singleton<DataManager>.Instance.UserDataFile);
            Singleton<DataManager>.Instance.SaveHeartCounter(DateTime.Now.AddSeconds(GameSetting.TimeWaitHeart).ToString());
        }
        else
        {
            // Either file missing counts as not downloaded, e.g. an mp3 with no json still sends
            // the song to the download route.
            if (!System.IO.File.Exists(Application.persistentDataPath + songSavePath + songname + songExtent) || !System.IO.File.Exists(Application.persistentDataPath + dataSavePath + songname + dataExtent))
            {
                if (CheckInternet() == false)
                {
                    Singleton<UIManager>.Instance.ShowNotify("You need internet connection to download data, pls try again", NotifyType.TapToHide);
                    // The notice stays up and the Menu scene is reloaded one second later through
                    // ChangeSceneDelayed.
                    Invoke("ChangeSceneDelayed", 1f);
                }
                else
                {
                    print("download song and/or data");
                    Singleton<AudioController>.Instance.PlayClickSound();
                    Singleton<GameController>.Instance.ChangeScene("Downloading");
                    Singleton<AWSController>.Instance.DownloadSongnData(songname, songindex);
                    GameSetting.SongName = songname;
                    GameSetting.SongIndex = songindex;
                }
            }
            else
            if (System.IO.File.Exists(Application.persistentDataPath + songSavePath + songname + songExtent) && System.IO.File.Exists(Application.persistentDataPath + dataSavePath + songname + dataExtent))
            {
                // songindex indexes the saved songList directly, so it must be in range for that
                // list. A song whose files exist but whose downloaded flag is false is downloaded
                // again.
                if (Singleton<DataManager>.Instance._UserData.songList[songindex].downloaded == true)
                {
                    Singleton<AudioController>.Instance.PlayClickSound();
                    string path = Application.persistentDataPath + dataSavePath + songname + dataExtent;
                    string json = File.ReadAllText(path);
                    // A json file under 10 characters is treated as incomplete and downloaded
                    // again instead of played.
                    if (json.Length < 10)
                    {
                        if (CheckInternet() == false)
                        {
                            Singleton<UIManager>.Instance.ShowNotify("You need internet connection to download data, pls try again ", NotifyType.TapToHide);
                            Invoke("ChangeSceneDelayed", 1f);
                        }
                        else
                        {
                            Singleton<AudioController>.Instance.PlayClickSound();
                            Singleton<GameController>.Instance.ChangeScene("Downloading");
                            Singleton<AWSController>.Instance.DownloadSongnData(songname, songindex);
                            GameSetting.SongName = songname;
                            GameSetting.SongIndex = songindex;
                        }
                    }
                    else
                    {
                        Singleton<AudioController>.Instance.PlayClickSound();
                        // This route mutes the source by setting its volume to 0, while the
                        // built-in route above stops it.
                        source.volume = 0f;
                        GameSetting.SongName = songname;
                        GameSetting.SongIndex = songindex;
                        Loading.SetActive(true);
                        animator.enabled = true;
                        StartCoroutine(LoadGameSceneAsync());
                        data.heart--;
                        Singleton<DataManager>.Instance.SaveData(data, Singleton<DataManager>.Instance.UserDataFile);
                        Singleton<DataManager>.Instance.SaveHeartCounter(DateTime.Now.AddSeconds(GameSetting.TimeWaitHeart).ToString());
                    }
                }
                else
                {
                    if (CheckInternet() == false)
                    {
                        Singleton<UIManager>.Instance.ShowNotify("You need internet connection to download data, pls try again", NotifyType.TapToHide);
                        Invoke("ChangeSceneDelayed", 1f);
                    }
                    else
                    {
                        Singleton<AudioController>.Instance.PlayClickSound();
                        Singleton<GameController>.Instance.ChangeScene("Downloading");
                        Singleton<AWSController>.Instance.DownloadSongnData(songname, songindex);
                        GameSetting.SongName = songname;
                        GameSetting.SongIndex = songindex;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reloads the Menu scene, invoked one second after an offline notice.
    /// </summary>
    void ChangeSceneDelayed()
    {
        Singleton<GameController>.Instance.ChangeScene("Menu");
    }


    /// <summary>
    /// Invoked 1.5 seconds after the no-heart notice appears.
    /// </summary>
    void HideHeartNotify()
    {
        NotEnoughHeart.SetActive(false);
    }

    /// <summary>
    /// Waits 2 seconds of scaled game time while the loading panel and animator run, then asks
    /// GameController for the Game scene; StopAllCoroutines in SceneDisable cancels it within that
    /// window.
    /// </summary>
    IEnumerator LoadGameSceneAsync()
    {
        yield return new WaitForSeconds(2f);
        Singleton<GameController>.Instance.ChangeScene("Game");
    }

    /// <summary>
    /// Hearts show as count over maximum, e.g. 3 hearts with a maximum of 5 show "3/5".
    /// </summary>
    public void RefreshUI(UserData data)
    {
        Heart.text = data.heart.ToString() + "/" + GameSetting.MaximumHeart;
        Diamond.text = data.diamond + "";
    }

    /// <summary>
    /// The timer text is shown exactly as the caller formats it.
    /// </summary>
    public void SetHeartTimer(string time)
    {
        HeartTimer.enabled = true;
        HeartTimer.text = time;
    }

    public void HideHeartTimer()
    {
        HeartTimer.enabled = false;
    }
    #endregion
    #endregion

    #region GamePlay
    IEnumerator LoadClip(string songname)
    {
        if (songname.Equals("JustBe") || songname.Equals("Accomplishments") || songname.Equals("EnergyActionOpliftingPop") || songname.Equals("Trap_To_The_Future"))
        {
            source.clip = Resources.Load<AudioClip>("Music/" + songname);
            if(GameSetting.Music)
            {
                playTime = 1f;
                source.volume = 1f;
                source.Play();
            }
        }
        else
        {
            string path = "file://" + Application.persistentDataPath + songSavePath + songname + songExtent;
            WWW www = new WWW(path);
            yield return www;
            // On an error the message is printed and source keeps its previous clip.
            if (!string.IsNullOrEmpty(www.error))
            {
                print(www.error + "");
            }
            else
            {
                source.clip = www.GetAudioClipCompressed();
                if (GameSetting.Music)
                {
                    playTime = 1f;
                    source.volume = 1f;
                    source.Play();
                }
            }
        }
        // Runs after the clip has loaded and started, so the replay restarts the new preview from
        // its beginning.
        Invoke("Replay", 15f);
    }

    /// <summary>
    /// Reports only whether a carrier or local network is available, not whether any server
    /// actually answers; no network gives false.
    /// </summary>
    bool CheckInternet()
    {
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            return true;
        else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            return true;
        else
            return false;
    }
    #endregion
}
