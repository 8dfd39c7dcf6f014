/*
 * Creates the game's whole object tree in code and wires every manager and screen field that the
 * game's scripts read. Build first unloads any earlier scene and refills the shared list of ten
 * digit sprites. It then creates the manager hierarchy, the two cameras, the gameplay roots, the
 * UI screens under one canvas, an inactive prefab holder and the sound assets, passing each new
 * component straight into the fields that need it. The helpers stack: Node makes and parents an
 * object, Panel adds an anchored position, Picture adds an Image with a blank sprite from Art,
 * PlainButton adds a Button with its listener, and UiButton adds an icon and a ButtonDef on top.
 * Objects are created in call order, so the order of the calls is the child order the scripts see.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the game's scene holds: its objects in the child order the scripts read,
/// their components with the inspector values, placeholder assets (blank sprites and silent clips
/// named for what they stand for) and each button's onClick. Engine.Load then activates it.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Ten placeholder sprites named "0" to "9", so index i is digit i. This one list is handed to
    /// every digit display built below.
    /// </summary>
    static readonly List<Sprite> numbers = new List<Sprite>();

    /// <summary>Any scene loaded before is put away first.</summary>
    public static void Build()
    {
        Engine.Unload();
        // The list is cleared in place before refilling; otherwise a second Build would keep the
        // old sprites at 0 to 9 and add new ones at 10 to 19.
        numbers.Clear();
        for (int i = 0; i < 10; i++) numbers.Add(Art(i.ToString()));

        // Managers: data, game, then sound managers, in the order Managers.Awake reads them.
        GameObject managers = Node("Managers");
        managers.AddComponent<Managers>();
        GameObject dataManagers = Node("DataManagers", managers);
        dataManagers.AddComponent<GameStatsDm>();
        dataManagers.AddComponent<PlayerStatsDm>();
        dataManagers.AddComponent<UnlockConditionsDm>();
        dataManagers.AddComponent<AchievementsDm>();
        GameObject gameManagers = Node("GameManagers", managers);
        // Only the managers that get fields set later are kept in variables; TimeManager and
        // ScoreManager are added with their defaults.
        var debugManager = gameManagers.AddComponent<DebugManager>();
        var resolutionManager = gameManagers.AddComponent<ResolutionManager>();
        var screenManager = gameManagers.AddComponent<ScreenManager>();
        gameManagers.AddComponent<TimeManager>();
        var gameStateManager = gameManagers.AddComponent<GameStateManager>();
        var matchManager = gameManagers.AddComponent<MatchManager>();
        var timeAttackManager = gameManagers.AddComponent<TimeAttackManager>();
        gameManagers.AddComponent<ScoreManager>();
        var playerManager = gameManagers.AddComponent<PlayerManager>();
        var ballManager = gameManagers.AddComponent<BallManager>();
        var mobileFeaturesManager = gameManagers.AddComponent<MobileFeaturesManager>();
        var gamingPlatformManager = gameManagers.AddComponent<GamingPlatformManager>();
        var everyPlayManager = gameManagers.AddComponent<EveryPlayManager>();
        var shareManager = gameManagers.AddComponent<ShareManager>();
        var backgroundManager = gameManagers.AddComponent<BackgroundManager>();
        var colorManager = gameManagers.AddComponent<ColorManager>();
        var uiManager = gameManagers.AddComponent<UiManager>();
        GameObject soundManagers = Node("SoundManagers", managers);
        soundManagers.AddComponent<SoundManager>();
        var soundPlayerManager = soundManagers.AddComponent<SoundPlayerManager>();
        var musicPlayerManager = soundManagers.AddComponent<MusicPlayerManager>();
        // MusicSource comes before SfxSources, which holds eight sources named Sfx0 to Sfx7.
        Node("MusicSource", soundManagers).AddComponent<AudioSource>();
        GameObject sfxSources = Node("SfxSources", soundManagers);
        for (int i = 0; i < 8; i++) Node("Sfx" + i, sfxSources).AddComponent<AudioSource>();

        // Cameras: the main one looks at the court; the background one paints behind it.
        GameObject mainCamera = Node("Main Camera");
        // The MainCamera tag is what Camera.main looks up.
        mainCamera.tag = "MainCamera";
        var camera = mainCamera.AddComponent<Camera>();
        // This is half the view height in world units. With the 100 pixels per unit that Art uses,
        // 2 × 1.92 × 100 = 384 pixels, the height of refResolution set below. At the 682 × 384
        // reference, the half width is 1.92 × 682 / 384 ≈ 3.41 units.
        camera.orthographicSize = 1.92f;
        var bgCamera = Node("BgCamera").AddComponent<Camera>();
        // The background camera gets the same size, so both frame the same area.
        bgCamera.orthographicSize = 1.92f;

        // Main and tint colours for the red and blue sides.
        colorManager.redP = new Color(0.91f, 0.26f, 0.24f);
        colorManager.blueP = new Color(0.22f, 0.47f, 0.91f);
        colorManager.redTintP = new Color(1f, 0.55f, 0.5f);
        colorManager.blueTintP = new Color(0.5f, 0.7f, 1f);

        resolutionManager.mCamera = camera;
        // This one Material instance is also given to TransitionDef below, so both refer to the
        // same material.
        resolutionManager.transitionEffect = new Material(Shader.Find("Transition"));
        // 682 × 384 is a ratio of about 1.78, close to 16:9.
        screenManager.refResolution = new Vector2(682, 384);

        // Gameplay objects, hidden during the splash screens.
        GameObject canvasScore = Node("CanvasScore");
        GameObject bgObjects = Node("bgObjects");
        GameObject activeObjects = Node("activeObjects");
        // GameStateManager receives the three roots as references rather than finding them by
        // name.
        gameStateManager.CanvasScore = canvasScore;
        gameStateManager.bgObjects = bgObjects;
        gameStateManager.activeObjects = activeObjects;

        var background = Node("Background", bgObjects).AddComponent<SpriteRenderer>();
        background.sprite = Art("court");
        backgroundManager.bgSr = background;
        backgroundManager.bgCam = bgCamera;
        // Three court themes, each a camera colour, a tint colour and a digColor; the Background
        // sprite itself is a single placeholder.
        backgroundManager.backgrounds.Add(Court(new Color(0.16f, 0.18f, 0.3f), new Color(1f, 1f, 1f), new Color(0.95f, 0.85f, 0.3f)));
        backgroundManager.backgrounds.Add(Court(new Color(0.3f, 0.15f, 0.2f), new Color(1f, 0.9f, 0.9f), new Color(0.4f, 0.9f, 0.8f)));
        backgroundManager.backgrounds.Add(Court(new Color(0.12f, 0.28f, 0.18f), new Color(0.9f, 1f, 0.9f), new Color(1f, 0.6f, 0.3f)));

        // Player 0 sits at x = -3 and player 1 at x = 3, inside the ±3.41 half width at the
        // reference resolution.
        PlayerController player0 = Player(activeObjects, 0, -3.0f, "Alfred Red");
        PlayerController player1 = Player(activeObjects, 1, 3.0f, "Billy Blue");
        playerManager.players = new List<PlayerController> { player0, player1 };
        // Sizes here are in pixels, as the child offsets show: a 48-pixel bat is 0.48 units at 100
        // pixels per unit.
        playerManager.batSize = new Vector2(8, 48);
        playerManager.SuperHitSize = new Vector2(60, 60);
        playerManager.moveSpeed = 1f;

        ballManager.ballT = Ball(activeObjects).transform;
        ballManager.initSpeedFactor = 1f;
        ballManager.initSuperHitSpeedFactor = 0f;
        ballManager.ballSize = new Vector2(12, 12);
        ballManager.initBallSpeed = new Vector2(170, 170);
        // The whole screen, (0, 0, 1, 1), is the game area.
        ballManager.gameAreaRatio = new Rect(0, 0, 1, 1);

        GameObject coin = Node("Coin", activeObjects);
        var coinDef = coin.AddComponent<CoinDef>();
        coinDef.coinLandedSa = Sound("coin landed");
        // The coin's Model child starts inactive, so the coin draws nothing until the child is
        // activated.
        Node("Model", coin, false).AddComponent<SpriteRenderer>().sprite = Art("coin");
        ballManager.coinDef = coinDef;

        GameObject coin2d = Node("Coin2d", canvasScore);
        Image coin2dImage = Picture(coin2d, "coin red");
        // The on-screen coin starts with its Image disabled and showing the red sprite; Coin2dDef
        // gets both colours' sprites.
        coin2dImage.enabled = false;
        var coin2dDef = coin2d.AddComponent<Coin2dDef>();
        coin2dDef.redSprite = Art("coin red");
        coin2dDef.blueSprite = Art("coin blue");

        GameObject goalExplosion = Node("GoalExplosion", activeObjects);
        goalExplosion.AddComponent<ParticleSystem>();
        goalExplosion.AddComponent<GoalExplosionDef>();
        // Sparks is a second particle system, a child of the explosion's own.
        Node("Sparks", goalExplosion).AddComponent<ParticleSystem>();
        Node("CamShake", activeObjects).AddComponent<CamShakeDef>();

        // UI: every screen under the canvas.
        GameObject ui = Node("UI");
        GameObject canvas = Node("Canvas", ui);
        // The scaler lives on the canvas but is handed to ResolutionManager.
        resolutionManager.canvasScaler = canvas.AddComponent<CanvasScaler>();

        // Each screen is appended under Canvas in this order, and Transition and EventSystem come
        // after all of them. In Unity's UI a later sibling draws over earlier ones, so the
        // transition image sits on top.
        SplashScreens(canvas, bgCamera);
        MainMenu(canvas, everyPlayManager);
        Score(canvasScore);
        TimeAttackHud(canvas);
        PauseScreenDef pauseScreen = PauseScreen(canvas);
        SettingsScreen(canvas);
        Credits(canvas);
        // Only the two result screens are handed to MobileFeaturesManager.
        mobileFeaturesManager.resultScreenDef = ResultScreen(canvas, everyPlayManager);
        mobileFeaturesManager.timeAttackResultScreenDef = TimeAttackResultScreen(canvas, everyPlayManager, shareManager, gamingPlatformManager);

        GameObject transition = Node("Transition", canvas);
        // The noise image starts disabled.
        Picture(transition, "noise").enabled = false;
        var transitionDef = transition.AddComponent<TransitionDef>();
        transitionDef.transitionMaterialP = resolutionManager.transitionEffect;
        // The EventSystem is a child of the canvas and is also given to UiManager.
        uiManager.eventSystemP = Node("EventSystem", canvas).AddComponent<EventSystem>();

        // Prefabs live under an inactive holder, so they never run themselves.
        GameObject prefabs = Node("Prefabs", null, false);
        // The debug screen and the trace text are passed as Transforms, not GameObjects.
        debugManager.debugScreenPf = DebugScreen(prefabs, gamingPlatformManager).transform;
        GameObject debugText = Node("DebugTrace", prefabs);
        debugText.AddComponent<Text>();
        debugManager.debugTextPf = debugText.transform;

        // Sounds and music.
        soundPlayerManager.hitSa = Sound("hit");
        soundPlayerManager.superHitSa = Sound("super hit");
        soundPlayerManager.superHitFailSa = Sound("super hit fail");
        soundPlayerManager.wallHitSa = Sound("wall hit");
        // The second argument is the clip length in seconds; the charging clip lasts 2 s, which is
        // 88200 samples.
        soundPlayerManager.chargingSa = Sound("charging", 2f);
        soundPlayerManager.doubleSuperHitSa = Sound("double super hit");
        // The crowd reaction has one alternate, crowd gasps, with the same weight and a random
        // pitch.
        soundPlayerManager.crowdReactionSa = Sound("crowd cheers", 1.5f, "crowd gasps");
        soundPlayerManager.goalSa = Sound("goal");
        soundPlayerManager.ballSpawningSa = Sound("ball spawning");
        soundPlayerManager.voiceAttackSa = Sound("voice attack");
        soundPlayerManager.crowdMadSa = Sound("crowd goes mad", 2f);
        soundPlayerManager.matchStartSa = Sound("match start");
        soundPlayerManager.coinFlipSa = Sound("coin flip");
        // Button sounds are the shortest, at 0.2 s or 8820 samples.
        soundPlayerManager.buttonClickedSa = Sound("button down", 0.2f);
        soundPlayerManager.buttonReleasedSa = Sound("button up", 0.2f);
        // The menu music is a 120 s silent clip of 5292000 samples.
        musicPlayerManager.playSa = Sound("menu music", 120f);

        // Time attack starts with 30 on its timer.
        timeAttackManager.startTimer = 30f;
        // Two leaderboard identifiers, one per field; Achievement below uses a single id for both
        // of its platform ids.
        gamingPlatformManager.scoreLeaderboardGpg = "leaderboard_super_training";
        gamingPlatformManager.scoreLeaderboardGc = "super_training";
        // Each achievement pairs an unlock condition type with its threshold, such as 10 for
        // ULTRAHITCOUNT and 100 for GOALSPEED.
        gamingPlatformManager.achievementsData.Add(Achievement("First Super", "achievement_first_super", UnlockConditionsDm.UnlockConditionType.SUPERHITCOUNT, 1));
        gamingPlatformManager.achievementsData.Add(Achievement("Ultra", "achievement_ultra", UnlockConditionsDm.UnlockConditionType.ULTRAHITLEVEL, 1));
        gamingPlatformManager.achievementsData.Add(Achievement("Ultra Fan", "achievement_ultra_fan", UnlockConditionsDm.UnlockConditionType.ULTRAHITCOUNT, 10));
        gamingPlatformManager.achievementsData.Add(Achievement("Speedster", "achievement_speedster", UnlockConditionsDm.UnlockConditionType.GOALSPEED, 100));
        gamingPlatformManager.achievementsData.Add(Achievement("Trainee", "achievement_trainee", UnlockConditionsDm.UnlockConditionType.HISCORE, 5));
        gamingPlatformManager.achievementsData.Add(Achievement("Viking Spirit", "achievement_viking_spirit", UnlockConditionsDm.UnlockConditionType.VIKING_SPIRIT, 1));
    }

    static BackgroundManager.Background Court(Color camColor, Color tintColor, Color digColor)
    {
        // Packs the three colours of one court theme.
        return new BackgroundManager.Background { camColor = camColor, tintColor = tintColor, digColor = digColor };
    }

    static PlayerController Player(GameObject parent, int playerId, float x, string look)
    {
        GameObject player = Node("Player" + playerId, parent);
        player.transform.localPosition = new Vector3(x, 0f, 0f);
        player.AddComponent<SpriteRenderer>().sprite = Art(look);
        var controller = player.AddComponent<PlayerController>();
        controller.playerId = playerId;
        // Each player owns half of the screen for both touch and movement: player 0 gets (0, 0,
        // 0.5, 1), the left half, and player 1 gets (0.5, 0, 0.5, 1), the right half.
        controller.touchableScreenAreaRatio = new Rect(0.5f * playerId, 0, 0.5f, 1);
        controller.movableScreenAreaRatio = new Rect(0.5f * playerId, 0, 0.5f, 1);
        var playerDef = player.AddComponent<PlayerDef>();
        player.AddComponent<Animator>();

        // Child 0 is the bat: its position is the bat rect's bottom corner on the court side.
        GameObject bat = Node("Bat", player);
        // The bat is 48 pixels / 100 = 0.48 units tall, and half of that gives y = -0.24.
        bat.transform.localPosition = new Vector3(0f, -0.24f, 0f);
        bat.AddComponent<SpriteRenderer>().sprite = Art(playerId == 0 ? "red bat" : "blue bat");

        GameObject bubble = Node("Bubble", player);
        // The bubble leans toward the court centre, 0.9 units up: +0.6 for player 0 on the left
        // and -0.6 for player 1 on the right.
        bubble.transform.localPosition = new Vector3(playerId == 0 ? 0.6f : -0.6f, 0.9f, 0f);
        var bubbleDef = bubble.AddComponent<BubbleDef>();
        bubbleDef.onCoinFlipResultDelay = new Vector2(0.1f, 0.3f);
        // Six picto sprites in list order, so index 0 is skull.
        foreach (string picto in new[] { "skull", "fire", "heart", "lightning", "poop", "star" }) bubbleDef.pictoSprites.Add(Art(picto));
        // Two inactive layouts, with three and four pictos, are built under the bubble; its
        // background sprite starts disabled.
        Pictos(Node("ThreePictos", bubble, false), 3);
        Pictos(Node("FourPictos", bubble, false), 4);
        GameObject bubbleBg = Node("BubbleBg", bubble);
        bubbleBg.AddComponent<Animator>();
        var bubbleSprite = bubbleBg.AddComponent<SpriteRenderer>();
        bubbleSprite.sprite = Art("bubble");
        bubbleSprite.enabled = false;

        GameObject charge = Node("Charge", player);
        playerDef.chargeEffect = charge.AddComponent<ParticleSystem>();
        // The charge particles start with emission off.
        playerDef.chargeEffect.enableEmission = false;
        return controller;
    }

    /// <summary>
    /// Spaces count pictos evenly from x = -0.2 to 0.2 with a step of 0.4 / (count - 1). For 3 that
    /// gives -0.2, 0 and 0.2; for 4 it gives -0.2, about -0.067, about 0.067 and 0.2. Build calls
    /// it only with 3 and 4.
    /// </summary>
    static void Pictos(GameObject container, int count)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject picto = Node("Picto" + i, container);
            picto.transform.localPosition = new Vector3(-0.2f + 0.4f * i / (count - 1), 0f, 0f);
            // Each picto's sprite starts disabled, and each carries a PictoDef.
            picto.AddComponent<SpriteRenderer>().enabled = false;
            picto.AddComponent<PictoDef>();
        }
    }

    static GameObject Ball(GameObject parent)
    {
        GameObject ball = Node("Ball", parent);
        var ballDef = ball.AddComponent<BallDef>();
        ball.AddComponent<Animator>();
        // Child 0 is the origin of the ball's rect, half a ball down and left; child 1 its sprite.
        Node("Origin", ball).transform.localPosition = new Vector3(-0.06f, -0.06f, 0f);
        var sprite = Node("Sprite", ball).AddComponent<SpriteRenderer>();
        sprite.sprite = Art("ball");

        GameObject serveArrow = Node("ServeArrow", ball);
        Node("Arrow", serveArrow).AddComponent<SpriteRenderer>().sprite = Art("serve arrow");
        GameObject arrowTip = Node("ArrowTip", serveArrow);
        // The tip sits 0.4 units along x from the arrow holder, and only the tip carries
        // ServeArrowDef.
        arrowTip.transform.localPosition = new Vector3(0.4f, 0f, 0f);
        arrowTip.AddComponent<SpriteRenderer>().sprite = Art("serve arrow tip");
        arrowTip.AddComponent<ServeArrowDef>();
        ballDef.serveArrow = serveArrow.transform;

        ballDef.ballSpark = Node("Spark", ball).AddComponent<ParticleSystem>();
        ballDef.ballTrail = Node("Trail", ball).AddComponent<ParticleSystem>();
        ballDef.ballImplosion = Node("Implosion", ball).AddComponent<ParticleSystem>();
        ballDef.ballSuperTrail = Node("SuperTrail", ball).AddComponent<ParticleSystem>();
        ballDef.ballSuperTrailDirt = Node("SuperTrailDirt", ball).AddComponent<ParticleSystem>();
        // Spark is left emitting; the trail, the implosion and both super trails start with
        // emission off.
        foreach (ParticleSystem effect in new[] { ballDef.ballTrail, ballDef.ballImplosion, ballDef.ballSuperTrail, ballDef.ballSuperTrailDirt }) effect.enableEmission = false;

        GameObject speedlines = Node("Speedlines", ball);
        // Three speedline systems, all off, sit under one BallSpeedlineDef that holds time ranges
        // for being on and for pausing.
        for (int i = 0; i < 3; i++) Node("Speedline" + i, speedlines).AddComponent<ParticleSystem>().enableEmission = false;
        ballDef.ballSpeedlineDef = speedlines.AddComponent<BallSpeedlineDef>();
        ballDef.ballSpeedlineDef.activatedTimeRange = new Vector2(0.1f, 0.3f);
        ballDef.ballSpeedlineDef.pauseTimeRange = new Vector2(0.05f, 0.2f);

        GameObject circle = Node("Circle", ball);
        // The charge circle is scaled three times and starts with its sprite disabled.
        circle.transform.localScale = new Vector3(3f, 3f, 1f);
        var circleSprite = circle.AddComponent<SpriteRenderer>();
        circleSprite.sprite = Art("charge circle");
        circleSprite.enabled = false;
        ballDef.ballCircle = circle.transform;
        return ball;
    }

    static void SplashScreens(GameObject canvas, Camera bgCamera)
    {
        // The splash holder itself is active, but its Container and each screen in it start
        // inactive.
        GameObject splash = Node("SplashScreens", canvas);
        var splashDef = splash.AddComponent<SplashScreenDef>();
        splashDef.bgCamera = bgCamera;
        splashDef.displayTime = 2f;
        GameObject container = Node("Container", splash, false);
        // The studio splash carries two background colours and the engine splash one; displayTime
        // is 2.
        splashDef.splashScreens.Add(Splash(container, "StudioLogo", "studio jingle", new Color(0.1f, 0.1f, 0.1f), new Color(0.2f, 0.1f, 0.3f)));
        splashDef.splashScreens.Add(Splash(container, "EngineLogo", "engine jingle", new Color(1f, 1f, 1f)));
    }

    static SplashScreenDef.SplashScreen Splash(GameObject container, string name, string sound, params Color[] colors)
    {
        GameObject screen = Node(name, container, false);
        Picture(screen, name);
        // Each splash pairs its inactive logo screen with a 1.5 s jingle and the given colours,
        // copied into a list.
        return new SplashScreenDef.SplashScreen { gameObject = screen, sound = Sound(sound, 1.5f), backgroundColors = new List<Color>(colors) };
    }

    static void MainMenu(GameObject canvas, EveryPlayManager everyPlayManager)
    {
        GameObject menu = Node("MainMenu", canvas);
        var menuDef = menu.AddComponent<MainMenuDef>();
        menuDef.inFlashTime = 0.1f;
        menuDef.menuIntroBatSa = Sound("bats drop");
        menuDef.menuSCFTSa = Sound("title voice", 1.5f);

        // The positions given here are where each panel waits off screen; they slide in to (0, 0).
        GameObject container = Node("Container", menu, false);
        // The localPosition set after each UiButton moves the button inside its panel, while the
        // panel's anchored position is its waiting spot.
        Picture(Panel("Logo", container, 0, 720), "logo");
        // The settings and credits buttons are activable; the versus, super and recorder buttons
        // are not.
        UiButton("SettingsButton", Panel("Settings", container, -1280, 0), menuDef.SettingsButtonAction, true).transform.localPosition = new Vector3(-560, -290, 0);
        UiButton("CreditsButton", Panel("Credits", container, -1280, 0), menuDef.CreditsButtonAction, true).transform.localPosition = new Vector3(-440, -290, 0);
        UiButton("VersusButton", Panel("Versus", container, 1280, 0), menuDef.VersusButtonAction).transform.localPosition = new Vector3(300, -150, 0);
        UiButton("SuperButton", Panel("Super", container, -1280, 0), menuDef.SuperButtonAction).transform.localPosition = new Vector3(-300, -150, 0);
        GameObject disclaimers = Panel("Disclaimers", container, 0, -720);
        // The recorder button sits in the Disclaimers panel and calls EveryPlayManager directly.
        UiButton("RecorderButton", disclaimers, everyPlayManager.OpenEveryPlayAction).transform.localPosition = new Vector3(560, -290, 0);
        Picture(Panel("Presents", container, 0, 720), "presents");

        // The two drop bats start inactive, 200 units either side of centre and 720 up.
        GameObject dropBats = Node("DropBats", menu, false);
        Picture(Panel("RedBat", dropBats, -200, 720), "red bat");
        Picture(Panel("BlueBat", dropBats, 200, 720), "blue bat");
    }

    static void Score(GameObject canvas)
    {
        GameObject score = Node("Score", canvas);
        var scoreDef = score.AddComponent<ScoreDef>();
        scoreDef.numbers = numbers;
        // Both score images start on digit 0, and ScoreDef holds the shared digit list.
        scoreDef.player0Score = Picture(Panel("P1Score", score, -120, 300), "0");
        scoreDef.player1Score = Picture(Panel("P2Score", score, 120, 300), "0");

        GameObject speedCounter = Node("SpeedCounter", canvas);
        speedCounter.transform.localPosition = new Vector3(0, 200, 0);
        Picture(Node("Label", speedCounter), "km/h");
        GameObject counter = Node("Container", speedCounter);
        Picture(Node("Bg", counter), "speed panel");
        GameObject digits = Node("Digits", counter);
        // Three speed digits at x = -40, 0 and 40, 40 units apart.
        for (int i = 0; i < 3; i++) Picture(Panel("SpeedDigit" + i, digits, -40 + 40 * i, 0), "0");
        speedCounter.AddComponent<Animator>();
        speedCounter.AddComponent<SpeedCounterDef>().numbers = numbers;
    }

    static void TimeAttackHud(GameObject canvas)
    {
        GameObject hud = Node("TimeAttack", canvas);
        var hudDef = hud.AddComponent<TimeAttackDef>();
        hudDef.numbers = numbers;
        GameObject container = Node("Container", hud, false);
        Panel("Timer", container, 0, 320).AddComponent<Text>();
        for (int i = 0; i < 4; i++)
        {
            // All four digits share anchored position (0, 250) and size 72 × 96, start disabled,
            // and enter scoreNumbers in index order.
            GameObject digit = Panel("TaDigit" + i, container, 0, 250);
            ((RectTransform)digit.transform).sizeDelta = new Vector2(72, 96);
            Image image = Picture(digit, "0");
            image.enabled = false;
            hudDef.scoreNumbers.Add(image);
        }
        GameObject feedback = Panel("ScoreFeedback", container, 0, 160);
        feedback.AddComponent<Text>();
        feedback.AddComponent<TimeAttackScoreFeedbackDef>();
    }

    static PauseScreenDef PauseScreen(GameObject canvas)
    {
        GameObject pause = Node("PauseScreen", canvas);
        var pauseDef = pause.AddComponent<PauseScreenDef>();
        GameObject container = Node("Container", pause, false);
        UiButton("ResumeButton", Panel("Resume", container, 0, 720), pauseDef.ResumeButtonAction);
        UiButton("PauseMenuButton", Panel("Menu", container, 0, -720), pauseDef.MenuButtonAction);
        // The pause button's holder hangs straight under the canvas, not under the inactive
        // container, and starts inactive itself.
        GameObject holder = Panel("PauseButtonHolder", canvas, 600, 320);
        holder.SetActive(false);
        pauseDef.pauseButton = UiButton("PauseButton", holder, pauseDef.PauseButtonAction, true);
        return pauseDef;
    }

    static void SettingsScreen(GameObject canvas)
    {
        GameObject settings = Node("Settings", canvas);
        var settingsDef = settings.AddComponent<SettingsScreenDef>();
        GameObject container = Node("Container", settings, false);
        Picture(Panel("Bg", container, 0, -720), "settings panel");
        // Four activable toggles 120 units apart, at x = -180, -60, 60 and 180.
        UiButton("MuteButton", Panel("Mute", container, -1280, 0), settingsDef.MuteButtonAction, true).transform.localPosition = new Vector3(-180, 0, 0);
        UiButton("RotationLockButton", Panel("RotationLock", container, -1280, 0), settingsDef.RotationLockButtonAction, true).transform.localPosition = new Vector3(-60, 0, 0);
        UiButton("SaveBatteryButton", Panel("SaveBattery", container, 1280, 0), settingsDef.SaveBatteryButtonAction, true).transform.localPosition = new Vector3(60, 0, 0);
        UiButton("VibrationsButton", Panel("Vibrations", container, 1280, 0), settingsDef.VibrationsButtonAction, true).transform.localPosition = new Vector3(180, 0, 0);
    }

    static void Credits(GameObject canvas)
    {
        GameObject credits = Node("CreditsScreen", canvas);
        var creditsDef = credits.AddComponent<CreditsDef>();
        GameObject container = Node("Container", credits, false);
        GameObject left = Node("Left", container);
        Picture(Panel("LeftHeader", left, -320, 250), "credits artists");
        // Left column rows step 120 units down from y = 120, while right column rows step 100
        // units down from y = 120.
        UiButton("QuavolinButton", Panel("Quavolin", left, -320, 120), creditsDef.QuavolinButtonAction);
        UiButton("JaldatiaButton", Panel("Jaldatia", left, -320, 0), creditsDef.JaldatiaButtonAction);
        UiButton("GarnemexButton", Panel("Garnemex", left, -320, -120), creditsDef.GarnemexButtonAction);
        GameObject right = Node("Right", container);
        Picture(Panel("RightHeader", right, 320, 250), "credits studio");
        UiButton("TwitterButton", Panel("Twitter", right, 320, 120), creditsDef.TwitterButtonAction);
        UiButton("FacebookButton", Panel("Facebook", right, 320, 20), creditsDef.FacebookButtonAction);
        UiButton("PatreonButton", Panel("Patreon", right, 320, -80), creditsDef.PatreonButtonAction);
        UiButton("BandcampButton", Panel("Bandcamp", right, 320, -180), creditsDef.BandcampButtonAction);
    }

    static ResultScreenDef ResultScreen(GameObject canvas, EveryPlayManager everyPlayManager)
    {
        GameObject result = Node("ResultScreen", canvas);
        var resultDef = result.AddComponent<ResultScreenDef>();
        resultDef.p1Name = Art("Alfred Red");
        resultDef.p2Name = Art("Billy Blue");
        resultDef.numbers = numbers;

        // Where player 1's panels wait; player 2's are mirrored.
        GameObject container = Node("Container", result, false);
        GameObject portrait = Panel("Portrait", container, -1000, 0);
        // The shadow is created before the image, so the image is the later child of the portrait.
        Picture(Node("PortraitShadow", portrait), "portrait shadow");
        Picture(Node("PortraitImage", portrait), "winner portrait");
        GameObject menu = Panel("Menu", container, 300, -720);
        UiButton("ResultMenuButton", Panel("MenuHolder", menu, -120, -250), resultDef.MenuButtonAction);
        UiButton("ResultRetryButton", Panel("RetryHolder", menu, 0, -250), resultDef.PlayAgainButtonAction);
        ButtonDef replay = UiButton("ResultReplayButton", Panel("ReplayHolder", menu, 120, -250), everyPlayManager.OpenLastReplayAction);
        // Both replay buttons, this one and the time attack one, go into watchReplayButtons.
        everyPlayManager.watchReplayButtons.Add(replay);
        GameObject score = Panel("Score", container, 300, 720);
        Picture(Node("ScoreBg", score), "score panel");
        Picture(Panel("Name", score, 0, 120), "Alfred Red");
        Picture(Panel("RefWinsName", score, 0, 60), "ref name");
        Picture(Panel("Wins", score, 0, 0), "wins");
        Picture(Panel("Dash", score, 0, -80), "dash");
        Picture(Panel("ScoreP1", score, -60, -80), "0");
        Picture(Panel("ScoreP2", score, 60, -80), "0");
        return resultDef;
    }

    static TimeAttackResultScreenDef TimeAttackResultScreen(GameObject canvas, EveryPlayManager everyPlayManager, ShareManager shareManager, GamingPlatformManager gamingPlatformManager)
    {
        GameObject result = Node("TimeAttackResult", canvas);
        var resultDef = result.AddComponent<TimeAttackResultScreenDef>();
        resultDef.numbers = numbers;

        // Laid out where they show; menu elements wait below the screen, score elements above.
        GameObject container = Node("Container", result, false);
        GameObject menu = Node("Menu", container);
        UiButton("TaMenuButton", Panel("MenuHolder", menu, -300, -280), resultDef.MenuButtonAction);
        UiButton("TaRetryButton", Panel("RetryHolder", menu, -180, -280), resultDef.PlayAgainButtonAction);
        ButtonDef replay = UiButton("TaReplayButton", Panel("ReplayHolder", menu, -60, -280), everyPlayManager.OpenLastReplayAction);
        everyPlayManager.watchReplayButtons.Add(replay);
        // The share button is the only button kept on the time attack result def.
        resultDef.shareButton = UiButton("ShareButton", Panel("ShareHolder", menu, 60, -280), shareManager.ShareButtonAction);
        UiButton("LeaderboardButton", Panel("LeaderboardHolder", menu, 180, -280), gamingPlatformManager.OpenLeaderboard);
        UiButton("AchievementsButton", Panel("AchievementsHolder", menu, 300, -280), gamingPlatformManager.OpenAchievements);
        GameObject score = Node("Score", container);
        Picture(Panel("Title", score, 0, 260), "super training");
        Picture(Panel("P1Label", score, -200, 60), "Alfred Red");
        Picture(Panel("P2Label", score, 200, 60), "Billy Blue");
        // Best and the two player point values are plain Text, not digit sprites.
        Panel("Best", score, 0, -150).AddComponent<Text>();
        Panel("P1Points", score, -200, 0).AddComponent<Text>();
        Panel("P2Points", score, 200, 0).AddComponent<Text>();
        GameObject total = Panel("Total", score, 0, 130);
        var totalDef = total.AddComponent<SpriteBasedNumberDef>();
        totalDef.numbers = numbers;
        // Four total digits start disabled and enter scoreNumbers in index order.
        for (int i = 0; i < 4; i++)
        {
            Image digit = Picture(Node("TotalDigit" + i, total), "0");
            digit.enabled = false;
            totalDef.scoreNumbers.Add(digit);
        }
        return resultDef;
    }

    static GameObject DebugScreen(GameObject prefabs, GamingPlatformManager gamingPlatformManager)
    {
        // Built under Prefabs, so the whole debug screen sits inside an inactive tree.
        GameObject screen = Node("DebugScreen", prefabs);
        var screenDef = screen.AddComponent<DebugScreenDef>();
        GameObject panel = Panel("DebugPanel", screen, -600, 340);
        GameObject bg = Node("DebugBg", panel);
        Picture(bg, "debug panel");
        GameObject field = Node("FieldFramerate", bg);
        Node("FramerateLabel", field).AddComponent<Text>().text = "Framerate";
        // The framerate field is an InputField named FramerateInput, which the type command can
        // fill by that name.
        Node("FramerateInput", field).AddComponent<InputField>();
        // These use PlainButton, so they have no icon and no ButtonDef.
        PlainButton("SetFramerateButton", bg, screenDef.SetTargetFramerateAction);
        PlainButton("DeleteSaveButton", bg, screenDef.DeleteSaveAction);
        PlainButton("ResetAchievementsButton", bg, gamingPlatformManager.ResetAchievements);
        PlainButton("DebugSwitchButton", screen, screenDef.SwitchDebugScreen);
        return screen;
    }

    static AchievementSo Achievement(string name, string id, UnlockConditionsDm.UnlockConditionType type, int threshold)
    {
        var asset = ScriptableObject.CreateInstance<AchievementSo>();
        asset.name = name;
        // The achievement name doubles as the asset name, and one id fills both idGPG and idIOS.
        asset.achievement = new AchievementsDm.Achievement { name = name, idGPG = id, idIOS = id };
        asset.achievement.unlockCondition.type = type;
        asset.achievement.unlockCondition.unlockCondInt = threshold;
        return asset;
    }

    /// <summary>A sound asset with a silent clip named for it; alternates share the pick by weight.</summary>
    static SoundAssetSo Sound(string name, float seconds = 0.5f, params string[] alternates)
    {
        var asset = ScriptableObject.CreateInstance<SoundAssetSo>();
        asset.name = name;
        asset.sounds = new List<SoundManager.Sound>();
        // Clip length is seconds × 44100 samples, mono, truncated to int, so the default 0.5 s
        // gives 22050.
        asset.sounds.Add(new SoundManager.Sound { aClip = AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false), weight = 1f });
        foreach (string alternate in alternates)
        {
            // Only alternates get a random pitch, within -0.1 to 0.1; the first clip keeps a fixed
            // pitch.
            asset.sounds.Add(new SoundManager.Sound { aClip = AudioClip.Create(alternate, (int)(seconds * 44100), 1, 44100, false), weight = 1f, isPitchRandom = true, pitchVariation = new Vector2(-0.1f, 0.1f) });
        }
        return asset;
    }

    /// <summary>A blank placeholder sprite named for what it stands for.</summary>
    static Sprite Art(string name)
    {
        // A 1 × 1 texture at 100 pixels per unit makes a 0.01-unit sprite pivoted at its centre;
        // the name is set on the texture.
        var texture = new Texture2D(1, 1);
        texture.name = name;
        return Sprite.Create(texture, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 100f);
    }

    static GameObject Node(string name, GameObject parent = null, bool active = true)
    {
        var gameObject = new GameObject(name);
        // worldPositionStays false keeps the default local position, rotation and scale under the
        // new parent.
        if (parent != null) gameObject.transform.SetParent(parent.transform, false);
        // Only activeSelf is cleared; children added later stay active themselves but are inactive
        // in the hierarchy.
        if (!active) gameObject.SetActive(false);
        return gameObject;
    }

    static GameObject Panel(string name, GameObject parent, float x, float y)
    {
        // The position is set as anchoredPosition, relative to the parent's anchors, not as a
        // local position.
        GameObject panel = Node(name, parent);
        ((RectTransform)panel.transform).anchoredPosition = new Vector2(x, y);
        return panel;
    }

    static Image Picture(GameObject gameObject, string sprite)
    {
        var image = gameObject.AddComponent<Image>();
        image.sprite = Art(sprite);
        return image;
    }

    /// <summary>A button of the game's kind: its image, child 0 its icon, a ButtonDef, and its action.</summary>
    static ButtonDef UiButton(string name, GameObject parent, UnityAction action, bool activable = false)
    {
        GameObject button = PlainButton(name, parent, action);
        // The icon sprite is named like "MuteButton icon" and the activated sprite like
        // "MuteButton on"; isActivable is true only where a caller passes true.
        Picture(Node(name + "Icon", button), name + " icon");
        var buttonDef = button.AddComponent<ButtonDef>();
        buttonDef.isActivable = activable;
        buttonDef.activatedSprite = Art(name + " on");
        return buttonDef;
    }

    static GameObject PlainButton(string name, GameObject parent, UnityAction action)
    {
        GameObject button = Node(name, parent);
        Picture(button, name);
        // The button's Image uses a sprite named after the button, and the action is the only
        // onClick listener added here.
        button.AddComponent<Button>().onClick.AddListener(action);
        return button;
    }
}
