/*
 * Xunit tests that check game rules in two ways. The data tests call parsing and unlock checks
 * directly. The GameTest-based classes start a match, send taps, waits and key presses through
 * Run, and then read managers fetched with Get. Several tests use reflection on private fields and
 * methods to set exact ball speeds and bat paths or to read the time-attack clock. Some tests call
 * Start() again partway through, after changing Screen.width or to play a second match.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules the features rest on, where a fault would hide behind a feature that still runs.</summary>
public class DataRuleTests
{
    [Fact]
    public void ParseDataSplitsRowsAndColumnsAndStopsAtAnEmptyRow()
    {
        // The empty segment between the two semicolons stops parsing, so the row c-0 after it is
        // never returned. Each row's columns come from splitting on the dash.
        List<List<string>> rows = DataHelper.ParseData("a-0;b-1;;c-0;");
        Assert.Equal(new[] { "a", "0" }, rows[0]);
        Assert.Equal(new[] { "b", "1" }, rows[1]);
        Assert.Equal(2, rows.Count);
        Assert.Empty(DataHelper.ParseData(string.Empty));
        Assert.Equal(42, DataHelper.IntParseFast("42"));
        // An empty string parses to 0 rather than throwing.
        Assert.Equal(0, DataHelper.IntParseFast(string.Empty));
    }

    [Fact]
    public void UnlockConditionsCompareEachStatAtOrAboveItsThreshold()
    {
        // The stats are assigned to a static field, so every condition checked below reads the
        // same object. Because ultraHitCount is 0, a threshold of 0 still unlocks.
        var stats = new PlayerStatsDm { ultraHitHighestLevel = 2, goalHighestSpeed = 150, timeAttackHiScore = 9, superHitCount = 3, ultraHitCount = 0 };
        UnlockConditionsDm.playerStatsDm = stats;
        var condition = new UnlockConditionsDm.UnlockCondition();
        // Each entry pairs a threshold equal to the stat with one just above it. For example,
        // GOALSPEED unlocks at 150 with a speed of 150 but not at 151, so the comparison is
        // at-or-above, not strictly above.
        var expected = new Dictionary<UnlockConditionsDm.UnlockConditionType, int[]>
        {
            { UnlockConditionsDm.UnlockConditionType.ULTRAHITLEVEL, new[] { 2, 3 } },
            { UnlockConditionsDm.UnlockConditionType.GOALSPEED, new[] { 150, 151 } },
            { UnlockConditionsDm.UnlockConditionType.HISCORE, new[] { 9, 10 } },
            { UnlockConditionsDm.UnlockConditionType.SUPERHITCOUNT, new[] { 3, 4 } },
            { UnlockConditionsDm.UnlockConditionType.ULTRAHITCOUNT, new[] { 0, 1 } },
        };
        foreach (var pair in expected)
        {
            condition.type = pair.Key;
            condition.unlockCondInt = pair.Value[0];
            Assert.True(condition.CheckIfUnlock(), pair.Key + " at its threshold");
            condition.unlockCondInt = pair.Value[1];
            Assert.False(condition.CheckIfUnlock(), pair.Key + " below its threshold");
        }
        // VIKING_SPIRIT stays locked even with a threshold of 0, unlike the stat-based types
        // above.
        condition.type = UnlockConditionsDm.UnlockConditionType.VIKING_SPIRIT;
        condition.unlockCondInt = 0;
        Assert.False(condition.CheckIfUnlock());
    }
}

public class SaveRuleTests : GameTest
{
    [Fact]
    public void AchievementFlagsAreReadBackAndOnlyLockedOnesReported()
    {
        // The saved string mixes a locked known id, an id not in the game's list and an already
        // unlocked one, and loading has to get past all three.
        PlayerPrefs.SetString("Achievements", "achievement_trainee-0;unknown_id-0;achievement_ultra-1;");
        PlayerPrefs.SetInt("TaHiScore", 5);
        PlayerPrefs.SetInt("isAuth", 1);
        PlayerPrefs.Save();
        Start();
        Run("wait 0.1");
        // A flag of 0 read back is not reported as unlocked at start.
        Assert.DoesNotContain("unlocked: achievement_trainee", output.ToString());
        // After a reset, the saved string lists the six ids below in this order, each with flag 1,
        // and unknown_id is dropped.
        Get<GamingPlatformManager>().ResetAchievements();
        Assert.Equal("achievement_first_super-1;achievement_ultra-1;achievement_ultra_fan-1;achievement_speedster-1;achievement_trainee-1;achievement_viking_spirit-1;",
            PlayerPrefs.GetString("Achievements", ""));
    }

    [Fact]
    public void SettingsDefaultToSoundRotationAndFullFrameRate()
    {
        // No preferences are set before this test, so these assertions pin the defaults rather
        // than loaded values.
        Run("wait 0.1");
        Assert.True(Get<SoundManager>().isSound);
        Assert.True(Get<SoundManager>().isMusic);
        Assert.True(Get<MobileFeaturesManager>().allowRotations);
        Assert.False(Get<MobileFeaturesManager>().allowVibrations);
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(0, PlayerPrefs.GetInt("TaHiScore"));
    }
}

public class ScreenRuleTests : GameTest
{
    [Fact]
    public void ConversionsFollowTheAxisThatSetsTheScale()
    {
        ScreenManager screen = Get<ScreenManager>();
        // On the default 1280 by 720 screen, ratios map straight to pixels: x 0.5 becomes 640 and
        // height 1 becomes 720.
        Rect half = screen.ConvertRectRatioToScreenRect(new Rect(0.5f, 0, 0.5f, 1));
        Assert.Equal(640f, half.x);
        Assert.Equal(720f, half.height);
        Rect game = screen.ConvertRectRatioToGameRect(new Rect(0, 0, 1, 1));
        Assert.Equal(0.625f, game.x, 3);
        Assert.Equal(720f, game.height, 3);
        // A world point at the origin lands at the screen centre (640, 360), and a 12-unit size
        // maps to 22.5 pixels, which is 1.875 pixels per unit.
        Rect ball = screen.ConvertWorldPosToGameRect(new Vector2(0, 0), new Vector2(12, 12));
        Assert.Equal(640f, ball.x, 0);
        Assert.Equal(360f, ball.y, 0);
        Assert.Equal(22.5f, ball.width, 3);

        // At 960 wide the width sets the scale. screenToRefRatio becomes 682/960, the game rect
        // starts at x 0 and spans 960, and its y centres a height of 384*960/682 ≈ 540.5 inside
        // 720, giving about 89.7.
        Screen.width = 960;
        Start();
        screen = Get<ScreenManager>();
        Assert.Equal(682f / 960f, screen.screenToRefRatio, 4);
        game = screen.ConvertRectRatioToGameRect(new Rect(0, 0, 1, 1));
        Assert.Equal(0f, game.x, 3);
        Assert.Equal(960f, game.width, 3);
        Assert.Equal((720f - 384f * 960f / 682f) / 2f, game.y, 3);
    }
}

public class BallRuleTests : GameTest
{
    /// <summary>
    /// Binding flags used to read and write private instance members on the game objects.
    /// </summary>
    static readonly BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

    [Fact]
    public void ServeSwingSetsTheAngleWithinTheSpeedBudget()
    {
        StartMatch("VersusButton");
        // DOTween.Kill(0) removes tweens whose id is 0 before the serve is made and read.
        DOTween.Kill(0);
        Ball.serveRotRatio = 1f;
        Ball.ServeBall();
        Vector2 speed = Ball.GetBallSpeed();
        // The vertical speed is 170*55/45 ≈ 207.78, and the horizontal part gets what remains of
        // 340, ≈ 132.22, so x plus y equals 340.
        float vertical = 170f * 55f / 45f;
        Assert.Equal(vertical, speed.y, 2);
        Assert.Equal(170f + 170f - vertical, speed.x, 2);
    }

    [Fact]
    public void BatMovementSplitsTheSpeedBudgetUnlessItIsSmallOrBackwards()
    {
        StartMatch("VersusButton");
        PlayerController player = Player(0);
        // A ball speed of (6,2) gives a budget of 8 across the two axes, and receiver 0 makes
        // player 0's moves the ones applied.
        typeof(BallManager).GetField("ballSpeed", Private).SetValue(Ball, new Vector2(6, 2));
        Ball.playerToReceive = 0;
        // Moving 0.3 per step on both axes splits the budget of 8 evenly, so (6,2) becomes (4,4).
        SetMoves(player, new Vector2(0, 0), new Vector2(0.3f, 0.3f), new Vector2(0.6f, 0.6f));
        ApplySynergy(player);
        AssertSpeed(4, 4);

        // A backward move (negative x) leaves the speed unchanged, and so does a small move of 0.1
        // per step, so it stays at (4,4).
        SetMoves(player, new Vector2(0, 0), new Vector2(-0.3f, 0.1f), new Vector2(-0.6f, 0.2f));
        ApplySynergy(player);
        SetMoves(player, new Vector2(0, 0), new Vector2(0.1f, 0.1f), new Vector2(0.2f, 0.2f));
        ApplySynergy(player);
        AssertSpeed(4, 4);

        // A forward move with negative y splits the budget of 8 in the move's 3:1 ratio, 6 and 2,
        // and y takes the move's sign, giving (6,-2).
        SetMoves(player, new Vector2(0, 0), new Vector2(0.3f, -0.1f), new Vector2(0.6f, -0.2f));
        ApplySynergy(player);
        AssertSpeed(6, -2);
    }

    static void AssertSpeed(float x, float y)
    {
        Assert.Equal(x, Ball.GetBallSpeed().x, 3);
        Assert.Equal(y, Ball.GetBallSpeed().y, 3);
    }

    /// <summary>
    /// Replaces the private list of recent bat positions with the given points.
    /// </summary>
    static void SetMoves(PlayerController player, params Vector2[] positions)
    {
        typeof(PlayerController).GetField("lastPositions", Private).SetValue(player, positions.ToList());
    }

    /// <summary>
    /// Calls the private ApplySynergy directly, so bat movement is applied to the current ball
    /// speed without a real hit.
    /// </summary>
    static void ApplySynergy(PlayerController player)
    {
        typeof(BallManager).GetMethod("ApplySynergy", Private).Invoke(Ball, new object[] { player });
    }

    [Fact]
    public void WallsSendTheBallBack()
    {
        StartMatch("VersusButton");
        DOTween.Kill(0);
        Ball.serveRotRatio = 1f;
        // Tapping the server's side at height 360 serves with upward speed. Once y turns negative,
        // the ball's top edge is checked to have reached 700 or more.
        Run("tap " + X(Server) + " 360");
        Assert.True(Ball.GetBallSpeed().y > 0);
        WaitFor(() => Ball.GetBallSpeed().y < 0);
        Assert.True(Ball.GetBallRect().yMax >= 700f);
    }

    [Fact]
    public void SuperHitChainsChargeLongerAndPayPointsTimeAndRecovery()
    {
        StartMatch("SuperButton");
        // At 240 frames per second each frame is about 4 ms, small against the 0.1 s windows
        // checked below.
        Application.targetFrameRate = 240;
        int server = Server;
        ServeStraight();
        Assert.Equal(BallManager.BallState.STOP, Ball.ballState);
        Assert.Equal(PlayerController.PlayerState.SHRECOVER, Player(server).playerState);
        // After the serve the ball holds still while the server recovers. It is still stopped at
        // 0.55 s and moving by 0.65 s, which brackets the first charge time.
        Run("wait 0.55");
        Assert.Equal(BallManager.BallState.STOP, Ball.ballState);
        Run("wait 0.1");
        Assert.Equal(BallManager.BallState.SUPERMOVE, Ball.ballState);
        Assert.Equal(PlayerController.PlayerState.PLAY, Player(server).playerState);

        WaitForReach(1 - server);
        // The private clock is read before and after each return to measure the time that return
        // adds.
        float timeLeft = (float)typeof(TimeAttackManager).GetField("timeLeft", Private).GetValue(Get<TimeAttackManager>());
        Run("tap " + X(1 - server) + " 360");
        // The second hit of the chain is level 2 with a charge time of 0.8, and it adds between
        // 4.9 and 5 seconds to the clock.
        Assert.Equal(2, Ball.superHitLevel);
        Assert.Equal(0.8f, Ball.multiSuperHitChargeTime, 3);
        Assert.Equal(BallManager.BallState.STOP, Ball.ballState);
        Assert.InRange((float)typeof(TimeAttackManager).GetField("timeLeft", Private).GetValue(Get<TimeAttackManager>()) - timeLeft, 4.9f, 5f);
        float hitTime = Time.time;

        WaitForReach(server);
        timeLeft = (float)typeof(TimeAttackManager).GetField("timeLeft", Private).GetValue(Get<TimeAttackManager>());
        // The third hit adds between 9.9 and 10 seconds and raises the charge time to 0.96, which
        // is 0.8 times 1.2.
        Run("tap " + X(server) + " 360");
        Assert.InRange((float)typeof(TimeAttackManager).GetField("timeLeft", Private).GetValue(Get<TimeAttackManager>()) - timeLeft, 9.9f, 10f);
        Assert.Equal(3, Ball.superHitLevel);
        Assert.Equal(0.96f, Ball.multiSuperHitChargeTime, 3);
        Assert.Equal(7, Get<TimeAttackManager>().GetScore());
        // The chain is recorded in the stats as one super hit and two ultra hits, with a highest
        // ultra level of 2.
        PlayerStatsDm stats = Get<PlayerStatsDm>();
        Assert.Equal(1, stats.superHitCount);
        Assert.Equal(2, stats.ultraHitCount);
        Assert.Equal(2, stats.ultraHitHighestLevel);

        // The returning player is still recovering 1.35 s after the second hit and playing again
        // by 1.45 s.
        WaitFor(() => Time.time >= hitTime + 1.35f);
        Assert.Equal(PlayerController.PlayerState.SHRECOVER, Player(1 - server).playerState);
        WaitFor(() => Time.time >= hitTime + 1.45f);
        Assert.Equal(PlayerController.PlayerState.PLAY, Player(1 - server).playerState);

        // A further tap puts the player back into recovery, which has ended 0.61 s later.
        Run("tap " + X(1 - server) + " 360");
        Assert.Equal(PlayerController.PlayerState.SHRECOVER, Player(1 - server).playerState);
        Run("wait 0.61");
        Assert.Equal(PlayerController.PlayerState.PLAY, Player(1 - server).playerState);
    }
}

public class MatchRuleTests : GameTest
{
    [Fact]
    public void BothCoinsLandOnTheServingPlayersSide()
    {
        // Runs four fresh matches so the check covers whichever player serves in each one.
        for (int run = 0; run < 4; run++)
        {
            Start();
            StartMatch("VersusButton");
            int server = Server;
            Assert.Equal(server == 0 ? "coin red" : "coin blue", Get<Image>("Coin2d").sprite.name);
            // The coin's x angle plus 5 is wrapped into 0 to 360. For example, -185 gives -180,
            // which wraps to 180. It must be 0 when player 0 serves and 180 when player 1 serves.
            float landed = Get<CoinDef>().transform.GetChild(0).localEulerAngles.x + 5f;
            Assert.Equal(server == 0 ? 0f : 180f, (landed % 360f + 360f) % 360f, 1);
        }
    }

    [Fact]
    public void TheClockEndsARunWithoutGoalsAndStopsWhilePaused()
    {
        StartMatch("SuperButton");
        ServeStraight();
        // Pausing two seconds after the serve freezes the integer time left. Three more seconds
        // change neither that value nor the Timer text at (0, 320).
        Run("wait 2", "key P");
        int paused = Get<TimeAttackManager>().GetTimeLeft();
        Run("wait 3");
        Assert.Equal(paused, Get<TimeAttackManager>().GetTimeLeft());
        Assert.Contains("Timer (0.0, 320.0) \"" + paused + "\"", Show());
        Run("key P");
        // With no goals, the clock runs down to 0 and the run ends with a last goal speed of 0. A
        // best of 1 is then shown and saved under TaHiScore.
        WaitFor(() => State == GameStateManager.GameState.RESULT, 40f);
        Assert.Equal(0, Get<TimeAttackManager>().GetTimeLeft());
        Assert.Equal(0, Get<GameStatsDm>().GetLastGoalBallSpeed());
        Run("wait 1.5");
        Assert.Contains("\"Best 1\"", Show());
        Assert.Equal(1, PlayerPrefs.GetInt("TaHiScore"));
    }

    [Fact]
    public void ScoreDigitsFlashInColourThenFadeExceptWhilePaused()
    {
        StartMatch("VersusButton");
        int server = Server;
        // Moving the receiver away lets the straight serve go out.
        MoveAway(1 - server);
        ServeStraight();
        WaitFor(() => Ball.ballState == BallManager.BallState.OUT);
        Image digit = Get<Image>(server == 0 ? "P1Score" : "P2Score");
        // The scoring player's digit starts at full green and is partway faded 0.8 s later.
        // Pausing holds that exact value for 2 s, and 1.5 s after resuming it reaches 0.
        Assert.Equal(1f, digit.color.g);
        Run("wait 0.8", "key P");
        float fading = digit.color.g;
        Assert.InRange(fading, 0.01f, 0.99f);
        Run("wait 2");
        Assert.Equal(fading, digit.color.g);
        Run("key P", "wait 1.5");
        Assert.Equal(0f, digit.color.g);

        Start();
        StartMatch("SuperButton");
        server = Server;
        Image taDigit = Get<Image>("TaDigit0");
        ServeStraight();
        // In time attack the first digit takes the server's colour and the feedback text shows at
        // the serve. By 1.7 s the digit is white again and the text is hidden.
        Assert.Equal(server == 0 ? ColorManager.red : ColorManager.blue, taDigit.color);
        Assert.True(Get<Text>("ScoreFeedback").enabled);
        Run("wait 1.7");
        Assert.Equal(Color.white, taDigit.color);
        Assert.False(Get<Text>("ScoreFeedback").enabled);
    }
}

public class SoundRuleTests : GameTest
{
    [Fact]
    public void SoundsArePickedByWeightAndBadAssetsWarn()
    {
        SoundManager soundManager = Get<SoundManager>();
        var asset = ScriptableObject.CreateInstance<SoundAssetSo>();
        asset.name = "test";
        asset.sounds = new List<SoundManager.Sound> { new SoundManager.Sound { weight = 1f }, new SoundManager.Sound { weight = 3f } };
        // Weights 1 and 3 give the second sound a 3/4 chance, about 3000 of 4000 picks. The range
        // 2800 to 3200 allows for random spread.
        int heavy = Enumerable.Range(0, 4000).Count(i => soundManager.GetSound(asset) == asset.sounds[1]);
        Assert.InRange(heavy, 2800, 3200);

        // All-zero weights and an empty list each return null and log their own warning, which
        // names the asset.
        asset.sounds.ForEach(s => s.weight = 0f);
        Assert.Null(soundManager.GetSound(asset));
        Assert.Contains("[warning] SoundManager - There is no weight on this SoundAsset! - test", output.ToString());
        asset.sounds.Clear();
        Assert.Null(soundManager.GetSound(asset));
        Assert.Contains("[warning] SoundManager - There is no Sound data in this SoundAsset! - test", output.ToString());
    }
}
