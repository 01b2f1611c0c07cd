/*
 * Runs one play session of a falling-note rhythm game. It loads a song's note timeline and audio,
 * spawns pooled note objects as the song clock reaches each note's time, and scores the good and
 * perfect hits reported back to it. Each run ends with a rewind offer, a game-over panel or a win
 * panel that pays gems and saves high scores. SceneEnable starts each pass by resetting state,
 * wiring buttons and starting the countdown and audio coroutines; Update then drives a small state
 * machine on gameState with Pause, Playing and End. After the last note in normal mode a big node
 * leads into endless loops, each re-entering SceneEnable with Time.timeScale raised by 0.25 and
 * the audio pitch matched to it. Counters live in fields shared by these methods, in GameSetting
 * values and in the UserData held by DataManager, which several paths change and save.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using System;
using System.IO;
using Evvezo.Utils;
using Newtonsoft.Json;
using System.Linq;

/// <summary>
/// Has to be started through SceneEnable and left through SceneDisable; Update stays idle until
/// SetupData sets sceneEnable.
/// </summary>
public class PianoController : Singleton<PianoController>
{
    [Header("AutoPlay")]
    public bool AutoPlayEnable;

    /// <summary>
    /// When set, SetupMusic and DeseriliazeData return at once, so no clip and no note data are
    /// loaded.
    /// </summary>
    public bool TestBlockBar;

    #region Icon
    [Header("Objects")]
    public GameObject BlockBarObj;
    public GameObject ControlZoneObj;
    public GameObject GameZoneObj;
    #endregion


    #region BlockBar
    [Header("Block Bar")]
    public SpriteRenderer BlockBar;
    public Sprite[] BarTheme;
    [Header("Prefab")]
    public GameObject Node;
    public GameObject NodeGift;
    public GameObject NodeBig;
    public AudioSource audioSource;
    [Header("Variable")]
    private int index;
    /// <summary>
    /// Number of notes in the loaded song; a value of zero sends the player back to the menu in
    /// SetupPreGame.
    /// </summary>
    private int nodeCount;
    private int nodeGift;
    /// <summary>
    /// Notes counted through OnCounter in the current pass; reaching nodeCount ends the normal
    /// pass.
    /// </summary>
    private int nodeCounting;
    /// <summary>
    /// Two thirds of nodeCount, handed to each spawned node.
    /// </summary>
    private int nodeChange;
    /// <summary>
    /// Endless loops started so far; CheckEndlessMode adds one per loop and Gamewin uses it to size
    /// the total-perfect ratio.
    /// </summary>
    private int endlessCounter;
    private GameObject[] PerfectTextObj = new GameObject[4];
    #endregion

    #region Timer;
    /// <summary>
    /// Scaled seconds since the pass began; unlike timer it keeps running while paused or ended.
    /// </summary>
    private float gameTimer = 0f;
    public float GameTimer { get { return gameTimer; } }
    /// <summary>
    /// Song clock that releases notes; it advances only in Playing, and a rewind takes 4 seconds
    /// off it.
    /// </summary>
    private float timer = 0f;
    #endregion

    #region Data
    /// <summary>
    /// Parsed note timeline; SceneDisable clears it so the next song is read again, while endless
    /// loops keep and reuse it.
    /// </summary>
    private MusicDataJson datareader;
    #endregion

    #region State
    public GameState gameState;
    public GameState _gameState
    {
        get
        {
            return gameState;
        }
        set
        {
            gameState = value;
        }
    }
    /// <summary>
    /// Carries over between endless loops; only the normal-mode branch of CheckEndlessMode resets
    /// it.
    /// </summary>
    private int score = 0;
    /// <summary>
    /// Perfects of any node type across all loops, used for the total ratio in Gamewin.
    /// </summary>
    private int perfect = 0;
    private int star = 0;
    /// <summary>
    /// Notes counted in normal mode only; it is the divisor of the perfect ratios in GameOver and
    /// RewardTutorial.
    /// </summary>
    private int counter = 0;
    /// <summary>
    /// Gems and hearts granted by the latest win, kept so DoubleRewardFinishVideo can grant the
    /// same amounts once more.
    /// </summary>
    private int diamond = 0;
    private int heart = 0;
    /// <summary>
    /// Set once the End state has been handled, so Update does not repeat the end steps every
    /// frame.
    /// </summary>
    private bool callEnd;
    /// <summary>
    /// Mirrors whether gameState is Pause; PauseGame flips it to choose between pausing and
    /// resuming.
    /// </summary>
    private bool pause;

    #endregion

    #region UI
    [Header("UI In-Game")]
    public GameObject UI;
    public Text txtScore;
    public Animator scoreText;
    public Image textTutorial;
    public Image HandTutorial;
    public Image imgCounter;
    public Text textStart;
    public Text textEndless;

    [Header("UI Rewind")]
    public GameObject panelRewind;
    public Text txtRewindCounter;
    public Text txtRewindScore;
    public Text txtRewindCash;
    public Text txtWaitingRewind;
    public Button btnRewindbyAds;
    public Button btnRewindbyCash;
    public Button btnCloseRewind;
    /// <summary>
    /// Set by PianoTimeRewind so the pending HideRewindPanel timer does not end the run.
    /// </summary>
    private bool rewindSuccess;
    /// <summary>
    /// Seconds left on the rewind offer, shown rounded while the panel is up.
    /// </summary>
    private float rewindcounter;
    private int rewindCashValue;
    /// <summary>
    /// Rewinds bought in this run; each one raises the price of the next.
    /// </summary>
    private int rewindTime;
    public RewindType rewindType;
    private GameObject tmp;
    
    /// <summary>
    /// Number of nodes captured at the end of the run, which is how far index steps back after a
    /// rewind.
    /// </summary>
    private int nodeDeath;

    [Header("UI Gameover")]
    public GameObject panelGameover;
    public Text txtGameover;
    public Text txtTryAgain;
    public Text txtSongName;
    public Text txtEndgameScore;
    public Text txtPerfectRatio;
    public Text txtBestScore;
    public Button btnMenu;
    public Button btnReplay;
    public Button btnShare;

    [Header("UI GameWin")]
    public GameObject panelGamewin;
    public Text txtCongrat;
    public Text txtSongNamew;
    public Text txtEndgameTotalScorew;
    public Text txtPerfectRatiow;
    public Text txtTotalPerfecrRatiow;
    public Text txtBestScorew;
    public Button btnMenuw;
    public Button btnReplayw;
    public Button btnSharew;
    public GameObject[] stars;
    public GameObject DoubleReward;

    [Header("UI Reward")]
    public GameObject panelReward;
    public Text txtReward;

    [Header("Sprite")]
    public Sprite[] sptImage;
    #endregion

    private bool count = true;
    [Header("Particle")]
    public GameObject parNormal;
    public GameObject parPerfect;
    [Range(-2f, 2f)]
    public float parCenterX;
    [Range(-2f, 2f)]
    public float parCenterY;
    public float parCenterYoffset;
    private GameObject parCenter;
    public GameObject perfectText;
    public GameObject[] parCollision;
    #region Range
    [Range(0, 5)]
    public float offsetX;
    [Range(0, 5)]
    public float offsetY;
    #endregion

    [Header("Color")]
    public Color32[] color;
    public Color32[] center;

    #region Text
    /// <summary>
    /// Time scale of the current pass, restored after a pause or a rewind: 1 in normal mode, 1.25
    /// and up in endless mode.
    /// </summary>
    private float tempTimeScale;
    #endregion

    [Header("Background - Animation")]
    public bool isShowAnimation;
    /// <summary>
    /// A third of nodeCount; when currentCounting reaches it the background animation is triggered.
    /// </summary>
    private int nodeToShow;
    /// <summary>
    /// Perfect hits on Normal nodes in this pass; stored as the normal-mode perfect count before
    /// the first endless loop.
    /// </summary>
    private int currentPerfect;
    private int currentCounting;
    public Transform BackgroundTransform;
    public GameObject[] BackgroundsAnim;
    private GameObject BackgroundAnim;

    #region Reward
    /// <summary>
    /// Target of the win-panel gem counter; countDiamond climbs toward it while countdiamond is
    /// set.
    /// </summary>
    private float rewardDiamond = 0f;
    private float countDiamond;
    private bool countdiamond;
    #endregion

    private bool sceneEnable;
    private bool shareable;
    /// <summary>
    /// These flags keep the replay and menu buttons from running twice; SetupPreGame turns them
    /// back on.
    /// </summary>
    private bool restartable;
    private bool menuable;

    [Header("Info")]
    public Image playerAvatar;
    public Text playerScore;

    [Header("Data")]
    private UserData data;

    [Header("Notify")]
    public GameObject Notify;

    [Header("Combo Perfect")]
    public GameObject TxtCombo;
    [Range(1, 10)]
    public int CountToPerfectCombo;
    /// <summary>
    /// Length of the current run of perfect Normal nodes with consecutive order numbers; any good
    /// hit resets it.
    /// </summary>
    private int perfectComboCount;
    private int tempPerfect;
    /// <summary>
    /// Order number of the last perfect Normal node that extended or restarted the combo.
    /// </summary>
    private int tempIndexP;
    private float tempTime;

    /// <summary>
    /// Holds the single status label on screen; ShowStatusText destroys the old entry before adding
    /// the next.
    /// </summary>
    public List<GameObject> perfectT = new List<GameObject>(1);

    [Range(0, 100)]
    public int perfectToShow = 50;

    [Header("Trail Define")]
    private Gradient trailDefine;
    public string ScreenshotName = "screenshot.png";

    /// <summary>
    /// Effect prefab spawned under the bar for each counted note, picked by ObjectCollisionDefine
    /// from the current speed.
    /// </summary>
    private GameObject collisionObj;

    [Header("Object Pool")]
    public int nodeIndexPool;
    public int barPerfectIndexPool;
    private ObjectPooler objectPooler;
    private Vector3 pos;

    /// <summary>
    /// Starts a pass, both the first one and every endless loop. SetupData must come before
    /// SetupPreGame, since it clears the button listeners that SetupPreGame adds back through
    /// SetupButton. The two coroutines run only up to their first wait here, so setting gameState
    /// to Pause afterwards keeps notes from spawning until PlayGame switches to Playing after
    /// GameSetting.TimeWait.
    /// </summary>
    public void SceneEnable()
    {
        // Does nothing unless the game scene is the active UI scene.
        if(!GameController.Instance._SceneUI.Equals(SceneUI.Game))
        {
            return;
        }

        objectPooler = ObjectPooler.SharedInstance;


        SetupData();
        DeleteNode();
        SetupPreGame();
        SetupObjectPool();
        ShowPlayerAvatar();
        CheckEndlessMode();
        StartCoroutine(PlayGame());
        StartCoroutine(PlayAudio(4.28f));
        gameState = GameState.Pause;
    }

    /// <summary>
    /// Seeds Unity's random generator from the clock; the int cast keeps the low 32 bits of the
    /// tick count, so each pass gets different node positions.
    /// </summary>
    public void SetupObjectPool()
    {
        UnityEngine.Random.InitState((int)DateTime.Now.Ticks);
    }

    /// <summary>
    /// The avatar and the best-score badge appear only for players past the tutorial who have a
    /// stored user name.
    /// </summary>
    void ShowPlayerAvatar()
    {
        if(DataManager.Instance._UserData.passedtutorial && !string.IsNullOrEmpty(DataManager.Instance._UserData.userName))
        {
            playerAvatar.transform.parent.gameObject.SetActive(true);
            playerAvatar.enabled = true;
            playerScore.enabled = true;
            SetPlayerInfo();
        }
        else
        {
            playerAvatar.transform.parent.gameObject.SetActive(false);
            playerAvatar.enabled = false;
            playerScore.enabled = false;
        }

        // The ready sound plays only before a normal pass, not between endless loops.
        if(!GameSetting.EndlessMode)
        {
            AudioController.Instance.PlayReadySound();
        }

    }
    /// <summary>
    /// Shows the stored best score for the current song next to the avatar. The badge's grandparent
    /// object is shown when the stored best is above the running score and hidden when they are
    /// equal, such as a best of 0 at the start of a new song.
    /// </summary>
    void SetPlayerInfo()
    {
        data = DataManager.Instance._UserData;
        if(data.songList[GameSetting.SongIndex].highScore > score)
        {
            playerAvatar.transform.parent.transform.parent.gameObject.SetActive(true);
        }
        playerScore.gameObject.SetActive(true);
        playerScore.text = data.songList[GameSetting.SongIndex].highScore.ToString();
        if(data.songList[GameSetting.SongIndex].highScore.Equals(score))
        {
            playerScore.gameObject.SetActive(false);
            playerAvatar.transform.parent.transform.parent.gameObject.SetActive(false);
        }
        // The avatar is requested through the Facebook Graph API with the user id; on success its
        // texture becomes the avatar sprite, and on error the message is only printed.
        if(!string.IsNullOrEmpty(data.userID))
        {
            string id = data.userID + "/picture?type=square&width=50&height=50";

            FB.API(id, HttpMethod.GET, result =>
            {
                if (!String.IsNullOrEmpty(result.Error))
                {
                    print("get player avatar error: " + result.Error);
                }
                else
                {
                    var tex = result.Texture;
                    playerAvatar.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2());
                }
            });
        }
    }
    #region Scene
    /// <summary>
    /// Leaves the game scene: hides the play objects, deactivates tagged nodes and stops every
    /// coroutine on this component. Clearing datareader makes the next SceneEnable parse the song
    /// again.
    /// </summary>
    public void SceneDisable()
    {
        BlockBarObj.SetActive(false);
        ControlZoneObj.SetActive(false);
        GameZoneObj.SetActive(false);
        DeleteNode();
        StopAllCoroutines();
        datareader = null;
        if (DataManager.Instance._UserData != null)
            UIManager.Instance.RefreshUI(DataManager.Instance._UserData);
    }


    #endregion

    /// <summary>
    /// In endless mode each pass raises Time.timeScale by 0.25, from 1 to 1.25 to 1.5 and so on,
    /// and sets the audio pitch to match. That keeps the song and the timer, which adds scaled
    /// delta time, in step. Normal mode resets the scale, score and perfects. The collision effect
    /// is picked after the scale is set, so it matches the new speed.
    /// </summary>
    void CheckEndlessMode()
    {
        if(GameSetting.EndlessMode)
        {
            Time.timeScale += 0.25f;
            audioSource.pitch = Time.timeScale;
            tempTimeScale = Time.timeScale;
            endlessCounter++;
        }
        else
        {
            tempTimeScale = 1;
            score = 0;
            perfect = 0;
            txtScore.text = score.ToString();
            Time.timeScale = 1;
            endlessCounter = 0;
        }
        collisionObj = ObjectCollisionDefine();
    }

    #region Setup
    /// <summary>
    /// Prefab i is chosen when GameSetting.Background contains the text i+1, and each later match
    /// destroys the earlier instance, so the highest matching index wins. A value containing "13"
    /// matches prefabs 0, 2 and 12, and prefab 12 stays if the array is that long.
    /// </summary>
    void SetupBackground()
    {

        for (int i = 0; i < BackgroundsAnim.Count(); i++)
        {
            if(GameSetting.Background.Contains((i+1).ToString()))
            {
                Destroy(BackgroundAnim);
                BackgroundAnim = Instantiate(BackgroundsAnim[i], this.BackgroundTransform);
            }
        }
    }
    /// <summary>
    /// Picks the bar sprite whose name equals GameSetting.BarName and loads the effect prefab of
    /// the same name from Resources for ParticlePerfect; with no match both keep their earlier
    /// values.
    /// </summary>
    void SetupBlockBar()
    {
        foreach (var item in BarTheme)
        {
            if(item.name.Equals(GameSetting.BarName))
            {
                BlockBar.sprite = item;
                parCenter = Resources.Load("Prefabs/BlockBarsEffect/" + GameSetting.BarName) as GameObject;
            }
        }
    }
    /// <summary>
    /// Adds the end-panel and rewind-panel handlers. It runs on every pass, so SetupData has to
    /// clear the listeners first or each tap would run once for every pass played.
    /// </summary>
    void SetupButton()
    {
        btnReplay.onClick.AddListener(() =>
        {
            AudioController.Instance.PlayClickSound();
            // A replay costs a heart through ReplayGame and shows an interstitial unless the song
            // is named Accomplishments or ads are removed, then stops all coroutines and starts a
            // new pass.
            if (restartable)
            {
                ReplayGame();
                if (!GameSetting.SongName.Equals("Accomplishments") && !data.removeads)
                AdsService.Instance.ShowInterstitialAds();
                restartable = false;
                StopAllCoroutines();
                SceneEnable();
                RealDeleteNode();
            }
            
        });

        btnMenu.onClick.AddListener(() =>
        {
            AudioController.Instance.PlayClickSound();
            // Going to the menu also marks the tutorial as passed and saves, so later runs take
            // the passed-tutorial paths in this class.
            if (menuable)
            {
                var data = DataManager.Instance._UserData;
                if (!GameSetting.SongName.Equals("Accomplishments") && !data.removeads)
                AdsService.Instance.ShowInterstitialAds();
                SceneDisable();
                menuable = false;
                if (!data.passedtutorial)
                {
                    data.passedtutorial = true;
                    DataManager.Instance.SaveData(data, DataManager.Instance.UserDataFile);
                }
                GameController.Instance.ChangeScene("Menu");
                UIManager.Instance.BackFromGame();
                RealDeleteNode();

            }
        });

        btnShare.onClick.AddListener(() =>
        {
            ButtonShare();
        });

        btnReplayw.onClick.AddListener(() =>
        {
            AudioController.Instance.PlayClickSound();
            if (restartable)
            {
                ReplayGame();
                if (!GameSetting.SongName.Equals("Accomplishments") && !data.removeads)
                AdsService.Instance.ShowInterstitialAds();
                restartable = false;
                SceneEnable();
                RealDeleteNode();
            }

        });

        btnMenuw.onClick.AddListener(() =>
        {
            AudioController.Instance.PlayClickSound();
            if (menuable)
            {
                var data = DataManager.Instance._UserData;
                if (!GameSetting.SongName.Equals("Accomplishments") && !data.removeads)
                AdsService.Instance.ShowInterstitialAds();
                SceneDisable();
                menuable = false;
                if (!data.passedtutorial)
                {
                    data.passedtutorial = true;
                    DataManager.Instance.SaveData(data, DataManager.Instance.UserDataFile);
                }
                GameController.Instance.ChangeScene("Menu");
                UIManager.Instance.BackFromGame();
                // A player with a user name also reloads the scores through
                // DreamloController.GetAllScores when leaving from the win panel.
                if(data.userName != null)
                StartCoroutine(DreamloController.Instance.GetAllScores());
            }
            RealDeleteNode();
        });
        btnSharew.onClick.AddListener(() =>
        {
            ButtonShare();
        });

        btnRewindbyAds.onClick.AddListener(() =>
        {
            AudioController.Instance.PlayClickSound();

            // Without a connection the notice is shown instead, and HideNotify then closes the
            // rewind panel and ends the run.
            if (CheckInternet())
            {
                AdsService.Instance.ShowRewardedVideoAds(TypeReward.Rewind);
            }
            else
                ShowNotify("Please checking your internet connection and try again");

        });

        btnRewindbyCash.onClick.AddListener(() =>
        {
            AudioController.Instance.PlayClickSound();
            RewindByCash();
        });

        // Declining the rewind ends the run at once rather than waiting for the offer timer.
        btnCloseRewind.onClick.AddListener(() =>
        {
            AudioController.Instance.PlayClickSound();
            StartCoroutine(CloseRewindPanel(rewindType));
        });

    }

    /// <summary>
    /// Resets combo tracking, starts loading the song audio, takes the user data and enables
    /// Update. Clearing every button listener here is what lets SetupButton add them again without
    /// duplicates.
    /// </summary>
    void SetupData()
    {
        tempIndexP = 0;
        nodeCounting = 0;
        perfectComboCount = 0;
        // Zeroed here and set again by CheckEndlessMode later in SceneEnable.
        tempTimeScale = 0;
        SetupMusic(GameSetting.SongName);
        data = DataManager.Instance._UserData;
        sceneEnable = true;

        count = true;
        DataManager.Instance._Scene = global::Scene.Game;

        btnReplay.onClick.RemoveAllListeners();
        btnMenu.onClick.RemoveAllListeners();
        btnShare.onClick.RemoveAllListeners();

        btnReplayw.onClick.RemoveAllListeners();
        btnMenuw.onClick.RemoveAllListeners();
        btnSharew.onClick.RemoveAllListeners();

        btnRewindbyAds.onClick.RemoveAllListeners();
        btnRewindbyCash.onClick.RemoveAllListeners();
        btnCloseRewind.onClick.RemoveAllListeners();

        panelGameover.SetActive(false);
        panelGamewin.SetActive(false);

        ControlZoneObj.SetActive(true);
        GameZoneObj.SetActive(true);
        BlockBarObj.SetActive(true);

        BlockBarObj.GetComponent<SpriteRenderer>().sortingOrder = 0;
        textStart.gameObject.SetActive(false);
        
    }

    /// <summary>
    /// Resets the per-pass clocks and counters, prepares the countdown UI, the bar, the background
    /// and the buttons, and makes sure note data is present.
    /// </summary>
    void SetupPreGame()
    {
        timer = 0;
        gameTimer = 0;
        timeWait = 0;

        rewardDiamond = 0;
        countDiamond = 0;
        countdiamond = false;

        index = 0;
        nodeCount = 0;
        nodeGift = -1;

        callEnd = false;

        GameSetting.CurrentPerfect = 0;
        nodeChange = 0;
        nodeToShow = 0;
        currentPerfect = 0;
        currentCounting = 0;

        counter = 0;
        shareable = true;
        menuable = true;
        restartable = true;
        txtScore.enabled = true;

        rewindSuccess = false;
        // The rewind price and rewind count are reset only before a normal pass, so the rising
        // price carries across the endless loops of one run.
        if (!GameSetting.EndlessMode)
        {
            rewindCashValue = GameSetting.RewindCashValue;
            rewindTime = 0;
            imgCounter.enabled = true;
            imgCounter.transform.gameObject.SetActive(true);
            imgCounter.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            textTutorial.gameObject.SetActive(true);


            textTutorial.enabled = true;
            HandTutorial.enabled = true;
            HandTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector2(-144, -330);
        }
        else
        {
            imgCounter.enabled = false;
            textTutorial.enabled = false;
            HandTutorial.enabled = false;
        }
        imgCounter.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        imgCounter.GetComponent<Image>().sprite = sptImage[2];
        DeleteNode();
        SetupBlockBar();
        SetupBackground();
        SetupButton();

        stars[0].SetActive(false);
        stars[1].SetActive(false);
        stars[2].SetActive(false);
        // With no parsed data the coroutine reads the song. It runs synchronously up to its first
        // yield, so datareader and the derived counts are set before this method goes on, unless
        // reading fails. Endless loops take the else branch and reuse the same data.
        if (datareader == null)
        {
            StartCoroutine(DeseriliazeData(GameSetting.SongName));
        }
        else
        {
            nodeCount = datareader.MusicData.Count;

            // A song with no notes returns the player to the menu with an error notice and skips
            // the rest of the setup.
            if (nodeCount.Equals(0))
            {
                GameController.Instance.ChangeScene("Menu");
                UIManager.instance.ShowNotify("Song error", NotifyType.AutoHide);
                return;
            }
            // Integer division happens before rounding, so 10 notes give nodeChange 6 and
            // nodeToShow 3.
            nodeChange = Mathf.RoundToInt(2 * nodeCount / 3);

            nodeToShow = Mathf.RoundToInt(nodeCount / 3);
        }

        // Length of the countdown that Update runs down and GameTutorial animates against.
        timeWait = GameSetting.TimeWait;
        GameSetting.VeloYMini = 700;
        menuable = true;

        restartable = true;
    }

    /// <summary>
    /// Deactivates every active object tagged Node without destroying it; FindGameObjectsWithTag
    /// returns only active objects, so nodes that are already inactive are untouched.
    /// </summary>
    void DeleteNode()
    {
        var node = GameObject.FindGameObjectsWithTag("Node");
        foreach (var item in node)
        {
            item.SetActive(false);
        }
    }
    /// <summary>
    /// Destroys the active Node-tagged objects instead of only hiding them.
    /// </summary>
    void RealDeleteNode()
    {
        var node = GameObject.FindGameObjectsWithTag("Node");
        foreach (var item in node)
        {
            Destroy(item);
        }
    }
    /// <summary>
    /// Three song names ship as Resources clips and load at once; any other song is read from
    /// persistent storage by LoadClip over later frames.
    /// </summary>
    void SetupMusic(string songname)
    {
        if (TestBlockBar)
            return;

        if (songname.Equals("JustBe") || songname.Equals("Accomplishments") || songname.Equals("Trap_To_The_Future"))
        {
            audioSource.clip = Resources.Load("Music/" + songname) as AudioClip;
            audioSource.time = 0;
        }
        else
        {
            StartCoroutine(LoadClip(songname));
        }

    }
    #endregion
    /// <summary>
    /// Reads the song's note timeline as JSON, from Resources for the three bundled names or
    /// otherwise from Data/Songs/Json under persistentDataPath. It then fills datareader, nodeCount
    /// and the one-third and two-thirds marks.
    /// </summary>
    IEnumerator DeseriliazeData(string songname)
    {
        if (TestBlockBar)
            yield break;

        string jsondata = string.Empty;

        if (songname.Equals("JustBe") || songname.Equals("Accomplishments") || songname.Equals("Trap_To_The_Future"))
        {
            jsondata = Resources.Load<TextAsset>("MusicData/" + songname).ToString();
        }
        else
        {
            jsondata = File.ReadAllText(Application.persistentDataPath + "/Data/Songs/Json/" + songname + ".json");
        }

        if (jsondata != null)
        {
            datareader = JsonConvert.DeserializeObject<MusicDataJson>(jsondata);
            nodeCount = datareader.MusicData.Count;
            nodeChange = Mathf.RoundToInt(2 * nodeCount / 3);
            nodeToShow = Mathf.RoundToInt(nodeCount / 3);
        }
        else
        {
            Debug.Log("data null");
        }
        yield return null;
    }

    /// <summary>
    /// After the countdown, hides the tutorial UI, plays the go sound and switches to Playing,
    /// which lets Update start the song clock and spawn notes. The start text shows for one second,
    /// in normal mode only.
    /// </summary>
    IEnumerator PlayGame()
    {
        yield return new WaitForSeconds(GameSetting.TimeWait);
        imgCounter.enabled = false;
        textTutorial.enabled = false;
        textTutorial.gameObject.SetActive(false);
        HandTutorial.enabled = false;
        AudioController.Instance.PlayGoSound();
        txtScore.enabled = true;
        scoreText.gameObject.SetActive(true);
        if (!GameSetting.EndlessMode)
        {
            textStart.gameObject.SetActive(true);
        }
        StartCoroutine(DisableTextStart(1f));
        gameState = GameState.Playing;
    }

    IEnumerator DisableTextStart(float timer)
    {
        yield return new WaitForSeconds(timer);
        textStart.gameObject.SetActive(false);
    }

    /// <summary>
    /// Starts the song at full volume after the given delay. It runs apart from PlayGame, so the
    /// two delays together decide how the music lines up with the first notes.
    /// </summary>
    IEnumerator PlayAudio(float timer)
    {
        yield return new WaitForSeconds(timer);
        audioSource.volume = 1;
        audioSource.Play();
    }

    /// <summary>
    /// Countdown in scaled seconds, set from GameSetting.TimeWait each pass and lowered every
    /// frame; GameTutorial reads it.
    /// </summary>
    float timeWait = 0f;
    /// <summary>
    /// Drives the pass by gameState. Playing advances the song clock and spawns due notes. Pause
    /// ticks the rewind counter while its panel is up. End is handled once per run through callEnd:
    /// normal mode offers a rewind that leads to game over, or goes straight to game over during
    /// the tutorial, and endless mode offers a rewind that leads to the win panel. The P key
    /// toggles pause at any time.
    /// </summary>
    void Update()
    {
        if (!sceneEnable)
            return;

        gameTimer += Time.deltaTime;
        timeWait -= Time.deltaTime;
        GameTutorial();
        if (gameState.Equals(GameState.Playing))
        {
            timer += Time.deltaTime;
            GameUpdate();
            pause = false;
        }
        else if (gameState.Equals(GameState.Pause))
        {
            pause = true;
            if (panelRewind.activeSelf)
            {
                rewindcounter -= Time.deltaTime;
                txtRewindCounter.text = Mathf.RoundToInt(rewindcounter).ToString();
            }
        }
        else if (gameState.Equals(GameState.End) && !callEnd)
        {
            // Speed returns to 1 so the end panels and their timers run at normal pace, and the
            // rewind offer starts from its full length.
            Time.timeScale = 1;
            rewindcounter = GameSetting.RewindTimeCounter;
            // Stopping coroutines here cancels any PlayGame or effect coroutines still pending
            // before the end panels start their own.
            StopAllCoroutines();
            if (!GameSetting.EndlessMode)
            {
                tempTime = audioSource.time;
                callEnd = true;
                if (!DataManager.Instance._UserData.passedtutorial)
                {
                    // During the tutorial there is no rewind offer; game over follows after half a
                    // second.
                    Invoke("GameOver", 0.5f);
                    return;
                }
                rewindType = RewindType.Gameover;
                audioSource.Pause();
                // Takes a snapshot of the nodes on screen, which PianoTimeRewind moves back if the
                // player rewinds.
                FindAllNodes();
                AudioController.Instance.PlayEndSound();
                StartCoroutine(RewindPanel(rewindType));

            }
            else if (GameSetting.EndlessMode && DataManager.Instance._UserData.passedtutorial)
            {
                rewindType = RewindType.Gamewin;
                callEnd = true;
                audioSource.Pause();
                FindAllNodes();
                AudioController.Instance.PlayEndSound();
                StartCoroutine(RewindPanel(rewindType));
            }
        }
        // The win panel's gem figure counts up at 15 per second toward rewardDiamond, so a 45-gem
        // reward takes 3 seconds at time scale 1.
        if (panelGamewin.activeSelf && countdiamond && countDiamond < rewardDiamond)
        {
            countDiamond += 15 * Time.deltaTime;
            txtReward.text = Mathf.RoundToInt(countDiamond).ToString();
        }
        if(Input.GetKeyDown(KeyCode.P))
        {
            PauseGame();
        }
    }

    /// <summary>
    /// Spawns at most one note per frame. When the song clock passes the next note's timeAppear, a
    /// pooled node is placed above the screen at an x from CalculateNodeX and started. Several
    /// notes due in the same frame are spawned over the following frames. It stops once index is
    /// past the last note.
    /// </summary>
    void GameUpdate()
    {
        if (gameState.Equals(GameState.Pause))
            return;

        if (index > nodeCount - 1)
        {
            return;
        }

        if (timer >= datareader.MusicData[index].timeAppear)
        {
            // The first note passes 1000 as its gap, which CalculateNodeX treats as the signal to
            // center it and restart the walk from the middle.
            if (index.Equals(0))
            {
                var obj = objectPooler.GetPooledObject(nodeIndexPool);
                obj.transform.position = new Vector3(CalculateNodeX(1000, 0), GameSetting.GameHeight, -1f);
                NodeController node = obj.GetComponent<NodeController>();
                node.nodeID = datareader.MusicData[index].nodeID;
                node.nodeOrder = index;
                node.NodeStart();
                obj.SetActive(true);
                obj.GetComponent<TimeBody>().TimeBodyStart();
            }

            if (index >= 1)
            {
                var obj = objectPooler.GetPooledObject(nodeIndexPool);
                // The gap to the previous note sets the sideways step. The result is clamped to
                // 0.9–4.7 here, while CalculateNodeX keeps its own unclamped result as the next
                // starting point.
                float width = datareader.MusicData[index].timeAppear - datareader.MusicData[index - 1].timeAppear;
                obj.transform.position = new Vector3(Mathf.Clamp(CalculateNodeX(width, index), 0.9f, 4.7f), GameSetting.GameHeight, -1f);
                NodeController node = obj.GetComponent<NodeController>();
                node.nodeID = datareader.MusicData[index].nodeID;
                node.nodeOrder = index;
                node.nodeChange = nodeChange;
                node.NodeStart();

                obj.SetActive(true);
                obj.GetComponent<TimeBody>().TimeBodyStart();

                // In endless mode the last note schedules the audio stop after 4 seconds and the
                // next loop after 5, both in scaled time.
                if (index.Equals(nodeCount - 1) && GameSetting.EndlessMode)
                {
                    Invoke("EndlessMode", 5f);
                    Invoke("StopAudioInEndlessMode", 4f);
                }
            }
            index++;
        }
    }
    bool checkclosetnode(Vector3 trns)
    {
        if (BlockBarMovement.Instance.BlockBarPos.x >= trns.x - 1)
        {
            if (BlockBarMovement.Instance.BlockBarPos.x <= trns.x + 1)
            {
                if (Mathf.Abs(trns.y - BlockBarMovement.Instance.BlockBarPos.y) < 0.5f)
                    return false;
            }
        }
        return true;
    }


    IEnumerator blockbarMove(Vector3 pos)
    {
        yield return new WaitForSeconds(2.3f);
        BlockBar.transform.position = pos;
    }
    void StopAudioInEndlessMode()
    {
        audioSource.Stop();
    }

    #region Rewind
    /// <summary>
    /// After half a second, pauses the game, puts the bar behind the panel and shows the rewind
    /// offer with a record message and a price, then starts the offer timer. The price is the base
    /// cost times one plus the rewinds already bought: with a base of 10 the first rewind costs 10,
    /// the second 20 and the third 30.
    /// </summary>
    IEnumerator RewindPanel(RewindType type)
    {
        int hscore = 0;
        rewindSuccess = false;
        yield return new WaitForSeconds(0.5f);
        BlockBarObj.GetComponent<SpriteRenderer>().sortingOrder = -1;
        gameState = GameState.Pause;
        panelRewind.SetActive(true);
        List<SongJson> songlist = DataManager.Instance._UserData.songList;
        // The stored best for the current song is looked up by name; a song missing from the list
        // counts as a best of 0.
        foreach (var item in songlist)
        {
            if (item.song.Equals(GameSetting.SongName))
            {
                hscore = item.highScore;
            }
        }

        if (score > hscore)
        {
            txtRewindScore.text = "You have hit a new record " + score;
        }
        else
        {
            txtRewindScore.text = "Wanna get more score than " + score;
        }

        if (rewindTime.Equals(0))
        {
            rewindCashValue = GameSetting.RewindCashValue;
        }
        else
        {
            rewindCashValue = GameSetting.RewindCashValue * (1 + rewindTime);
        }

        txtRewindCash.text = "x" + rewindCashValue;

        StartCoroutine(HideRewindPanel(type));
        yield return null;
    }

    /// <summary>
    /// Ends the offer when its timer runs out. If a rewind was taken meanwhile it only restores the
    /// bar's sorting order; otherwise it closes the panel and goes to game over or to the win
    /// panel, by the given type.
    /// </summary>
    public IEnumerator HideRewindPanel(RewindType type)
    {
        yield return new WaitForSeconds(GameSetting.RewindTimeCounter);
        BlockBarObj.GetComponent<SpriteRenderer>().sortingOrder = 0;
        if (rewindSuccess)
            yield break;

        panelRewind.SetActive(false);
        switch (type)
        {
            case RewindType.Gameover:
                Invoke("GameOver", 0.5f);
                break;
            case RewindType.Gamewin:
                Gamewin();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Same outcome as the timer in HideRewindPanel, but immediate; it is used when the player
    /// declines and when a notice closes.
    /// </summary>
    IEnumerator CloseRewindPanel(RewindType type)
    {
        panelRewind.SetActive(false);
        switch (type)
        {
            case RewindType.Gameover:
                Invoke("GameOver", 0.5f);
                break;
            case RewindType.Gamewin:
                Gamewin();
                break;
            default:
                break;
        }
        yield return null;
    }

    /// <summary>
    /// Nodes captured by FindAllNodes at the end of a run.
    /// </summary>
    List<GameObject> gameobj = new List<GameObject>();
    void FindAllNodes()
    {
        gameobj.Clear();
        var node = GameObject.FindGameObjectsWithTag("Node");
        foreach (var item in node)
        {
            gameobj.Add(item);
        }
    }

    /// <summary>
    /// Applies a bought rewind. It raises the rewind count, flags success, and moves each captured
    /// node below y 5 back toward its TimeBody.tempV over one second through Move, then deactivates
    /// all nodes a second later. nodeDeath records how many were captured so the caller can step
    /// index back and spawn them again. The first entry of gameobj is read, so it must hold at
    /// least one node.
    /// </summary>
    public void PianoTimeRewind()
    {
        rewindTime++;
        rewindSuccess = true;
        int index = gameobj[0].GetComponent<NodeController>().nodeOrder;
        nodeDeath = gameobj.Count;
        foreach (var item in gameobj)
        {
            if(item.transform.position.y < 5)
            {
                StartCoroutine(item.transform.Move(item.GetComponent<TimeBody>().tempV, 1));
            }
        }
        Invoke("DeleteNode", 1);
    }

    /// <summary>
    /// Pays for a rewind with gems and resumes play. Without enough gems it shows a notice and
    /// returns, and HideNotify then closes the rewind panel and ends the run.
    /// </summary>
    void RewindByCash()
    {
        panelRewind.SetActive(false);
        UserData data = DataManager.Instance._UserData;
        if (data.diamond >= rewindCashValue)
        {
            data.diamond -= rewindCashValue;
            PianoTimeRewind();
            DataManager.Instance.SaveData(data, DataManager.Instance.UserDataFile);
        }
        else
        {
            ShowNotify("You are not enough diamond");
            return;
        }

        FirebaseController.Instance.AnalyticsPlayerEvent("Revive By Cash " + rewindCashValue);
        UnityAnalyticsController.Instance.AnalyticsPlayerEvent("Revive By Cash " + rewindCashValue);
        // The song clock goes back 4 seconds and index steps back by the captured nodes so they
        // spawn again. Play resumes at 1.1 seconds but the audio only at 5.1, so the clock runs
        // the 4 seconds it lost before the music, paused at the end, picks up again. callEnd stays
        // set until the audio resumes.
        timer -= 4;
        index -= nodeDeath;
        txtScore.enabled = true;
        Time.timeScale = tempTimeScale;
        Invoke("newstartagain", 1.1f);
        Invoke("hiderewindwiating", 4);
        Invoke("rewindaudio", 5.1f);
        nodeDeath = 0;
    }

    /// <summary>
    /// Resumes after a rewind paid for by an ad, with the same clock, index and delayed-audio steps
    /// as the gem path but no charge.
    /// </summary>
    public void RewindByAds()
    {
        FirebaseController.Instance.AnalyticsPlayerEvent("Revive By Ads");
        UnityAnalyticsController.Instance.AnalyticsPlayerEvent("Revive By Ads");
        panelRewind.SetActive(false);
        PianoTimeRewind();
        timer -= 4;
        index -= nodeDeath;
        txtScore.enabled = true;
        Time.timeScale = tempTimeScale;
        Invoke("newstartagain", 1.1f);
        Invoke("hiderewindwiating", 4);
        Invoke("rewindaudio", 5.1f);
        nodeDeath = 0;
    }
    /// <summary>
    /// Returns to Playing 1.1 seconds into a rewind, once the nodes have moved back, and shows the
    /// waiting text until hiderewindwiating hides it.
    /// </summary>
    void newstartagain()
    {
        BlockBarObj.GetComponent<SpriteRenderer>().sortingOrder = 0;
        txtWaitingRewind.gameObject.SetActive(true);
        panelRewind.SetActive(false);
        gameState = GameState.Playing;
        txtScore.enabled = true;

    }
    void hiderewindwiating()
    {
        txtWaitingRewind.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clearing callEnd here lets a later End state be handled again.
    /// </summary>
    void rewindaudio()
    {
        callEnd = false;
        audioSource.UnPause();
    }
    #endregion



    /// <summary>
    /// Toggles pause. A time scale of 0 stops every scaled timer, and resuming restores the pass's
    /// own scale rather than 1, so the endless speed is kept.
    /// </summary>
    void PauseGame()
    {
        pause = !pause;
        if (pause)
        {
            gameState = GameState.Pause;
            audioSource.Pause();
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = tempTimeScale;
            gameState = GameState.Playing;
            audioSource.UnPause();
        }
    }

    /// <summary>
    /// Turns a finished normal pass into endless mode. It sets the endless flag for the next
    /// SceneEnable, drops a big node at a random x between 1.6 and 4 above the play area, plays the
    /// win sound after a second and starts the first endless loop after 9.5 seconds.
    /// </summary>
    void InstanceNodeBig()
    {
        GameSetting.EndlessMode = true;
        count = true;
        GameObject bigNode = Instantiate(NodeBig);
        float random = UnityEngine.Random.Range(1.6f, 4f);
        bigNode.transform.position = new Vector3(random, GameSetting.GameHeight + 2, 0f);
        Invoke("EndlessMode", 9.5f);
        Invoke("PlayHandShake", 1f);
    }
    void PlayHandShake()
    {
        AudioController.Instance.PlayWinSound();
    }

    /// <summary>
    /// Starts the next loop through SceneEnable, whose CheckEndlessMode raises the speed again.
    /// </summary>
    void EndlessMode()
    {
        // A time scale of exactly 1 means the normal pass just ended, so the normal-mode score and
        // the perfects on the song's notes are stored before the sped-up loops.
        if (Time.timeScale.Equals(1))
        {
            GameSetting.PerfectInNornamMode = currentPerfect;
            GameSetting.ScoreInNormalMode = score;
        }
        SceneEnable();
    }

    /// <summary>
    /// Picks the x of the next note from the time gap to the previous one and from
    /// GameSetting.PosGenPrevious, which it also updates, so successive calls form a random walk
    /// across the play width. Wider gaps allow bigger steps.
    /// </summary>
    float CalculateNodeX(float timeSub, int index)
    {
        #region Variable
        float pos = 0;
        float width = 0;
        #endregion

        #region Calculate
        // Step sizes by gap, as fractions of InstantWidth: over 0.5 s gives 0.375, over 0.3 s
        // gives 0.3, over 0.2 s gives 0.125, over 0.1 s gives 0.05, and anything shorter gives
        // 1/30.
        if (timeSub > 0.5f)
        {
            width = 0.375f * GameSetting.InstantWidth;
        }
        else if (timeSub > 0.3f && timeSub <= 0.5f)
        {
            width = 0.3f * GameSetting.InstantWidth;
        }
        else if (timeSub <= 0.3f && timeSub > 0.2f)
        {
            width = 0.125f * GameSetting.InstantWidth;
        }
        else if (timeSub <= 0.2f && timeSub > 0.1f)
        {
            width = 0.05f * GameSetting.InstantWidth;
        }
        else if (timeSub <= 0.1f)
        {
            width = (1f / 30) * GameSetting.InstantWidth;
        }


        if (GameSetting.PosGenPrevious.Equals(0))
        {
            pos = 0;
        }

        if (GameSetting.PosGenPrevious != 0)
        {
            pos = GameSetting.PosGenPrevious + width;
        }
        #endregion

        #region Random
        float stepSide = UnityEngine.Random.Range(0f, 1f);
        float jitterSide = UnityEngine.Random.Range(0f, 1f);

        // The gap 1000 marks the first note: it goes to the middle, InstantWidth / 2, which also
        // becomes the previous position.
        if (timeSub == 1000)
        {
            width = GameSetting.InstantWidth / 2f;
            stepSide = 1;
            GameSetting.PosGenPrevious = width;

            return width;
        }


        // Two random draws each pick a side with even odds. One flips the step to the left; the
        // other adds or subtracts a whole-number jitter from 0 up to the floor of GameWidth/120.
        if (stepSide <= 0.5f)
        {
            width = -width;
        }

        if (jitterSide <= 0.5f)
        {
            pos = -Mathf.Floor(UnityEngine.Random.Range(0f, 1f) * (GameSetting.GameWidth / 120f)) + GameSetting.PosGenPrevious + width;
        }
        if (jitterSide > 0.5f)
        {
            pos = Mathf.Floor(UnityEngine.Random.Range(0f, 1f) * (GameSetting.GameWidth / 120f)) + GameSetting.PosGenPrevious + width;
        }


        // A position at or left of half the bar width is pushed right by twice the band's step,
        // for example 0.75 of InstantWidth for gaps over 0.5 s. With InstantWidth 5.4, a previous
        // position of 2.7, a 0.4 s gap, a left step and no jitter, the position is 2.7 − 1.62 =
        // 1.08; if half the bar width were 1.2, it becomes 1.08 + 3.24 = 4.32.
        if (pos <= GameSetting.BarWidth / 2f)
        {
            if (timeSub > 0.5f)
            {
                pos = pos + 0.75f * GameSetting.InstantWidth;
                GameSetting.PosGenPrevious = pos;
                return pos;
            }
            else if (timeSub > 0.3f && timeSub <= 0.5f)
            {
                pos = pos + 0.6f * GameSetting.InstantWidth;
                GameSetting.PosGenPrevious = pos;
                return pos;
            }
            else if (timeSub <= 0.3f && timeSub > 0.2f)
            {
                pos = pos + 0.25f * GameSetting.InstantWidth;
                GameSetting.PosGenPrevious = pos;
                return pos;
            }
            else if (timeSub <= 0.2f && timeSub > 0.1f)
            {
                pos = pos + 0.1f * GameSetting.InstantWidth;
                GameSetting.PosGenPrevious = pos;
                return pos;
            }
            else if (timeSub <= 0.1f)
            {
                pos = pos + (1f / 15) * GameSetting.InstantWidth;
                GameSetting.PosGenPrevious = pos;
                return pos;
            }
        }
        // The same correction mirrored at the right edge pulls the position left by twice the
        // band's step.
        if (pos >= GameSetting.InstantWidth - GameSetting.BarWidth / 2f)
        {
            if (timeSub > 0.5f)
            {
                pos = pos - 0.75f * GameSetting.InstantWidth;
                GameSetting.PosGenPrevious = pos;
                return pos;
            }
            else if (timeSub > 0.3f && timeSub <= 0.5f)
            {
                pos = pos - 0.6f * GameSetting.InstantWidth;
                GameSetting.PosGenPrevious = pos;
                return pos;
            }
            else if (timeSub <= 0.3f && timeSub > 0.2f)
            {
                pos = pos - 0.25f * GameSetting.InstantWidth;
                GameSetting.PosGenPrevious = pos;
                return pos;
            }
            else if (timeSub <= 0.2f && timeSub > 0.1f)
            {
                pos = pos - 0.1f * GameSetting.InstantWidth;
                GameSetting.PosGenPrevious = pos;
                return pos;
            }
            else if (timeSub <= 0.1f)
            {
                pos = pos - (1f / 15) * GameSetting.InstantWidth;
                GameSetting.PosGenPrevious = pos;
                return pos;
            }
        }

        // Positions inside both edges are kept as they are.
        GameSetting.PosGenPrevious = pos;

        #endregion
        return pos;
    }

    /// <summary>
    /// Records one counted note and spawns the current collision effect under the bar. In normal
    /// mode the last note leads one second later to the endless lead-in for players past the
    /// tutorial, or to the tutorial reward otherwise. When a third of the notes have been counted,
    /// the background animator is triggered; its BAnimationTimeline time says when to turn it off,
    /// and 1000 leaves it running.
    /// </summary>
    public void OnCounter()
    {
        nodeCounting++;
        currentCounting++;
        Instantiate(collisionObj, BlockBarObj.transform);
        if (!GameSetting.EndlessMode)
        {
            counter++;

            if (nodeCounting.Equals(nodeCount) && data.passedtutorial)
            {
                Invoke("InstanceNodeBig", 1);
            }
            else if (nodeCounting.Equals(nodeCount) && !data.passedtutorial)
            {
                Invoke("RewardTutorial", 1f);
            }
        }
        if (currentCounting.Equals(nodeToShow))
        {
            Animator animator = BackgroundAnim.GetComponent<Animator>();
            BAnimationTimeline background = BackgroundAnim.GetComponent<BAnimationTimeline>();
            if(animator != null && background != null)
            {
                animator.enabled = true;
                animator.SetTrigger("IsShow");
                if (background.time.Equals(1000))
                {
                    return;
                }
                Invoke("HideBackgroundAnimation", background.time);
            }
        }
    }

    void HideBackgroundAnimation()
    {
        Animator animator = BackgroundAnim.GetComponent<Animator>();
        animator.enabled = false;
    }
    /// <summary>
    /// Handles a good but not perfect hit. It breaks the perfect combo, adds 2 for Mini and 1 for
    /// most other types, and marks a gift for Big and Gift nodes, Gift adding no points. The
    /// best-score badge follows the score once it reaches the stored best.
    /// </summary>
    public void OnScoreChange(NodeType type, Vector3 v3)
    {
        perfectComboCount = 0;
        StartCoroutine(ParticleNormal(v3));
        switch (type)
        {
            case NodeType.Mini:
                score += 2;
                break;
            case NodeType.Normal:
                score += 1;
                break;
            case NodeType.Big:
                score += 1;
                GameSetting.Gift = true;
                break;
            case NodeType.Gift:
                GameSetting.Gift = true;
                break;
            default:
                score += 1;
                break;
        }
        txtScore.text = score.ToString();

        ShowStatusText("GOOD");
        if (!data.passedtutorial)
        {
            return;
        }

        if (score >= data.songList[GameSetting.SongIndex].highScore && playerScore.enabled)
        {
            playerScore.text = score.ToString();
        }
    }

    /// <summary>
    /// Handles a perfect hit. Most types add 3; Normal nodes also feed the combo, keyed on their
    /// order number.
    /// </summary>
    public void OnPerfectChange(NodeType type, Vector3 v3, int index)
    {
        switch (type)
        {
            case NodeType.Mini:
                score += 3;
                perfect++;
                break;
            case NodeType.Normal:
                perfect++;
                currentPerfect++;

                //Check Combo
                if (index - tempIndexP == 1)
                {
                    // With CountToPerfectCombo 3 and perfects on nodes 1, 2, 3 and 4: node 1 makes
                    // the count 1 and adds 3. Node 2 makes it 2, which is bumped to 3, adding (3 −
                    // 2) × 3 = 3. Node 3 makes it 4 and adds 6, and node 4 adds 9. The bump lets
                    // the multiplier reach 1 on the second node of a run and grow by one per node
                    // after that.
                    perfectComboCount++;
                    tempIndexP = index;

                    if (perfectComboCount == CountToPerfectCombo - 1)
                    {
                        perfectComboCount++;
                    }

                    if (perfectComboCount > CountToPerfectCombo - 1)
                    {
                        score += (perfectComboCount - (CountToPerfectCombo - 1)) * 3;
                    }
                    else
                    {
                        score += 3;
                    }
                }
                else if (index - tempIndexP > 1)
                {
                    // A gap in order numbers starts a new run at this node with a count of 0; an
                    // order number at or below the last one adds 3 and leaves the combo as it is.
                    tempIndexP = index;
                    perfectComboCount = 0;
                    score += 3;
                }
                else
                {
                    score += 3;
                }
                break;
            case NodeType.Big:
                score += 3;
                perfect++;
                GameSetting.Gift = true;
                break;
            case NodeType.Gift:
                GameSetting.Gift = true;
                score += 3;
                perfect++;
                break;
            default:
                score += 3;
                perfect++;
                break;
        }
        // Counted for every perfect type; GameOver and RewardTutorial divide it by counter.
        GameSetting.CurrentPerfect++;
        StartCoroutine(ParticlePerfect(v3));
        ParGamePlay.Instance.CreateStart();
        scoreText.SetTrigger("perfect");
        ShowStatusText("PERFECT");
        txtScore.text = score.ToString();
        if (!data.passedtutorial)
        {
            return;
        }

        if (score >= data.songList[GameSetting.SongIndex].highScore && playerScore.enabled)
        {
            playerScore.text = score.ToString();
        }
    }

    /// <summary>
    /// Shows the hit label, one label at a time. When the combo count is above CountToPerfectCombo
    /// − 1 the multiplier is appended, for example PERFECT X2 when the count is 4 with
    /// CountToPerfectCombo 3. Good hits reset the count first, so they show no multiplier.
    /// </summary>
    void ShowStatusText(string text)
    {
        if(perfectT.Count == 0)
        {
            GameObject textStatus = Instantiate(perfectText, UI.transform);
            textStatus.GetComponent<Text>().text = perfectComboCount > CountToPerfectCombo - 1 ? text + " X" + (perfectComboCount - (CountToPerfectCombo - 1)) : text;
            perfectT.Add(textStatus);
        }
        else
        {
            Destroy(perfectT[0].gameObject);
            perfectT.RemoveAt(0);
            GameObject textStatus = Instantiate(perfectText, UI.transform);
            textStatus.GetComponent<Text>().text = perfectComboCount > CountToPerfectCombo - 1 ? text + " X" + (perfectComboCount - (CountToPerfectCombo - 1)) : text;
            perfectT.Add(textStatus);
        }
    }
    /// <summary>
    /// Spawns 3 or 4 particles, since the int Range excludes 5, 0.02 s apart and raised by offsetY.
    /// Each gets a random palette color and a scale from 0.4 to 0.8 and is parented to this object.
    /// </summary>
    IEnumerator ParticleNormal(Vector3 trns)
    {
        int num = UnityEngine.Random.Range(3, 5);
        for (int i = 0; i < num; ++i)
        {
            yield return new WaitForSeconds(0.02f);
            GameObject go = Instantiate(parNormal, new Vector3(trns.x, trns.y + offsetY, trns.z), Quaternion.identity);
            go.GetComponent<SpriteRenderer>().color = color[UnityEngine.Random.Range(0, color.Length)];
            float rndS = UnityEngine.Random.Range(0.4f, 0.8f);
            go.transform.localScale = new Vector3(rndS, rndS, rndS);
            go.transform.parent = transform;
        }
    }
    /// <summary>
    /// Same burst with the perfect prefab, plus the bar effect loaded by SetupBlockBar.
    /// </summary>
    IEnumerator ParticlePerfect(Vector3 trns)
    {
        int num = UnityEngine.Random.Range(3, 5);
        Vector3 barPos = BlockBarMovement.Instance.BlockBarPos;
        Instantiate(parCenter, BlockBarObj.transform);
        for (int i = 0; i < num; ++i)
        {
            yield return new WaitForSeconds(0.02f);
            GameObject go = Instantiate(parPerfect, new Vector3(trns.x, trns.y + offsetY, trns.z), Quaternion.identity);
            go.GetComponent<SpriteRenderer>().color = color[UnityEngine.Random.Range(0, color.Length)];
            float rndS = UnityEngine.Random.Range(0.4f, 0.8f);
            go.transform.localScale = new Vector3(rndS, rndS, rndS);
            go.transform.parent = transform;
        }
    }
    /// <summary>
    /// Animates the pre-start countdown from timeWait. The branches are checked in order, so they
    /// split the last 3 seconds into (2.2, 3] shrinking sprite 2, (2.1, 2.2] resetting the scale
    /// and switching to sprite 1, (1.2, 2.1] shrinking, (1.1, 1.2] switching to sprite 0, and (0,
    /// 1.1] shrinking again. The hand moves right at 170 units per second until 1.5 seconds remain,
    /// then left at 250.
    /// </summary>
    void GameTutorial()
    {
        if(timeWait <= 0)
        {
            textEndless.enabled = false;
            return;
        }
        if (!GameSetting.EndlessMode)
        {
            textEndless.enabled = false;
            if(timeWait <= 3f && timeWait > 2.2f)
            {
                imgCounter.GetComponent<Image>().sprite = sptImage[2];      
                imgCounter.GetComponent<RectTransform>().localScale -= new Vector3(1, 1, 1) * 0.7f * Time.deltaTime;
                textTutorial.GetComponent<RectTransform>().localScale -= new Vector3(1, 1, 1) * 0.1f * Time.deltaTime;
            }
            else if (Mathf.Abs(timeWait - 2.2f) < 0.1f)
            {
                imgCounter.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                imgCounter.GetComponent<Image>().sprite = sptImage[1];
                textTutorial.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            }
            else if (timeWait < 2.2f && timeWait > 1.2f)
            {
                imgCounter.GetComponent<RectTransform>().localScale -= new Vector3(1, 1, 1) * 0.7f * Time.deltaTime;
                textTutorial.GetComponent<RectTransform>().localScale -= new Vector3(1, 1, 1) * 0.15f * Time.deltaTime;
            }
            else if (Mathf.Abs(timeWait - 1.2f) < 0.1f)
            {
                imgCounter.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                imgCounter.GetComponent<Image>().sprite = sptImage[0];
                textTutorial.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            }
            else if (timeWait < 1.2f && timeWait > 0f)
            {
                imgCounter.GetComponent<RectTransform>().localScale -= new Vector3(1, 1, 1) * 0.7f * Time.deltaTime;
                textTutorial.GetComponent<RectTransform>().localScale -= new Vector3(1, 1, 1) * 0.2f * Time.deltaTime;
            }

            if ((timeWait <= GameSetting.TimeWait && timeWait > 1.5f))
            {
                HandTutorial.GetComponent<RectTransform>().anchoredPosition += new Vector2(170, 0) * Time.deltaTime;
            }
            else if (timeWait <= 1.5f && timeWait > 0)
            {
                HandTutorial.GetComponent<RectTransform>().anchoredPosition -= new Vector2(250, 0) * Time.deltaTime;
            }
        }
        else
        {
            // In endless mode the tutorial elements are hidden by zero scale, and the endless text
            // shows during the countdown only while the speed is below 1.5, which is the first
            // loop at 1.25.
            try
            {
                imgCounter.transform.localScale = new Vector3(0, 0, 0);
                textTutorial.transform.localScale = new Vector3(0, 0, 0);
                HandTutorial.transform.localScale = new Vector3(0, 0, 0);
            }
            catch(Exception)
            {

            }
            if (timeWait > 0 && Time.timeScale < 1.5f)
            {
                textEndless.enabled = true;
            }
            else
            {
                textEndless.enabled = false;
            }

        }
    }

    /// <summary>
    /// Finishes the tutorial pass. It marks the tutorial passed and saves, shows a reduced win
    /// panel, and rates perfects over counted notes for stars before granting the reward and saving
    /// the score. A gift here gives 1 heart or 5 gems with even odds, and the flag is cleared
    /// before GameWinReward so the gift is not paid twice.
    /// </summary>
    void RewardTutorial()
    {
        var data = DataManager.Instance._UserData;
        data.passedtutorial = true;
        DataManager.Instance.SaveData(data, DataManager.Instance.UserDataFile);
        panelGamewin.SetActive(true);
        AudioController.Instance.PlayWinSound();
        txtSongNamew.text = "Accomplishments";
        txtEndgameTotalScorew.enabled = true;
        txtEndgameTotalScorew.text = "Score : " + score.ToString();
        txtScore.enabled = false;
        txtScore.text = score.ToString();
        int perfectrate = Mathf.RoundToInt(Mathf.Floor((float)GameSetting.CurrentPerfect / counter * 100));
        txtPerfectRatiow.text = "Perfect:" + perfectrate + " %";
        foreach (var item in stars)
        {
            item.transform.parent.gameObject.SetActive(true);
        }
        // Stars: 80 % and up gives 3, 31–79 % gives 2, 2–30 % gives 1, and 0 or 1 % gives none.
        if (perfectrate >= 80)
        {
            StartCoroutine(SetStar(3));
            star = 3;

        }
        else if (perfectrate < 80 && perfectrate > 30)
        {
            StartCoroutine(SetStar(2));
            star = 2;
        }
        else if (perfectrate <= 30 && perfectrate > 1)
        {
            StartCoroutine(SetStar(1));
            star = 1;
        }

        txtScore.transform.parent.gameObject.SetActive(false);
        txtTotalPerfecrRatiow.enabled = false;
        btnReplayw.gameObject.SetActive(false);
        btnSharew.gameObject.SetActive(false);
        txtBestScorew.gameObject.SetActive(false);
        txtBestScorew.transform.parent.gameObject.SetActive(false);
        txtBestScorew.transform.parent.transform.parent.GetComponent<Image>().enabled = false;
        BlockBarObj.SetActive(false);
        BlockBarObj.transform.position = new Vector3(2.7f, -2.75f, 0f);
        if (GameSetting.Gift)
        {
            panelReward.SetActive(true);
            int random = UnityEngine.Random.Range(0,2);
            if (random.Equals(0))
            {
                txtReward.text = " + " + 1;
                data.heart += 1;
            }
            else if (random.Equals(1))
            {
                txtReward.text = " + " + 5;
                data.diamond += 5;
            }
            GameSetting.Gift = false;
        }
        GameWinReward(data);
        SaveScore(score, perfectrate);
    }

    /// <summary>
    /// Ends an endless run with the win panel. It stops coroutines before starting the star
    /// coroutine and turns endless mode off. It shows the higher of the score and the stored best,
    /// saves the score with the normal-pass perfect ratio, rates stars, pays the reward and hides
    /// VFXUI-tagged objects.
    /// </summary>
    public void Gamewin()
    {
        print("Game win");
        playerScore.gameObject.SetActive(false);
        playerAvatar.transform.parent.transform.parent.gameObject.SetActive(false);
        rewindTime = 0;
        DeleteNode();
        BlockBarObj.SetActive(false);
        BlockBarObj.transform.position = new Vector3(2.7f, -2.75f, 0f);
        StopAllCoroutines();
        rewindCashValue = GameSetting.RewindCashValue;

        panelGamewin.SetActive(true);
        DoubleReward.SetActive(true);
        panelReward.SetActive(false);
        txtCongrat.enabled = false;
        foreach (var item in stars)
        {
            item.transform.parent.gameObject.SetActive(true);
        }

        txtScore.enabled = false;
        txtScore.transform.parent.gameObject.SetActive(true);
        txtTotalPerfecrRatiow.enabled = true;
        txtEndgameTotalScorew.enabled = true;
        btnReplayw.gameObject.SetActive(true);
        btnSharew.gameObject.SetActive(true);
        txtBestScorew.gameObject.SetActive(true);
        txtBestScorew.transform.parent.transform.parent.GetComponent<Image>().enabled = true;
        txtBestScorew.transform.parent.gameObject.SetActive(true);




        GameSetting.GameWin = true;
        GameSetting.EndlessMode = false;
        UserData data = DataManager.Instance._UserData;
        int highscore = 0;
        string displayname = string.Empty;
        foreach (var item in data.songList)
        {
            if(item.song.Equals(GameSetting.SongName))
            {
                highscore = item.highScore;
                displayname = item.displayName;
            }
        }
        callEnd = true;
        audioSource.Stop();
        txtSongNamew.text = displayname;
        txtEndgameTotalScorew.text = "Score:" + score.ToString();

        // The first ratio covers only the normal pass; the total covers every loop. With 100
        // notes, 2 endless loops and 150 perfects, the total is 150 / 300 = 50 %.
        int ratio = Mathf.RoundToInt(Mathf.Floor((float)GameSetting.PerfectInNornamMode / nodeCount * 100));
        txtPerfectRatiow.text = "Perfect:" + ratio + " %";

        int tRatio = Mathf.RoundToInt(Mathf.Floor((float)perfect / (nodeCount + endlessCounter * nodeCount) * 100));
        txtTotalPerfecrRatiow.text = "Total Perfect:" + tRatio + " %";

        txtEndgameTotalScorew.text = "Total Score:" + score;
        Time.timeScale = 1;
        countdiamond = true;
        audioSource.pitch = Time.timeScale;
        if (score > highscore)
        {
            txtBestScorew.text = "Best Score:" + score;
        }
        else
        {
            txtBestScorew.text = "Best Score:" + highscore;
        }
        SaveScore(score, ratio);
        star = 0;
        if (ratio >= 80)
        {
            StartCoroutine(SetStar(3));
            star = 3;

        }
        else if (ratio < 80 && ratio > 30)
        {
            StartCoroutine(SetStar(2));
            star = 2;
        }
        else if (ratio <= 30 && ratio > 1)
        {
            StartCoroutine(SetStar(1));
            star = 1;
        }
        GameWinReward(data);
        GameObject[] vfxUI = GameObject.FindGameObjectsWithTag("VFXUI");
        foreach (var item in vfxUI)
        {
            item.SetActive(false);
        }
        if (!data.passedtutorial)
        {
            data.passedtutorial = true;
            DataManager.Instance.SaveData(data, DataManager.Instance.UserDataFile);
        }
        FirebaseController.Instance.AnalyticsPlayerEvent("GameWin " + score + " / Perfect" + ratio + " / Total Perfect " + tRatio);
        UnityAnalyticsController.Instance.AnalyticsPlayerEvent("GameWin ", new Dictionary<string, object>() { { "Score", score }, { "Perfect", perfect }, { "Total perfect", tRatio } });
    }

    /// <summary>
    /// Turns on the first count stars half a second apart; it has to start after the caller's
    /// StopAllCoroutines or it would be cancelled.
    /// </summary>
    IEnumerator SetStar(int count)
    {
        for (int i = 0; i < count; i++)
        {
            yield return new WaitForSeconds(0.5f);
            stars[i].SetActive(true);
        }
    }

    /// <summary>
    /// Shows the game-over panel. It clears nodes, hides the bar, stops coroutines and endless
    /// mode, restores speed and pitch, and fills in the score, the best score and the perfect
    /// ratio. Tutorial players see a try-again layout without the share button.
    /// </summary>
    public void GameOver()
    {
        playerScore.gameObject.SetActive(false);
        playerAvatar.transform.parent.transform.parent.gameObject.SetActive(false);
        DeleteNode();
        BlockBarObj.SetActive(false);
        BlockBarObj.transform.position = new Vector3(2.7f, -2.75f, 0f);
        StopAllCoroutines();
        GameSetting.EndlessMode = false;
        panelGameover.SetActive(true);
        UserData data = DataManager.Instance._UserData;
        int highscore = 0;
        string displayname = string.Empty;
        if (!data.passedtutorial)
        {
            panelGameover.transform.GetChild(3).GetComponent<HorizontalLayoutGroup>().spacing = -210;
            btnShare.gameObject.SetActive(false);
            txtGameover.enabled = false;
            txtTryAgain.enabled = true;
        }
        else
        {
            panelGameover.transform.GetChild(3).GetComponent<HorizontalLayoutGroup>().spacing = -100;
            btnShare.gameObject.SetActive(true);
            txtGameover.enabled = true;
            txtTryAgain.enabled = false;
        }
        audioSource.Stop();
        Time.timeScale = 1;
        countdiamond = true;
        audioSource.pitch = Time.timeScale;
        foreach (var item in data.songList)
        {
            if (item.song.Equals(GameSetting.SongName))
            {
                highscore = item.highScore;
                displayname = item.displayName;
            }
        }
        callEnd = true;
        txtScore.enabled = false;
        txtSongName.text = displayname;
        txtEndgameScore.text = "Score:" + score.ToString();
        // With no counted notes the ratio shows as 0 % rather than dividing by zero; otherwise 7
        // perfects over 10 notes shows 70 %.
        if (counter.Equals(0))
        {
            txtPerfectRatio.text = "0 %";
        }
        else
        {
            int ratio = Mathf.RoundToInt(Mathf.Floor((float)GameSetting.CurrentPerfect / counter * 100));
            txtPerfectRatio.text = "Perfect:" + ratio + " %";
        }
        txtBestScore.text = "Best Score:" + highscore;
        GameObject[] vfxUI = GameObject.FindGameObjectsWithTag("VFXUI");
        foreach (var item in vfxUI)
        {
            item.SetActive(false);
        }
        FirebaseController.Instance.AnalyticsPlayerEvent("GameOver " + score);
        UnityAnalyticsController.Instance.AnalyticsPlayerEvent("GameOver " + score);
    }

    /// <summary>
    /// Pays a win in gems by play count and stars, then saves and refreshes the UI. With
    /// GameSetting.TimesPlay after its increment, a first play pays 45 for 3 stars, 20 for 2 and 10
    /// for 1. A second play pays 20 for 3 stars and 15 for 2, and a third pays 20 for 3 stars. The
    /// 45 and third-play rewards reset the count to 0. Any other case, found by rewardDiamond still
    /// being 0 from SetupPreGame, pays 5: a second play with 1 star gets 5.
    /// </summary>
    void GameWinReward(UserData data)
    {
        diamond = 0;
        heart = 0;
        if (data.passedtutorial)
        {
            DoubleReward.SetActive(true);
        }
        else
        {
            DoubleReward.SetActive(false);
        }
        panelReward.SetActive(true);
        GameSetting.TimesPlay++;

        if (GameSetting.TimesPlay.Equals(1) && star.Equals(3))
        {
            diamond = 45;
            data.diamond += 45;
            txtReward.text = "+ " + 45;
            GameSetting.TimesPlay = 0;
            rewardDiamond = 45;
        }
        if(GameSetting.TimesPlay.Equals(1) && star.Equals(1))
        {
            diamond = 10;
            data.diamond += 10;
            txtReward.text = "+ " + 10;
            rewardDiamond = 10;
        }
        if (GameSetting.TimesPlay.Equals(1) && star.Equals(2))
        {
            diamond = 20;
            data.diamond += 20;
            txtReward.text = "+ " + 20;
            rewardDiamond = 20;
        }
        if (GameSetting.TimesPlay.Equals(2) && star.Equals(2))
        {
            diamond = 15;
            data.diamond += 15;
            txtReward.text = "+ " + 15;
            rewardDiamond = 15;
        }
        if (GameSetting.TimesPlay.Equals(2) && star.Equals(3))
        {
            diamond = 20;
            data.diamond += 20;
            txtReward.text = "+ " + 20;
            rewardDiamond = 20;
        }
        if (GameSetting.TimesPlay.Equals(3) && star.Equals(3))
        {
            diamond = 20;
            data.diamond += 20;
            txtReward.text = "+ " + 20;
            GameSetting.TimesPlay = 0;
            rewardDiamond = 20;
        }
        if(rewardDiamond == 0)
        {
            diamond = 5;
            rewardDiamond = 5;
            txtReward.text = "+ " + 5;
            data.diamond += 5;
        }

        // A gift adds 10 gems to this win's amount and to data.diamond.
        if (GameSetting.Gift)
        {
            int random = 1;
            if (random.Equals(0))
            {
                heart = 2;
                txtReward.text = " + " + heart;
                data.heart += heart;
            }
            else if (random.Equals(1))
            {
                diamond += 10;
                rewardDiamond += 10;
                txtReward.text = " + " + diamond;
                data.diamond += 10;
            }
            GameSetting.Gift = false;
        }

        DataManager.Instance.SaveData(data, DataManager.Instance.UserDataFile);
        UIManager.Instance.RefreshUI(DataManager.Instance._UserData);
    }

    /// <summary>
    /// Charges one heart for a replay and saves.
    /// </summary>
    void ReplayGame()
    {
        UserData data = DataManager.Instance._UserData;
        data.heart = data.heart - 1;
        DataManager.Instance.SaveData(data, DataManager.Instance.UserDataFile);
    }

    /// <summary>
    /// Offers doubling through a rewarded ad when a connection is reported, and otherwise shows a
    /// notice.
    /// </summary>
    public void DoubleRewardPanel()
    {
        if (CheckInternet())
        {
            AdsService.Instance.ShowRewardedVideoAds(TypeReward.DoubleReward);
        }

        else
            UIManager.Instance.ShowNotify("Please checking your internet connection and try again", NotifyType.AutoHide);
    }
    /// <summary>
    /// Grants the last win's hearts and gems a second time and raises the counter target to match.
    /// Zeroing the stored amounts means the bonus can be paid only once.
    /// </summary>
    public void DoubleRewardFinishVideo()
    {
        UserData data = DataManager.Instance._UserData;
        data.heart += heart;
        data.diamond += diamond;
        rewardDiamond += diamond;
        heart = 0;
        diamond = 0;
        DoubleReward.SetActive(false);
        DataManager.Instance.SaveData(data, DataManager.Instance.UserDataFile);
    }

    /// <summary>
    /// Stores a new best for the current song when the score is at least the stored best, replacing
    /// its perfect percent too, and then saves. A lower score returns before saving. With a user
    /// name set, the total from CalculateHighScore is sent through DreamloController.AddScore.
    /// </summary>
    void SaveScore(int score, int perfect)
    {
        UserData data = DataManager.Instance._UserData;

        foreach (var item in data.songList)
        {
            if (item.song.Equals(GameSetting.SongName))
            {
                if (score < item.highScore)
                    return;
                else
                {
                    item.highScore = score;
                    item.perfectPercent = perfect;
                }
            }
        }
        DataManager.Instance.SaveData(data, DataManager.Instance.UserDataFile);
        if (data.userName != null)
        {
            int sct = DataManager.Instance.CalculateHighScore();
            StartCoroutine(DreamloController.Instance.AddScore(data.userName, sct, data.userID));
        }
            
    }

    /// <summary>
    /// Removes the previous screenshot, so the wait in delayedShare ends only once the new file has
    /// been written.
    /// </summary>
    public void ButtonShare()
    {
        string destination = Application.persistentDataPath + "/" + ScreenshotName;
        if (File.Exists(destination))
            File.Delete(destination);
        StartCoroutine(delayedShare(destination, "Awesome game !!!"));
    }

    IEnumerator delayedShare(string screenShotPath, string text)
    {
        // Captures the current screen, once the frame is drawn, into an RGB texture and writes it
        // as PNG under persistentDataPath.
        yield return new WaitForEndOfFrame();
        Texture2D screenTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
        screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenTexture.Apply();
        byte[] dataToSave = screenTexture.EncodeToPNG();
        Destroy(screenTexture);

        string destination = Path.Combine(Application.persistentDataPath, ScreenshotName);
        File.WriteAllBytes(destination, dataToSave);

        // Waits until the file exists, then passes it with the share text to NativeShare.Share as
        // a PNG.
        while (!File.Exists(screenShotPath))
        {
            yield return new WaitForSeconds(0.5f);
        }
        NativeShare.Share(text, destination, "https://play.google.com/store/apps/details?id=com.example.musicblock", "Come and play with me !!!", "image/png", true, string.Empty);
    }

    int GhostDefine()
    {
        print("call");
        if (Time.timeScale.Equals(1))
        {
            return 1;
        }
        if (Time.timeScale - 1.25f <= 0.1f)
        {
            return 2;
        }
        if (Time.timeScale - 1.5f <= 0.1f)
        {
            return 3;
        }
        if (Time.timeScale - 1.75f < 0.1f)
        {
            return 4;
        }
        if (Time.timeScale - 2f < 0.1f)
        {
            return 5;
        }
        if (Time.timeScale >= 2.25f)
        {
            return 6;
        }
        return 1;
    }

    Gradient TrailDefine()
    {
        Gradient gradient = new Gradient();
        if (Time.timeScale.Equals(1))
        {
            gradient.SetKeys(new GradientColorKey[] { new GradientColorKey(Color.white, 0.0f), new GradientColorKey(Color.white, 1f)}, new GradientAlphaKey[] { new GradientAlphaKey(0.5f, 0.0f), new GradientAlphaKey(0.0f, 0.0f) });
            return gradient;
        }
        if (Time.timeScale - 1.25f <= 0.1f)
        {
            gradient.SetKeys(new GradientColorKey[] { new GradientColorKey(new Color(0.5647f, 1f, 0.333f), 0.0f), new GradientColorKey(Color.white, 0.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(0.5f, 0.0f), new GradientAlphaKey(0.0f, 0.0f) });
            return gradient;
        }
        if (Time.timeScale - 1.5f <= 0.1f)
        {
            gradient.SetKeys(new GradientColorKey[] { new GradientColorKey(new Color(0f, 0.87f, 1f), 0.0f), new GradientColorKey(Color.white, 0.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(0.5f, 0.0f), new GradientAlphaKey(0.0f, 0.0f) });
            return gradient;
        }
        if (Time.timeScale - 1.75f < 0.1f)
        {
            gradient.SetKeys(new GradientColorKey[] { new GradientColorKey(new Color(1f, 0.517f, 0f), 0.0f), new GradientColorKey(Color.white, 0.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(0.5f, 0.0f), new GradientAlphaKey(0.0f, 0.0f) });
            return gradient;
        }
        if (Time.timeScale - 2f < 0.1f)
        {
            gradient.SetKeys(new GradientColorKey[] { new GradientColorKey(new Color(0.705f, 0f, 1f), 0.0f), new GradientColorKey(Color.white, 0.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(0.5f, 0.0f), new GradientAlphaKey(0.0f, 0.0f) });
            return gradient;
        }
        if (Time.timeScale >= 2.25f)
        {     
            gradient.SetKeys(new GradientColorKey[] { new GradientColorKey(Color.red, 0.0f), new GradientColorKey(Color.white, 1f) }, new GradientAlphaKey[] { new GradientAlphaKey(0.5f, 0.0f), new GradientAlphaKey(0.0f, 0.0f) });
            return gradient;
        }
        return gradient;
    }

    /// <summary>
    /// Maps the current speed to a collision effect. The checks run in order and the first match
    /// wins, so 1 gives entry 0, 1.25 gives 1, 1.5 gives 2, 1.75 gives 3, 2 gives 4, and 2.25 or
    /// more gives 5. Steps of 0.25 are exact in floating point, so the equality test for 1 holds.
    /// </summary>
    GameObject ObjectCollisionDefine()
    {
        if (Time.timeScale.Equals(1))
        {
            return parCollision[0];
        }
        if (Time.timeScale - 1.25f <= 0.1f)
        {
            return parCollision[1];
        }
        if (Time.timeScale - 1.5f <= 0.1f)
        {
            return parCollision[2];
        }
        if (Time.timeScale - 1.75f < 0.1f)
        {
            return parCollision[3];
        }
        if (Time.timeScale - 2f < 0.1f)
        {
            return parCollision[4];
        }
        if (Time.timeScale >= 2.25f)
        {
            return parCollision[5];
        }
        return parCollision[0];
    }

    /// <summary>
    /// Reports a connection when Unity sees either a local-network or a carrier-data route.
    /// </summary>
    bool CheckInternet()
    {
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            return true;
        }

        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Shows the message for one second. HideNotify then also closes the rewind panel and ends the
    /// run by the current rewind type, which is how the failed rewind paths finish.
    /// </summary>
    public void ShowNotify(string str)
    {
        Notify.SetActive(true);
        Notify.GetComponentInChildren<Text>().text = str;
        Invoke("HideNotify", 1f);
    }

    void HideNotify()
    {
        Notify.SetActive(false);
        StartCoroutine(CloseRewindPanel(rewindType));
    }

    IEnumerator LoadClip(string songname)
    {
        string path = "file://" + Application.persistentDataPath + "/Data/Songs/MP3/" + songname + ".mp3";
        using WWW www = new WWW(path);
        yield return www;
        if(!string.IsNullOrEmpty(www.error))
        {
            print(www.error);
            GameController.Instance.ChangeScene("Menu");
            UIManager.Instance.ShowNotify("Error, Try Again Later", NotifyType.AutoHide);
        }
        else
        {
            audioSource.clip = www.GetAudioClipCompressed();
        }
        audioSource.time = 0;
    }
}
