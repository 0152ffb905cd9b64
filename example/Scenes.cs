// The three scenes (splash, menu, action) as the Unity scene files would hold them: objects, names,
// inspector values, button wiring and animator controllers. Built by the engine stand-in on a load.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Each builder creates one scene's objects directly in code and fills the fields its scripts read;
/// the object names given here are the ones GameObject.Find and the player's click command look
/// for.
/// </summary>
public static class Scenes {
    /// <summary>AD_Manager's premiumVersion box in the scenes (off, as shipped; the premium version's scenes tick it).</summary>
    public static bool premiumVersion;

    /// <summary>
    /// Maps the scene names used by Engine.StartWith and by scene loads to their builders.
    /// </summary>
    public static void Register() {
        Engine.AddScene("splash", Splash);
        Engine.AddScene("menu", Menu);
        Engine.AddScene("action", Action);
    }

    /// <summary>
    /// Builds a mono clip at 44100 samples a second, with the sample count equal to seconds times
    /// the rate: 0.3 s gives 13230 samples, and AudioClip.Create turns that back into a length of
    /// 0.3.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    /// <summary>SoundController, AD_Manager and TR_Manager, each on its own object, in every scene.</summary>
    static void Managers() {
        SoundController sound = new GameObject("SoundController").AddComponent<SoundController>();
        sound.buttonClick = Clip("buttonClick", 0.1f);
        sound.tileRemoved = Clip("tileRemoved", 0.3f);
        sound.tileShuffleIn = Clip("tileShuffleIn", 0.5f);
        sound.tileShuffleOut = Clip("tileShuffleOut", 0.5f);
        sound.lockedTile = Clip("lockedTile", 0.3f);
        sound.screenChange = Clip("screenChange", 0.2f);
        sound.finishedStarLand = Clip("finishedStarLand", 0.3f);
        // soundChannels is only given a size here: its four entries start null.
        sound.soundChannels = new AudioSource[4];
        // Two tracks per list; a clip's length decides how long AudioSource.isPlaying stays true
        // after Play.
        sound.musicTrackListMenu = new[] { Clip("menuMusic1", 90), Clip("menuMusic2", 80) };
        sound.musicTrackListIngame = new[] { Clip("ingameMusic1", 120), Clip("ingameMusic2", 100) };

        AD_Manager ads = new GameObject("AD_Manager").AddComponent<AD_Manager>();
        // One rotation of four ad types is shared as a single array by all three platform lists.
        AD_Manager.AdDisplayTypes[] rotation = {
            AD_Manager.AdDisplayTypes.ChartboostInterstitial, AD_Manager.AdDisplayTypes.Upsight1,
            AD_Manager.AdDisplayTypes.Upsight2, AD_Manager.AdDisplayTypes.AdmobInterstitial };
        ads.AdDisplayListAndroid = rotation;
        ads.AdDisplayListIOS = rotation;
        ads.AdDisplayListAmazon = rotation;
        ads.UpsightAppTokenAndroid = ads.UpsightSecretAndroid = ads.UpsightAppTokenIOS = ads.UpsightSecretIOS = "";
        ads.Upsight1PlacementName = ads.Upsight2PlacementName = ads.UpsightStartupPlacementName = ads.UpsightExitPlacementName = "";
        ads.AdMobInterstitialID = ads.AdMobInterstitialAndroid = ads.AdMobInterstitialIos = "";
        ads.NoAdsTime = 30f;
        // The static premiumVersion is copied when the scene is built, so a change to it takes
        // effect at the next scene load.
        ads.premiumVersion = premiumVersion;

        // TR_Manager keeps its default field values.
        new GameObject("TR_Manager").AddComponent<TR_Manager>();
    }

    static void Splash() {
        // Player.Screen reads the SpriteRenderer colour from the object that holds SplashScreen,
        // so both components must sit on the same object.
        Managers();
        GameObject splash = new GameObject("SplashScreen");
        splash.AddComponent<SpriteRenderer>();
        splash.AddComponent<SplashScreen>();
    }

    // ---- menu ----

    static GameObject Ui(string name, Transform parent) {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent);
        return go;
    }

    static Text Label(string name, Transform parent, string text) {
        Text t = Ui(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// onClick may be null for a button wired elsewhere, such as NextPageButton. The label is the
    /// button's first child, named Text, which makes it child 0, the child
    /// LevelButtonController.getTextInt reads.
    /// </summary>
    static GameObject Button(string name, Transform parent, string label, UnityAction onClick) {
        GameObject go = Ui(name, parent);
        Button b = go.AddComponent<Button>();
        if (onClick != null) { b.onClick.AddListener(onClick); }
        Label("Text", go.transform, label);
        return go;
    }

    static Toggle Toggle(string name, Transform parent, UnityAction<bool> onChange) {
        Toggle t = Ui(name, parent).AddComponent<Toggle>();
        t.onValueChanged.AddListener(onChange);
        return t;
    }

    /// <summary>
    /// Screens are the direct children of the UIController root, and Player.Screen lists exactly
    /// these.
    /// </summary>
    static GameObject Canvas(string name, Transform root) {
        GameObject go = Ui(name, root);
        go.AddComponent<CanvasController>();
        return go;
    }

    /// <summary>
    /// The Handle image becomes targetGraphic, whose colour Player.Screen checks for a non-white,
    /// disabled look.
    /// </summary>
    static Slider Slider(string name, Transform parent) {
        Slider s = Ui(name, parent).AddComponent<Slider>();
        s.targetGraphic = Ui("Handle", s.transform).AddComponent<Image>();
        return s;
    }

    /// <summary>
    /// idle is the default because it is added first. fallNow moves the star to fall, which sends
    /// playStarLandSound after 1 s and, having no next state, stays there; Player.Screen reports
    /// that as fallen.
    /// </summary>
    static RuntimeAnimatorController Star() => new RuntimeAnimatorController()
        .State("idle", 1f).State("fall", 1f, null, "playStarLandSound").Trigger("fallNow", "fall");

    static void Menu() {
        Managers();
        GameObject root = new GameObject("UIController");
        // DontDestroyOnLoad, UIController and EventSystem share one root, and every canvas below
        // hangs from it.
        root.AddComponent<DontDestroyOnLoad>();
        UIController ui = root.AddComponent<UIController>();
        root.AddComponent<EventSystem>();
        Transform r = root.transform;
        ui.levelsDescriptorTextAsset = Resources.Load<TextAsset>("levels");
        ui.menuMusic = Clip("menuMusic1", 90);

        ui.canvMain = Canvas("canvMain", r);
        Label("Title", ui.canvMain.transform, "Mahjong");
        Button("PlayButton", ui.canvMain.transform, "Play", ui.onPlayClicked);
        Button("OptionsButton", ui.canvMain.transform, "Options", ui.onOptionsClicked);
        Button("RateButton", ui.canvMain.transform, "Rate", ui.onRateClicked);
        Button("MoreGamesButton", ui.canvMain.transform, "More games", ui.onMoreClicked);

        ui.canvOptions = Canvas("canvOptions", r);
        // Only the options screen gets a CanvasGroup.
        ui.canvOptions.AddComponent<CanvasGroup>();
        ui.toggleMusic = Toggle("MusicToggle", ui.canvOptions.transform, ui.onMusicChanged);
        ui.toggleSound = Toggle("SoundToggle", ui.canvOptions.transform, ui.onSoundChanged);
        ui.toggleVibration = Toggle("VibrationToggle", ui.canvOptions.transform, ui.onVibrateChanged);
        Button("HelpButton", ui.canvOptions.transform, "Help", ui.onHelpClicked);
        Button("ResetButton", ui.canvOptions.transform, "Reset progress", ui.onResetClicked);
        // Each Back button passes its own canvas, so one handler serves every screen.
        Button("OptionsBackButton", ui.canvOptions.transform, "Back", () => ui.onBackClicked(ui.canvOptions));

        ui.canvHelp = Canvas("canvHelp", r);
        Label("HelpText", ui.canvHelp.transform, "Remove free pairs of equal tiles. A tile is free when nothing lies on it and one of its sides is open.");
        Button("HelpBackButton", ui.canvHelp.transform, "Back", () => ui.onBackClicked(ui.canvHelp));

        ui.canvConfirmReset = Canvas("canvConfirmReset", r);
        Label("ConfirmResetText", ui.canvConfirmReset.transform, "Reset all progress?");
        Button("ResetOkButton", ui.canvConfirmReset.transform, "OK", ui.onResetConfirmedClicked);
        Button("ResetCancelButton", ui.canvConfirmReset.transform, "Cancel", ui.onResetCancelClicked);

        ui.canvDifficultySelector = Canvas("canvDifficultySelector", r);
        // Easy and Hard hand 1 and 2 to the same handler.
        Button("EasyButton", ui.canvDifficultySelector.transform, "Easy", () => ui.onDifficultySelectorClicked(1));
        Button("HardButton", ui.canvDifficultySelector.transform, "Hard", () => ui.onDifficultySelectorClicked(2));
        Button("DifficultyBackButton", ui.canvDifficultySelector.transform, "Back", () => ui.onBackClicked(ui.canvDifficultySelector));

        ui.canvLevelSelector = Canvas("canvLevelSelector", r);
        GameObject scroll = Ui("LevelScroll", ui.canvLevelSelector.transform);
        scroll.AddComponent<ScrollRect>();
        HorizontalScrollSnap snap = scroll.AddComponent<HorizontalScrollSnap>();
        GameObject content = Ui("Content", scroll.transform);
        content.AddComponent<AlignRectWidthToParent>();
        // Builds two pages of fifteen level buttons, Level1 to Level30; each page's startCount is
        // the first level number on it, 1 and then 16.
        for (int page = 0; page < 2; page++) {
            GameObject pageObject = Ui("Page" + (page + 1), content.transform);
            pageObject.AddComponent<SetChildLevelButtonTexts>().startCount = page * 15 + 1;
            for (int i = 1; i <= 15; i++) {
                // Level buttons start with an empty label. Their children Star1 to Star3 match the
                // names setLevelState looks up, and they come after the Text child, so the label
                // stays child 0.
                GameObject level = Button("Level" + (page * 15 + i), pageObject.transform, "", ui.onLevelSelectorClicked);
                level.AddComponent<LevelButtonController>();
                for (int s = 1; s <= 3; s++) { Ui("Star" + s, level.transform).AddComponent<Image>(); }
            }
        }
        ui.levelSelectorScrollRect = scroll;
        // The same button is stored both in UIController and as the scroll snap's NextButton; it
        // is built with no listener of its own.
        ui.levelSelectorNextButton = snap.NextButton = Button("NextPageButton", ui.canvLevelSelector.transform, ">", null);
        Button("LevelsBackButton", ui.canvLevelSelector.transform, "Back", () => ui.onBackClicked(ui.canvLevelSelector));

        ui.canvPause = Canvas("canvPause", r);
        Transform panel = Ui("Panel", ui.canvPause.transform).transform;
        Label("Text", panel, "");
        Button("ResumeButton", panel, "Resume", ui.onResumeClicked);
        Button("RestartButton", panel, "Restart", ui.onRestartClicked);
        Button("PauseLevelsButton", panel, "Levels", ui.onLevelsClicked);
        Button("MainMenuButton", panel, "Main menu", () => ui.onMainMenuClicked(ui.canvPause));

        ui.canvLevelFinished = Canvas("canvLevelFinished", r);
        ui.canvLevelFinished.AddComponent<LevelFinishedController>();
        Label("FinishedText", ui.canvLevelFinished.transform, "Level finished!");
        Button("ButtonNext", ui.canvLevelFinished.transform, "Next", ui.onNextClicked);
        Button("FinishedRestartButton", ui.canvLevelFinished.transform, "Restart", ui.onRestartClicked);
        // The finished screen's Levels button reuses onPlayClicked.
        Button("FinishedLevelsButton", ui.canvLevelFinished.transform, "Levels", ui.onPlayClicked);
        Button("FinishedMenuButton", ui.canvLevelFinished.transform, "Menu", ui.onLevelFinishBackClicked);
        // Three stars, each with an Animator using the star controller and a PlayStarLandSound;
        // Player.Screen finds them by that component.
        for (int s = 1; s <= 3; s++) {
            GameObject star = Ui("Star" + s, ui.canvLevelFinished.transform);
            star.AddComponent<Animator>().runtimeAnimatorController = Star();
            star.AddComponent<PlayStarLandSound>();
        }

        ui.canvIngameMenu = Canvas("canvIngameMenu", r);
        // ingameBottomPanelHidden is the default state. show and showInstant both lead to the 0.3
        // s show state, which has no next state and stays. hide plays the 0.3 s hide state and
        // then rests in hidden, while hideInstant jumps straight to hidden.
        ui.canvIngameMenu.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController()
            .State("ingameBottomPanelHidden").State("ingameBottomPanelShow", 0.3f).State("ingameBottomPanelHide", 0.3f, "ingameBottomPanelHidden")
            .Trigger("show", "ingameBottomPanelShow").Trigger("showInstant", "ingameBottomPanelShow")
            .Trigger("hide", "ingameBottomPanelHide").Trigger("hideInstant", "ingameBottomPanelHidden");
        Transform bottom = Ui("BottomPanel", ui.canvIngameMenu.transform).transform;
        Button("UndoButton", bottom, "Undo", ui.onUndoClicked);
        Button("HintButton", bottom, "Hint", ui.onHintClicked);
        Button("ShuffleButton", bottom, "Shuffle", ui.onShuffleClicked);
        Button("HighlightButton", bottom, "Highlight", ui.onHighlightClicked);
        Button("ThemeButton", bottom, "Theme", ui.onThemeClicked);

        ui.canvIngameTimer = Canvas("canvIngameTimer", r);
        ui.canvIngameTimer.AddComponent<TimerController>();
        Transform timerPanel = Ui("Panel", ui.canvIngameTimer.transform).transform;
        // The three star sliders are children of the timer slider, so Widgets lists them after the
        // timer's own line.
        Slider timer = Slider("SliderTimer", timerPanel);
        for (int s = 1; s <= 3; s++) { Slider("SliderStar" + s, timer.transform); }
        Button("PauseButton", timerPanel, "Pause", ui.onPauseClicked);

        ui.canvIngameNoMoreMoves = Canvas("canvIngameNoMoreMoves", r);
        Label("NoMoreMovesText", ui.canvIngameNoMoreMoves.transform, "No more moves");
        Button("NoMoreMovesShuffleButton", ui.canvIngameNoMoreMoves.transform, "Shuffle", ui.onNoMoreMovesShuffleClicked);

        ui.canvExit = Canvas("canvExit", r);
        Label("ExitText", ui.canvExit.transform, "Quit the game?");
        Button("ExitOkButton", ui.canvExit.transform, "OK", ui.onExitOkClicked);
        Button("ExitMoreGamesButton", ui.canvExit.transform, "More games", ui.onExitMoreGamesClicked);
        Button("ExitCancelButton", ui.canvExit.transform, "Cancel", () => ui.onBackClicked(ui.canvExit));

        ui.canvDifficultyFinished = Canvas("canvDifficultyFinished", r);
        Label("DifficultyFinishedText", ui.canvDifficultyFinished.transform, "Difficulty finished!");
        Button("DifficultyNextButton", ui.canvDifficultyFinished.transform, "Next difficulty", ui.onDifficultyFinishedNext);
        Button("DifficultyMenuButton", ui.canvDifficultyFinished.transform, "Menu", () => ui.onMainMenuClicked(ui.canvDifficultyFinished));

        // The banner gets its own camera, a collider and a material named banner, and
        // Player.Screen prints that material's texture name.
        Camera bannerCamera = new GameObject("BannerCamera").AddComponent<Camera>();
        GameObject banner = new GameObject("PS_Banner");
        banner.AddComponent<MeshRenderer>().material = new Material("banner");
        banner.AddComponent<BoxCollider>();
        PS_Banner ps = banner.AddComponent<PS_Banner>();
        ps.uiCam = bannerCamera;
        ps.hitObjName = "";
        ps.RotateTime = 15;
        ps.BannerListAndroid = new[] {
            new PS_Banner.BannerInfo { texture = Resources.Load<Texture2D>("Banners/banner1"), Webcim = "https://example.com/games/solitaire" },
            new PS_Banner.BannerInfo { texture = Resources.Load<Texture2D>("Banners/banner2"), Webcim = "https://example.com/games/sudoku" } };
        // One banner list array is shared by all three platforms.
        ps.BannerListIOS = ps.BannerListAndroid;
        ps.BannerListAmazon = ps.BannerListAndroid;
    }

    // ---- action ----

    static void Action() {
        Managers();
        // The camera is tagged MainCamera, the tag Camera.main looks for.
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();

        // The tile is made a prefab before its components are added, and GameController receives
        // it as tileType.
        GameObject tile = Engine.MakePrefab(new GameObject("Tile"));
        Tile t = tile.AddComponent<Tile>();
        // Player.Screen names a tile's tint by comparing it with these two colours.
        t.selectedColor = new Color(1f, 0.9f, 0.4f);
        t.lockedColor = new Color(0.5f, 0.5f, 0.5f);
        // The collision mesh bounds are 1 wide, 0.4 high and 1.3 deep around the centre.
        tile.AddComponent<MeshCollider>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(1f, 0.4f, 1.3f)) };
        tile.AddComponent<BoxCollider>();
        tile.AddComponent<MeshRenderer>().material = new Material("tile");
        // idle is the default state. The shuffle states return to idle and send
        // animCallbackShuffleFinished after 0.5 s. tileShake and undo return after 0.3 s. fallDown
        // sends animCallbackHideNow and stays. Only fallDown and undo have triggers, so the other
        // states are entered by Animator.Play with the state name.
        tile.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController()
            .State("idle").State("tileShuffleIn", 0.5f, "idle", "animCallbackShuffleFinished")
            .State("tileShuffleOut", 0.5f, "idle", "animCallbackShuffleFinished").State("tileShake", 0.3f, "idle")
            .State("fallDown", 0.5f, null, "animCallbackHideNow").State("undo", 0.3f, "idle")
            .Trigger("fallDown", "fallDown").Trigger("undo", "undo");

        GameController game = new GameObject("GameController").AddComponent<GameController>();
        game.tileType = tile;
        game.textureThemes = new[] { Resources.Load<TextAsset>("Themes/classic"), Resources.Load<TextAsset>("Themes/modern") };
        // The action scene's layout is fixed to Levels/level2.
        game.levelDescriptorTextFile = Resources.Load<TextAsset>("Levels/level2");
        game.cameraMargin = 0.5f;
        // The hint clip holds only a name and a 0.5 s length.
        game.hintAnimation = new AnimationClip { name = "hintGetOut", length = 0.5f };

        // Player.Screen finds ground by name; its scale is 16 by 1 by 9.
        GameObject ground = new GameObject("ground");
        ground.AddComponent<MeshRenderer>().material = new Material("ground");
        ground.AddComponent<BoxCollider>();
        ground.AddComponent<GroundController>();
        ground.transform.localScale = new Vector3(16, 1, 9);

        // hintShower1 and hintShower2 each hold a child glow, whose getOut trigger plays a 0.5 s
        // state and then returns to idle.
        for (int i = 1; i <= 2; i++) {
            GameObject shower = new GameObject("hintShower" + i);
            GameObject glow = new GameObject("glow");
            glow.transform.SetParent(shower.transform);
            glow.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController()
                .State("idle").State("getOut", 0.5f, "idle").Trigger("getOut", "getOut");
        }
    }
}
