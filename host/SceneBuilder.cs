// The host's part of the engine: builds in code the scene the Unity scene file would hold: the
// objects, their components, inspector values, prefab templates and the listeners the scene wires.
// Plain UI fields are filled with blank children named after the field (Fill).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Evvezo.Utils;
using UnityEngine;
using UnityEngine.UI;
using UIScrollRect = UnityEngine.UI.ScrollRect;

/// <summary>
/// Defaults used for any setting not given on the command line: a temp data folder, online, a local
/// server, ads available, no signed-in user and no friends.
/// </summary>
public class Settings
{
    public string DataFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "musicgame-data");
    public bool Online = true;
    public string ServerUrl = "http://127.0.0.1:8080/";
    public bool AdsAvailable = true;
    public string FacebookUser;
    public List<string> FacebookFriends = new List<string>();
}

public static class SceneBuilder
{
    /// <summary>
    /// The order is load-bearing: Build picks screens by index (0 Loading, 1 Menu, 2 Game, 3
    /// Tutorial, 4 Downloading), and Commands.Visible uses these names to hide other screens'
    /// children.
    /// </summary>
    public static readonly string[] Screens = { "Loading", "Menu", "Game", "Tutorial", "Downloading" };

    /// <summary>
    /// The global settings are applied before any object is created, and StartScene runs only after
    /// every object, template and listener exists.
    /// </summary>
    public static void Build(Settings settings)
    {
        Application.persistentDataPath = settings.DataFolder;
        System.IO.Directory.CreateDirectory(settings.DataFolder);
        Application.internetReachability = settings.Online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        IronSource.AdsUnavailable = !settings.AdsAvailable;
        Facebook.Unity.FB.SignedInUser = settings.FacebookUser;
        Facebook.Unity.FB.Friends = settings.FacebookFriends;
        Engine.LoadScene();

        var camera = Go("Main Camera").AddComponent<Camera>();
        camera.tag = "MainCamera";
        camera.orthographicSize = 4.8f;
        camera.transform.position = new Vector3(2.7f, 1.8f, -10f);

        // Screen objects are roots, so every object built under one belongs to that screen for
        // visibility.
        var screens = Screens.Select(name => Go(name)).ToArray();
        var menu = screens[1].transform;
        var game = screens[2].transform;

        var controller = Go("GameController").AddComponent<GameController>();
        controller.ScenesUI = screens;
        // Built under the menu screen, so the exit dialog is visible only while the menu is the
        // current screen.
        controller.ExitGame = Go("ExitGame", menu);
        Go("Text", controller.ExitGame.transform).AddComponent<Text>().text = "Do you want to quit?";
        Button("Yes", controller.ExitGame.transform).onClick.AddListener(controller.BtnYes);
        Button("No", controller.ExitGame.transform).onClick.AddListener(controller.BtnNo);

        BuildLoading(screens[0]);
        BuildServices(settings, menu);
        BuildMenu(menu);
        BuildGame(game);
        BuildTutorial(screens[3].transform, screens[4].transform);

        Go("FPSDisplay").AddComponent<FPSDisplay>();
        Go("TestBanner").AddComponent<TestBanner>();
        Engine.StartScene();
    }

    static void BuildLoading(GameObject screen)
    {
        var loading = screen.AddComponent<LoadingController>();
        // Four images Image0 to Image3; the second carries the logo with alpha 0, so it starts
        // fully transparent.
        loading.Image = Enumerable.Range(0, 4).Select(i => Go("Image" + i, screen.transform).AddComponent<Image>()).ToArray();
        loading.Image[1].sprite = Sprite("Logo");
        loading.Image[1].color = new Color(1, 1, 1, 0);
        // Fill creates the remaining fields, including Instruction, so the text can only be set
        // after it.
        Fill(loading);
        loading.Instruction.text = "Wear headphones for the best experience";
    }

    static void BuildServices(Settings settings, Transform menu)
    {
        Go("DataManager").AddComponent<DataManager>().songListSrvs = new SongListSrvs { SongList = new List<SongJsonSrv>() };
        var preload = Go("PreLoadSongData").AddComponent<PreLoadSongData>();
        // Clips and JSON assets are loaded from the same name list in the same order, so index i
        // of one matches index i of the other.
        preload.clips = new[] { "JustBe", "Accomplishments", "Trap_To_The_Future" }.Select(s => Resources.Load<AudioClip>("Music/" + s)).ToArray();
        preload.jsons = new[] { "JustBe", "Accomplishments", "Trap_To_The_Future" }.Select(s => Resources.Load<TextAsset>("MusicData/" + s)).ToArray();

        var aws = Go("AWSController").AddComponent<AWSController>();
        aws.CloudfontUUL = settings.ServerUrl;
        aws.MetaCollectionURL = settings.ServerUrl + "MetaCollection.json";
        aws.SongListSrvURL = settings.ServerUrl + "SongListSrv.json";
        aws.AWSSongURL = settings.ServerUrl + "Songs/";
        aws.timeOut = 120;
        // A null parent makes this notification a root object, so Commands shows it on every
        // screen while it is active.
        aws.Notify = Notify("AWSNotify", null);
        aws.audioSource = aws.gameObject.AddComponent<AudioSource>();
        // Without a parent, the filled fields become children of the controller's own root object
        // and are not tied to any screen.
        Fill(aws);

        var dreamlo = Go("DreamloController").AddComponent<DreamloController>();
        dreamlo.WorldLeaderboardEnable = true;
        dreamlo.dreamloWebserviceURL = settings.ServerUrl + "lb/";
        dreamlo.privateCode = "private";
        dreamlo.publicCode = "public";

        Go("AdsService").AddComponent<AdsService>();
        Go("IronSourceAdsManager").AddComponent<IronSourceAdsManager>();
        var audio = Go("AudioController").AddComponent<AudioController>();
        // Each sound gets its own child object with its own AudioSource and an empty clip carrying
        // the sound's name.
        audio.sounds = new[] { "Note", "Click", "Ready", "Go", "Win", "End" }.Select(name =>
        {
            var go = Go(name, audio.transform);
            var sound = go.AddComponent<SoundDefine>();
            sound.source = go.AddComponent<AudioSource>();
            sound.clip = new AudioClip { name = name };
            return sound;
        }).ToArray();
        Go("FirebaseController").AddComponent<FirebaseController>();
        Go("UnityAnalyticsController").AddComponent<UnityAnalyticsController>();
        Go("AppsFlyerController").AddComponent<AppsFlyerController>();
        Go("UnityPurchaser").AddComponent<UnityPurchaser>();

        var iap = Go("ShopIAPController").AddComponent<ShopIAPController>();
        iap.PanelIAP = Go("ShopIAP", menu);
        iap.BtnBuy = Enumerable.Range(0, 3).Select(i => Button("BtnBuy" + i, iap.PanelIAP.transform)).ToArray();
        // Each buy button gets a "Price" text child, so TxtPrice[i] belongs to BtnBuy[i].
        iap.TxtPrice = iap.BtnBuy.Select(b => Go("Price", b.transform).AddComponent<Text>()).ToArray();
        Fill(iap, iap.PanelIAP.transform);

        var reward = Go("RewardController").AddComponent<RewardController>();
        reward.PanelReward = Go("DailyReward", menu);
        reward.RewardTransform = Go("Days", reward.PanelReward.transform).transform;
        // Builds six cells, Day1 to Day6, each with a normal sprite and a today sprite.
        for (int i = 0; i < 6; i++)
        {
            var cell = Go("Day" + (i + 1), reward.RewardTransform).AddComponent<DailyCell>();
            cell.status = new[] { Sprite("Day"), Sprite("Today") };
            Fill(cell);
        }
        // The chained assignment makes days one to five share a single diamond effect template;
        // only day six has its own gift effect, lasting four seconds.
        reward.animDay1 = reward.animDay2 = reward.animDay3 = reward.animDay4 = reward.animDay5 = Effect("DiamondEffect", 0.5f);
        reward.animDay6 = Effect("GiftEffect", 4f);
        Fill(reward, reward.PanelReward.transform);
        // Scaled to zero after Fill has added its children, which hides the whole panel from
        // Commands until it is scaled up.
        reward.PanelReward.transform.localScale = Vector3.zero;
        foreach (var claim in new[] { reward.BtnClaim, reward.BtnX2Claim })
        {
            // Disabled buttons are skipped by Commands.Find, so clicking a claim button reports
            // "no button" until it is enabled again; the grey tint marks that state.
            claim.enabled = false;
            claim.image.color = new Color32(174, 174, 174, 255);
        }
    }

    static void BuildMenu(Transform menu)
    {
        var ui = Go("UIManager").AddComponent<UIManager>();
        ui.source = ui.gameObject.AddComponent<AudioSource>();
        // The chained assignment makes the background music and the source's clip the same asset.
        ui.background = ui.source.clip = Resources.Load<AudioClip>("Music/EnergyActionOpliftingPop");
        ui.visualize = ui.gameObject.AddComponent<AudioVisualize>();
        ui.visualize.VisualPanel = Go("VisualPanel", menu).transform;
        // Sixteen empty band objects under the visual panel.
        for (int i = 0; i < 16; i++) Go("Band" + i, ui.visualize.VisualPanel);
        ui.parMainmenu = ui.gameObject.AddComponent<ParticleMainmenu>();
        ui.parMainmenu.particles = Go("Particles", menu).transform;
        // The particle template holds its own Image and Transform references together with the
        // ranges for position, size and opacity.
        var particle = Prefab("Particle");
        var particleControl = particle.AddComponent<parMainmenuControl>();
        particleControl.img = particle.AddComponent<Image>();
        particleControl.par = particle.transform;
        particleControl.rangeX = 0.5f;
        particleControl.rangeY = 1f;
        particleControl.sizeRange = 16;
        particleControl.opacityRange = 200;
        ui.parMainmenu.par = particle;
        ui.effClicked = ui.gameObject.AddComponent<ClickEffect>();
        ui.effClicked.effect = Effect("ClickEffect", 0.3f);
        ui.effClicked.effect.AddComponent<ParMouseClicked>();
        ui.animator = ui.gameObject.AddComponent<Animator>();

        ui.Panels = new[] { "Music", "Bar", "Background", "Ranking", "Setting" }.Select(name => Go(name, menu)).ToArray();
        // The tuple takes the panels in the order of the name list above; reordering that list
        // would shift every tab.
        var (music, bar, background, ranking, setting) = (ui.Panels[0].transform, ui.Panels[1].transform, ui.Panels[2].transform, ui.Panels[3].transform, ui.Panels[4].transform);
        ui.SongScrollView = ScrollView("SongScrollView", music);
        ui.BarScrollView = ScrollView("BarScrollView", bar);
        ui.BackgroundScrollView = ScrollView("BackgroundScrollView", background);
        // The ranking panel holds two scroll views, one for the world list and one for friends;
        // only their transforms are kept.
        ui.WorldPlayerTransform = ScrollView("WorldPlayerTransform", ranking).transform;
        ui.FriendPlayerTransform = ScrollView("FriendPlayerTransform", ranking).transform;
        ui.SongCell = SongCell();
        ui.BarCell = ShopCell<BarDefine>("BarCell");
        ui.BackgroundCell = ShopCell<BackgroundDefine>("BackgroundCell");
        ui.ContinueCell = Prefab("ContinueCell");
        var world = Prefab("WorldPlayerCell").AddComponent<WorldScoreDefine>();
        // The rank sprites are in gold, silver, bronze order.
        world.noSprite = new[] { Sprite("Gold"), Sprite("Silver"), Sprite("Bronze") };
        Fill(world);
        ui.WorldPlayerCell = world.gameObject;
        var friend = Prefab("FriendPlayerCell").AddComponent<FriendScoreDefine>();
        Fill(friend);
        ui.FriendPlayerCell = friend.gameObject;
        ui.PlayerPosition = Go("PlayerPosition", ranking);
        Go("Text", ui.PlayerPosition.transform).AddComponent<Text>();
        var facebook = Go("FacebookController").AddComponent<FacebookController>();
        facebook.btn = Button("FacebookLogin", ranking).gameObject;

        ui.BarName = Go("BarName", bar).AddComponent<Text>();
        ui.BarImage = Go("BarImage", bar).AddComponent<Image>();
        ui.BtnRemoveAds = Button("BtnRemoveAds", bar);
        ui.barRemoveAds = Go("barRemoveAds", ui.BtnRemoveAds.transform).AddComponent<Text>();
        ui.BtnShopIAP = Button("BtnShopIAP", bar);
        ui.BackgroundName = Go("BackgroundName", background).AddComponent<Text>();
        ui.BackgroundImage = Go("BackgroundImage", background).AddComponent<Image>();
        ui.BtnRemoveAds1 = Button("BtnRemoveAds1", background);
        ui.backgroundRemoveAds = Go("backgroundRemoveAds", ui.BtnRemoveAds1.transform).AddComponent<Text>();
        ui.BtnShopIAP1 = Button("BtnShopIAP1", background);

        // The sound and music toggles are sliders, so they are driven with "slide ToggleSound 1"
        // rather than "click".
        ui.ToggleSound = Go("ToggleSound", setting).AddComponent<Slider>();
        ui.ToggleMusic = Go("ToggleMusic", setting).AddComponent<Slider>();
        ui.TxtSound = Go("TxtSound", setting).AddComponent<Text>();
        ui.TxtSound.text = "Sound";
        ui.TxtMusic = Go("TxtMusic", setting).AddComponent<Text>();
        ui.TxtMusic.text = "Music";
        // OnOff returns the pair as [On, Off], so index 0 is always the On object.
        ui.TextSound = OnOff("TextSound", setting).Select(go => go.AddComponent<Text>()).ToArray();
        ui.TextMusic = OnOff("TextMusic", setting).Select(go => go.AddComponent<Text>()).ToArray();
        ui.SoundImage = OnOff("SoundImage", setting);
        ui.MusicImage = OnOff("MusicImage", setting);
        ui.RemoveAdsImage = OnOff("RemoveAdsImage", setting);
        ui.BtnSettingShop = Button("BtnSettingShop", setting);
        ui.BtnSettingReward = Button("BtnSettingReward", setting);
        ui.BtnSettingRemoveAds = Button("BtnSettingRemoveAds", setting);

        ui.LayersMenu = new[] { "LayerMenu", "LayerShop", "LayerExit" }.Select(name => Go(name, menu)).ToArray();
        ui.nBtnRanking = Button("nBtnRanking", ui.LayersMenu[0].transform);
        ui.nBtnShopping = Button("nBtnShopping", ui.LayersMenu[0].transform);
        ui.nBtnSetting = Button("nBtnSetting", ui.LayersMenu[0].transform);
        ui.nBtnBlockbar = Button("nBtnBlockbar", ui.LayersMenu[1].transform);
        ui.nBtnBackground = Button("nBtnBackground", ui.LayersMenu[1].transform);
        // Only the two shop tabs switch between the TabOn and TabOff sprites.
        foreach (var tab in new[] { ui.nBtnBlockbar, ui.nBtnBackground })
        {
            var state = tab.gameObject.AddComponent<SetActiveButton>();
            state.source = tab.image;
            state.On = Sprite("TabOn");
            state.Off = Sprite("TabOff");
        }
        ui.nBtnExitShop = Button("nBtnExitShop", ui.LayersMenu[1].transform);
        ui.nBtnExitAll = Button("nBtnExitAll", ui.LayersMenu[2].transform);
        // The tab sprites follow the same order as Panels.
        ui.tabimg = new[] { "TabMusic", "TabBar", "TabBackground", "TabRanking", "TabSetting" }.Select(Sprite).ToArray();

        // Named like the root Loading screen; the paths differ ("Menu/Loading"), but a bare
        // "Loading" in a command may match either.
        ui.Loading = Go("Loading", menu);
        ui.Loading.AddComponent<TipsController>();
        Fill(ui.Loading.GetComponent<TipsController>());
        ui.Loading.SetActive(false);
        var unlock = Go("Unlock", menu).AddComponent<SongInstruction>();
        unlock.song = "Unlock new songs with diamonds or videos";
        Fill(unlock);
        ui.Unlock = unlock.gameObject;
        ui.TabSelected = Go("TabSelected", menu);
        ui.TabSelected.AddComponent<Image>();
        ui.Notify = Notify("Notify", null);
        // Clicking the root-level Notify hides it again; the game screen has its own object named
        // Notify as well.
        ui.Notify.AddComponent<Button>().onClick.AddListener(ui.HideNotify);
        // Fill reuses any existing child of the menu named after a field, so objects created
        // earlier under the menu can be picked up instead of duplicated.
        Fill(ui, menu);
        // NotEnoughHeart exists only after the Fill above, so this line must follow it.
        Go("Text", ui.NotEnoughHeart.transform).AddComponent<Text>().text = "Not enough hearts";
    }

    static void BuildGame(Transform game)
    {
        var piano = Go("PianoController").AddComponent<PianoController>();
        piano.CountToPerfectCombo = 5;
        // BlockBar is a root object, so Show can report its x position whatever the screen.
        piano.BlockBarObj = Go("BlockBar");
        piano.BlockBar = piano.BlockBarObj.AddComponent<SpriteRenderer>();
        piano.BlockBarObj.transform.position = new Vector3(2.7f, -2.75f, 0);
        piano.ControlZoneObj = Go("ControlZone");
        var movement = piano.ControlZoneObj.AddComponent<BlockBarMovement>();
        movement.BlockBar = piano.BlockBarObj;
        piano.GameZoneObj = Go("GameZone");
        piano.BarTheme = Enumerable.Range(1, 5).Select(i => Sprite("Bar" + i)).ToArray();
        piano.audioSource = piano.gameObject.AddComponent<AudioSource>();
        piano.UI = Go("UI", game);
        piano.txtScore = Go("txtScore", Go("ScorePanel", piano.UI.transform).transform).AddComponent<Text>();
        piano.scoreText = Go("scoreText", piano.UI.transform).AddComponent<Animator>();
        piano.sptImage = new[] { Sprite("Counter1"), Sprite("Counter2"), Sprite("Counter3") };
        // Both fields share one array, white followed by light blue.
        piano.color = piano.center = new Color32[] { new Color32(255, 255, 255, 255), new Color32(120, 200, 255, 255) };
        piano.Notify = Notify("Notify", game);

        piano.panelRewind = Go("panelRewind", game);
        piano.txtWaitingRewind = Go("txtWaitingRewind", piano.UI.transform).AddComponent<Text>();
        piano.txtWaitingRewind.text = "Get ready...";
        // Only the fields under the Rewind header are filled, and they go under panelRewind.
        Fill(piano, piano.panelRewind.transform, "Rewind");
        piano.panelGameover = Go("panelGameover", game);
        // These children are created before Fill so that Fill reuses them by name and adds their
        // Text components, which the lines after Fill then write to.
        foreach (var name in new[] { "txtGameover", "txtTryAgain", "txtSongName" }) Go(name, piano.panelGameover.transform);
        var gameoverButtons = Go("Buttons", piano.panelGameover.transform);
        // The three game-over buttons sit under a horizontal layout object instead of directly
        // under the panel.
        gameoverButtons.AddComponent<HorizontalLayoutGroup>();
        piano.btnMenu = Button("btnMenu", gameoverButtons.transform);
        piano.btnReplay = Button("btnReplay", gameoverButtons.transform);
        piano.btnShare = Button("btnShare", gameoverButtons.transform);
        Fill(piano, piano.panelGameover.transform, "Gameover");
        piano.txtGameover.text = "Game Over";
        piano.txtTryAgain.text = "Try again";
        piano.panelGamewin = Go("panelGamewin", game);
        var best = Go("BestPanel", piano.panelGamewin.transform);
        best.AddComponent<Image>();
        piano.txtBestScorew = Go("txtBestScorew", Go("BestScore", best.transform).transform).AddComponent<Text>();
        var stars = Go("Stars", piano.panelGamewin.transform);
        piano.stars = Enumerable.Range(1, 3).Select(i => Go("Star" + i, stars.transform)).ToArray();
        foreach (var star in piano.stars) star.AddComponent<Image>().sprite = Sprite("Star");
        piano.DoubleReward = Button("DoubleReward", piano.panelGamewin.transform).gameObject;
        // The double-reward button is wired here in code.
        piano.DoubleReward.GetComponent<Button>().onClick.AddListener(piano.DoubleRewardPanel);
        Fill(piano, piano.panelGamewin.transform, "GameWin");
        // The reward panel lives inside the win panel, so it is only visible while the win panel
        // is active.
        piano.panelReward = Go("panelReward", piano.panelGamewin.transform);
        Fill(piano, piano.panelReward.transform, "Reward");
        // This unfiltered Fill puts every field still empty, from any header, under the UI object,
        // which is why it runs after the header-specific calls.
        Fill(piano, piano.UI.transform);
        piano.txtCongrat.text = "Congratulations!";
        piano.textStart.text = "Start!";
        piano.textEndless.text = "Endless mode: faster and faster";
        // All result panels start inactive, as does the rewind countdown text.
        foreach (var panel in new[] { piano.panelRewind, piano.panelGameover, piano.panelGamewin, piano.panelReward }) panel.SetActive(false);
        piano.txtWaitingRewind.gameObject.SetActive(false);

        piano.BackgroundTransform = Go("Background", game).transform;
        // Four background templates, each with an Animator and a timeline of 5.
        piano.BackgroundsAnim = Enumerable.Range(1, 4).Select(i =>
        {
            var anim = Prefab("Background" + i);
            anim.AddComponent<Animator>();
            anim.AddComponent<BAnimationTimeline>().time = 5;
            return anim;
        }).ToArray();
        piano.parNormal = Particle<parcontrol>("parNormal");
        piano.parPerfect = Particle<parperfectcontrol>("parPerfect");
        piano.perfectText = Prefab("perfectText");
        piano.perfectText.AddComponent<Text>();
        // Six collision effects, each removing itself after 0.3 seconds.
        piano.parCollision = Enumerable.Range(1, 6).Select(i => Effect("Collision" + i, 0.3f)).ToArray();
        var playerInfo = Go("PlayerInfo", piano.UI.transform);
        piano.playerAvatar = Go("playerAvatar", Go("Avatar", playerInfo.transform).transform).AddComponent<Image>();
        piano.playerScore = Go("playerScore", playerInfo.transform).AddComponent<Text>();

        var node = Prefab("Node");
        node.tag = "Node";
        var noteControl = node.AddComponent<NodeController>();
        node.AddComponent<SpriteRenderer>().sprite = Sprite("Note");
        noteControl._TrailRenderer = node.AddComponent<TrailRenderer>();
        // The trail and the ghost sprites start disabled on the note template.
        noteControl._TrailRenderer.enabled = false;
        noteControl._TimeBody = node.AddComponent<TimeBody>();
        noteControl._GhostSprites = node.AddComponent<GhostSprites>();
        noteControl._GhostSprites.enabled = false;
        piano.Node = node;
        var pooler = Go("ObjectPooler").AddComponent<ObjectPooler>();
        // The pooler is given the note template with a count of 10.
        pooler.itemsToPool = new List<ObjectPoolItem> { new ObjectPoolItem(node, 10) };

        // The mini note template is reachable only through the big note controller's mini field.
        var mini = Prefab("NodeMini");
        mini.AddComponent<SpriteRenderer>().sprite = Sprite("Note");
        mini.AddComponent<Rigidbody2D>();
        mini.AddComponent<NodeMiniController>();
        piano.NodeBig = Prefab("NodeBig");
        piano.NodeBig.AddComponent<SpriteRenderer>().sprite = Sprite("BigNote");
        piano.NodeBig.AddComponent<NodeBigController>().mini = mini;

        var effects = Go("ParGamePlay").AddComponent<ParGamePlay>();
        effects.parent = Go("Effects", game).transform;
        effects.square = Prefab("Square");
        effects.square.AddComponent<Image>();
        effects.square.AddComponent<ParGamePlayControl>().img = effects.square.GetComponent<Image>();
        effects.star = Prefab("Star");
        effects.star.AddComponent<Image>();
        effects.star.AddComponent<StarEffectController>();
    }

    static void BuildTutorial(Transform tutorialScreen, Transform downloadingScreen)
    {
        var tutorial = Go("TutorialController").AddComponent<TutorialController>();
        tutorial.source = tutorialScreen.gameObject.AddComponent<AudioSource>();
        tutorial.source.clip = Resources.Load<AudioClip>("Music/Accomplishments");
        Fill(tutorial, tutorialScreen);
        // Moving Skip under Tutorial makes the zero scale below hide it together with the tutorial
        // panel.
        tutorial.Skip.transform.SetParent(tutorial.Tutorial.transform);
        var title = Go("Title", tutorial.Tutorial.transform).AddComponent<Text>();
        title.text = "Drag the bar to catch every falling note";
        tutorial.Tutorial.transform.localScale = Vector3.zero;

        var downloading = Go("PreGameDownloading").AddComponent<PreGameDownloading>();
        downloading.animator = downloading.gameObject.AddComponent<Animator>();
        Fill(downloading, downloadingScreen);
        // Moving progress under Downloading keeps it inside that panel's hierarchy.
        downloading.progress.transform.SetParent(downloading.Downloading.transform);
    }

    // ---------- building blocks ----------

    static GameObject Go(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        // Passing false keeps local values rather than world values; a null parent leaves the
        // object at the root.
        go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Prefab(string name) => Engine.MakePrefab(new GameObject(name));

    static Button Button(string name, Transform parent) => Button(Go(name, parent));

    /// <summary>
    /// Every sprite is a blank 4x4 texture that differs only in its name.
    /// </summary>
    static Sprite Sprite(string name) => UnityEngine.Sprite.Create(new Texture2D(4, 4) { name = name }, new Rect(0, 0, 4, 4), new Vector2());

    static GameObject[] OnOff(string name, Transform parent) => new[] { Go(name + "On", parent), Go(name + "Off", parent) };

    static GameObject Notify(string name, Transform parent)
    {
        var notify = Go(name, parent);
        Go("Text", notify.transform).AddComponent<Text>();
        // Notifications start inactive.
        notify.SetActive(false);
        return notify;
    }

    /// <summary>A self-destroying effect template.</summary>
    static GameObject Effect(string name, float seconds)
    {
        var effect = Prefab(name);
        effect.AddComponent<SeffDestroy>().timeDestroy = seconds;
        return effect;
    }

    static GameObject Particle<T>(string name) where T : MonoBehaviour
    {
        // T must declare public instance fields named spriteRenderer and rb; when one is missing,
        // GetField returns null and SetValue throws.
        var particle = Prefab(name);
        var renderer = particle.AddComponent<SpriteRenderer>();
        var body = particle.AddComponent<Rigidbody2D>();
        var control = particle.AddComponent<T>();
        typeof(T).GetField("spriteRenderer").SetValue(control, renderer);
        typeof(T).GetField("rb").SetValue(control, body);
        return particle;
    }

    /// <summary>The project's ScrollRect on a list under a UnityEngine.UI.ScrollRect.</summary>
    static GameObject ScrollView(string name, Transform parent)
    {
        // Nests two objects: an outer "<name without View>Rect" holding Unity's ScrollRect and the
        // named inner view; "SongScrollView" gives "SongScrollRect/SongScrollView", while
        // "WorldPlayerTransform" gives "WorldPlayerTransformRect".
        var view = Go(name, Go(name.Replace("View", string.Empty) + "Rect", parent).transform);
        view.transform.parent.gameObject.AddComponent<UIScrollRect>();
        view.AddComponent<ScrollRect>().scrollRect = (RectTransform)view.transform;
        return view;
    }

    static GameObject SongCell()
    {
        var cell = Prefab("SongCell").AddComponent<CellDefine>();
        cell.SongIndex = Go("SongIndex", cell.transform).AddComponent<Text>();
        cell.SongIcon = Go("SongIcon", cell.transform).AddComponent<Image>();
        Go("Icon", cell.SongIcon.transform);
        // The Downloading marker starts inactive.
        Go("Downloading", cell.SongIcon.transform).SetActive(false);
        cell.Img = new[] { "Play", "Locked", "Price", "PlayButton", "Video" }.Select(Sprite).ToArray();
        // Each star is a StarSwitch whose On and Off children Fill creates; On starts hidden, and
        // reflection stores the star in the cell field of the same name.
        foreach (var field in new[] { "Star1", "Star2", "Star3" })
        {
            var star = Go(field, cell.transform).AddComponent<StarSwitch>();
            Fill(star);
            star.On.AddComponent<Image>().sprite = Sprite("StarOn");
            star.Off.AddComponent<Image>().sprite = Sprite("StarOff");
            star.On.SetActive(false);
            typeof(CellDefine).GetField(field).SetValue(cell, star.gameObject);
        }
        Fill(cell);
        return cell.gameObject;
    }

    static GameObject ShopCell<T>(string name) where T : MonoBehaviour
    {
        var cell = Prefab(name).AddComponent<T>();
        // T must have a public field named Img; it receives the price, equip and video sprites in
        // that order.
        typeof(T).GetField("Img").SetValue(cell, new[] { Sprite("Price"), Sprite("Equip"), Sprite("Video") });
        Fill(cell);
        return cell.gameObject;
    }

    /// <summary>
    /// Matched by exact type, so arrays and subclasses of these types are never filled.
    /// </summary>
    static readonly Type[] Fillable = { typeof(GameObject), typeof(Transform), typeof(Text), typeof(Image), typeof(Button), typeof(Slider), typeof(Animator), typeof(AudioSource) };

    /// <summary>
    /// Gives each empty plain UI field of c a blank child named after the field, under parent
    /// (c's own object by default). With a header, only the fields under that [Header].
    /// </summary>
    static void Fill(Component c, Transform parent = null, string header = null)
    {
        string current = null;
        // Sorting by metadata token keeps the fields in declaration order, which the header
        // tracking depends on: a field belongs to the last [Header] seen at or above it.
        foreach (var field in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).OrderBy(f => f.MetadataToken))
        {
            current = field.GetCustomAttribute<HeaderAttribute>() is not null ? HeaderOf(field) : current;
            if (header is not null && current != header) continue;
            // Skips fields already holding a live Unity object, using Unity's own null comparison,
            // so anything assigned before Fill is kept.
            if (!Fillable.Contains(field.FieldType) || field.GetValue(c) is UnityEngine.Object o && o != null) continue;
            // Existing children are reused only when a parent is given; without one, a new child
            // is always added under c's object.
            var existing = parent?.Cast<Transform>().FirstOrDefault(t => t.name == field.Name);
            var go = existing?.gameObject ?? Go(field.Name, parent ?? c.transform);
            object value = field.FieldType == typeof(GameObject) ? go
                : field.FieldType == typeof(Transform) ? go.transform
                : field.FieldType == typeof(Button) ? Button(go)
                : go.GetComponent(field.FieldType) ?? go.AddComponent(field.FieldType);
            field.SetValue(c, value);
        }
    }

    static Button Button(GameObject go)
    {
        // Every button built here also carries an Image.
        go.AddComponent<Image>();
        return go.AddComponent<Button>();
    }

    static string HeaderOf(FieldInfo field)
    {
        var data = field.GetCustomAttributesData().First(a => a.AttributeType == typeof(HeaderAttribute));
        // Strips "UI " so that [Header("UI Rewind")] and [Header("Rewind")] both match "Rewind";
        // the replace removes it anywhere in the text, not only at the start.
        return ((string)data.ConstructorArguments[0].Value).Replace("UI ", string.Empty);
    }
}
