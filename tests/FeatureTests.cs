/*
 * End-to-end tests that start the game through GameTest's constructor and then drive it only
 * through text commands passed to Run: waits, taps, numbered touches and lifts, clicks on named
 * buttons, keys, typing, screen sizes, and backgrounding or quitting. Each test checks the printed
 * output, the Show dump of the scene, the game state and the saved prefs. WaitFor runs frames
 * until a condition holds, within a game-time limit, so a test can block on a state change; a
 * fixed "wait" lets fades and slides finish before their screens are looked for. StartMatch,
 * ServeStraight and MoveAway set up a serve and keep one bat clear, so goals happen on demand.
 * Prefs survive Start within one test, which lets saved settings be checked after a restart.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Each feature driven from the start, as a player would drive it.</summary>
public class FeatureTests : GameTest
{
    [Fact]
    public void LaunchShowsEachSplashScreenThenTheMenu()
    {
        Run("wait 0.5");
        string first = Show();
        Assert.Contains("SplashScreens/Container/StudioLogo", first);
        Assert.Contains("studio jingle", first);
        Assert.DoesNotContain("P1Score", first);
        Color background = Get<Camera>("BgCamera").backgroundColor;
        // The background comes from a set, so the blue channel must equal one of the two values
        // the test accepts; any other value fails.
        Assert.True(background.b == 0.1f || background.b == 0.3f);

        // A tap at the centre of the 1280x720 screen skips the first splash, yet the state must
        // still read SPLASHSCREEN while the second splash shows.
        Run("tap 640 360");
        string second = Show();
        Assert.Contains("SplashScreens/Container/EngineLogo", second);
        Assert.DoesNotContain("StudioLogo", second);
        Assert.Equal(GameStateManager.GameState.SPLASHSCREEN, State);

        // Two seconds of game time must be enough for the second splash to end and for the score
        // canvas to appear.
        Run("wait 2");
        Assert.Equal(GameStateManager.GameState.INITMENU, State);
        string menu = Show();
        Assert.DoesNotContain("EngineLogo", menu);
        Assert.Contains("CanvasScore/Score/P1Score", menu);
    }

    /// <summary>
    /// At INITMENU the background camera colour and sprite tint must both come from one entry of
    /// the background list, and the dropping bats must show.
    /// </summary>
    [Fact]
    public void MainMenuSlidesInAndBlocksInputUntilItLands()
    {
        WaitFor(() => State == GameStateManager.GameState.INITMENU);
        BackgroundManager backgrounds = Get<BackgroundManager>();
        Assert.Contains(backgrounds.backgrounds, b => b.camColor.Equals(backgrounds.bgCam.backgroundColor) && b.tintColor.Equals(backgrounds.bgSr.color));
        Run("wait 0.3");
        Assert.Contains("MainMenu/DropBats/RedBat", Show());

        WaitFor(() => State == GameStateManager.GameState.MENU);
        // State already reads MENU, but the Super panel is still sliding: this click must be
        // refused and logged, and the panel's anchoredPosition is not yet zero.
        Run("click SuperButton");
        Assert.Contains("input is blocked", output.ToString());
        Assert.NotEqual(Vector2.zero, ((RectTransform)Object("Super").transform).anchoredPosition);

        // After 1.5 s the panel must sit at (0, 0), the dropping bats must be gone and the menu
        // music must be heard.
        Run("wait 1.5");
        string menu = Show();
        Assert.Contains("MainMenu/Container/Super/SuperButton", menu);
        Assert.DoesNotContain("DropBats", menu);
        Assert.Equal(Vector2.zero, ((RectTransform)Object("Super").transform).anchoredPosition);
        Assert.Contains("heard: menu music", menu);
    }

    /// <summary>
    /// The serve is worth +1 and a super hit +2, shown both as floating feedback and as the first
    /// score digit, and the super hit must also add time. Keeping the first server's bat out of the
    /// way lets the returned ball go out, which ends the run.
    /// </summary>
    [Fact]
    public void TimeAttackScoresSuperHitsAndEndsAtAGoal()
    {
        StartMatch("SuperButton");
        // The timer starts at 30, shown at (0, 320); the pause test relies on this same text to
        // prove that time stood still.
        Assert.Contains("TimeAttack/Container/Timer (0.0, 320.0) \"30\"", Show());
        // Server is read before serving because it is derived from playerToReceive, which changes
        // once the ball is returned.
        int server = Server;
        ServeStraight();
        Run("wait 0.1");
        Assert.Contains("ScoreFeedback (0.0, 1", Show());
        Assert.Contains("\"+1\"", Show());
        Assert.Equal("1", SpriteOf("TaDigit0"));

        // The test waits until the ball overlaps the receiver's super-hit area, then taps on that
        // player's half; 1 from the serve plus 2 from the super hit gives the 3 on TaDigit0.
        WaitForReach(1 - server);
        int timeLeft = Get<TimeAttackManager>().GetTimeLeft();
        Run("tap " + X(1 - server) + " 360");
        Run("wait 0.1");
        Assert.Contains("\"+2\"", Show());
        Assert.Equal("3", SpriteOf("TaDigit0"));
        // GetTimeLeft is an int, and 0.1 s of game time passes between the two readings, so the
        // added time is checked as a range of 4 to 5.
        Assert.InRange(Get<TimeAttackManager>().GetTimeLeft() - timeLeft, 4, 5);

        // The first server's bat is moved aside so the returned ball scores; that goal ends the
        // run.
        MoveAway(server);
        WaitFor(() => State == GameStateManager.GameState.RESULT);
        Run("wait 1.5");
        string result = Show();
        // Best and total must both be 3. The serving side's own panel shows 1: P1 at x -200, P2 at
        // x 200. The best is also saved under TaHiScore.
        Assert.Contains("Best (0.0, -150.0) \"Best 3\"", result);
        Assert.Contains("TimeAttackResult/Container/Score/Total/TotalDigit0 (0.0, 0.0) 3", result);
        Assert.Contains(server == 0 ? "P1Points (-200.0, 0.0) \"1\"" : "P2Points (200.0, 0.0) \"1\"", result);
        Assert.Equal(3, PlayerPrefs.GetInt("TaHiScore"));

        // Retry must turn the transition image on at once and reach PLAY again; 1.5 s later the
        // result screen must be gone.
        Run("click TaRetryButton");
        Assert.True(Get<Image>("Transition").enabled);
        WaitFor(() => State == GameStateManager.GameState.PLAY);
        Run("wait 1.5");
        Assert.DoesNotContain("TimeAttackResult", Show());
    }

    /// <summary>
    /// The first server is the expected winner. The other bat is kept away, so each straight serve
    /// should score and the scorer should serve again, which is checked at each SERVE. Seven goals
    /// end the match.
    /// </summary>
    [Fact]
    public void VersusGoalsScoreUntilSevenAndShowTheWinner()
    {
        StartMatch("VersusButton");
        int winner = Server;
        MoveAway(1 - winner);
        for (int goal = 1; goal <= 7; goal++)
        {
            WaitFor(() => Ball.ballState == BallManager.BallState.SERVE);
            Assert.Equal(winner, Server);
            ServeStraight();
            WaitFor(() => Ball.ballState == BallManager.BallState.OUT);
            Run("wait 0.1");
            // The score display is checked only for the first six goals, because after the seventh
            // the match goes to the result screen.
            if (goal < 7)
            {
                Assert.Equal(goal.ToString(), SpriteOf(winner == 0 ? "P1Score" : "P2Score"));
                int speed = Get<GameStatsDm>().GetLastGoalBallSpeed();
                // SpeedDigit1 shows the tens digit of the last goal's speed: for a speed of 137,
                // 137 / 10 = 13 and 13 % 10 = 3.
                Assert.Equal((speed / 10 % 10).ToString(), SpriteOf("SpeedDigit1"));
            }
        }
        WaitFor(() => State == GameStateManager.GameState.RESULT);
        Run("wait 1.5");
        Assert.Equal(winner == 0 ? "Alfred Red" : "Billy Blue", SpriteOf("Name"));
        // ScoreP1 reads 7 when player 0 won and 0 otherwise, since the loser never scores in this
        // match.
        Assert.Equal(winner == 0 ? "7" : "0", SpriteOf("ScoreP1"));
        Assert.Equal(winner == 0 ? ColorManager.redTint : ColorManager.blueTint, Get<Image>("Wins").color);
        Assert.Contains("ResultScreen/Container/Menu/RetryHolder/ResultRetryButton", Show());

        Run("click ResultRetryButton");
        WaitFor(() => State == GameStateManager.GameState.PLAY);
        Assert.Equal("0", SpriteOf("P1Score"));
    }

    /// <summary>
    /// A bat follows a finger only within its own half, and a long press is not a serve. A straight
    /// serve is returned by a bat left in place, and a bat moving up as it meets the ball sends it
    /// upward.
    /// </summary>
    [Fact]
    public void PlayersDragBatsInTheirHalfServeAndReturnTheBall()
    {
        // A tap at the menu on the left half must turn on a BubbleBg renderer within 0.7 s.
        Run("wait 8", "tap 300 360");
        Run("wait 0.7");
        Assert.True(Get<SpriteRenderer>("BubbleBg").enabled);

        StartMatch("VersusButton");
        int server = Server;
        // Finger 3 goes down near the outer edge and drags to just short of the midline (630 or
        // 650) at y 710. The bat must stop with its inner edge at 640, the middle of the 1280-wide
        // screen, and its yMax at 720, the screen height.
        Run("touch 3 " + (server == 0 ? 20 : 1260) + " 20", "touch 3 " + (server == 0 ? 630 : 650) + " 710", "lift 3");
        Rect bat = Player(server).batRect;
        Assert.Equal(720f, bat.yMax, 0);
        Assert.Equal(640f, server == 0 ? bat.xMax : bat.xMin, 0);
        Run("touch 3 " + (server == 0 ? 630 : 650) + " 710", "touch 3 " + (server == 0 ? 82 : 1197) + " 395", "lift 3");

        // A long press is no serve, even when the other player's finger comes down before it lifts.
        Run("touch 4 " + X(server) + " 360", "wait 1", "touch 5 " + X(1 - server) + " 360", "lift 4", "lift 5");
        Assert.Equal(BallManager.BallState.SERVE, Ball.ballState);

        ServeStraight();
        // Right after the tap the ball is in STOP. The receiver's untouched bat then returns it,
        // which flips playerToReceive to the server; by that point the ball must be in MOVE and a
        // hit sound must have been heard.
        Assert.Equal(BallManager.BallState.STOP, Ball.ballState);
        WaitFor(() => Ball.playerToReceive == server);
        Assert.Equal(BallManager.BallState.MOVE, Ball.ballState);
        // The pattern needs "hit" as a whole entry of the heard list: at the start or after a
        // comma, followed by a comma or the line end.
        Assert.Matches("heard: (.*, )?hit(,|\n)", Show());

        // A bat that moves up as it meets the ball sends it back upward.
        float x = X(server), y = 360;
        Run("touch 6 " + x + " " + y);
        // Finger 6 rests on the server's side until the ball is within 200 px horizontally of the
        // bat's centre.
        WaitFor(() => Mathf.Abs(Ball.GetBallRect().center.x - Player(server).batRect.center.x) < 200);
        // Each step moves the finger 85 px toward the midline and 30 px up. The loop stops when
        // playerToReceive changes, that is when the ball is returned, or after 10 steps.
        for (int frames = 0; Ball.playerToReceive == server && frames < 10; frames++)
            Run("touch 6 " + (x += server == 0 ? 85 : -85) + " " + (y += 30));
        Vector2 hit = Ball.GetBallRect().center;
        Run("lift 6", "wait 0.2");
        // 0.2 s after the contact point, the ball's centre must be more than 20 px higher.
        Assert.True(Ball.GetBallRect().center.y > hit.y + 20);
    }

    /// <summary>
    /// The pause button, the P key and backgrounding the app each stop time. The two that were
    /// shown to open SETTINGS are the button and backgrounding. Leaving through the pause menu's
    /// menu button must unpause and leave the ball OUT.
    /// </summary>
    [Fact]
    public void PauseFreezesPlayAndResumes()
    {
        StartMatch("SuperButton");
        Run("click PauseButton");
        Assert.True(TimeManager.isPaused);
        Assert.Equal(GameStateManager.GameState.SETTINGS, State);
        Run("wait 2");
        string paused = Show();
        Assert.Contains("PauseScreen/Container/Resume/ResumeButton", paused);
        Assert.Contains("Settings/Container/Mute/MuteButton", paused);
        // After 2 s paused, the timer must still read 30.
        Assert.Contains("Timer (0.0, 320.0) \"30\"", paused);

        Run("click ResumeButton");
        Assert.Equal(GameStateManager.GameState.PLAY, State);
        Run("wait 1.5");
        Assert.False(TimeManager.isPaused);
        Assert.DoesNotContain("PauseScreen/Container", Show());

        // P toggles the pause, so two presses return to the running match.
        Run("key P");
        Assert.True(TimeManager.isPaused);
        Run("key P");
        Assert.False(TimeManager.isPaused);

        ServeStraight();
        // Backgrounding while the ball is in play must pause and open SETTINGS.
        Run("background");
        Assert.True(TimeManager.isPaused);
        Assert.Equal(GameStateManager.GameState.SETTINGS, State);
        Run("foreground", "wait 1.5", "click PauseMenuButton");
        WaitFor(() => State == GameStateManager.GameState.MENU);
        Run("wait 1");
        Assert.False(TimeManager.isPaused);
        Assert.Equal(BallManager.BallState.OUT, Ball.ballState);

        // Left during the pause after a versus goal, the match does not serve again over the
        // menu; left just after a time-attack run ended, the results screen does not come up.
        foreach (string button in new[] { "VersusButton", "SuperButton" })
        {
            // In each mode the receiver's bat is moved aside so the serve scores. Once the ball is
            // OUT, the app is backgrounded and the player leaves to the menu; 2 s later the state
            // must still be MENU and the ball still OUT.
            StartMatch(button);
            MoveAway(1 - Server);
            ServeStraight();
            WaitFor(() => Ball.ballState == BallManager.BallState.OUT);
            Run("background", "foreground", "wait 1.5", "click PauseMenuButton", "wait 2");
            Assert.Equal(GameStateManager.GameState.MENU, State);
            Assert.Equal(BallManager.BallState.OUT, Ball.ballState);
        }
    }

    /// <summary>
    /// Four settings are toggled and the app quits. Start then rebuilds the scene on the same prefs
    /// file, and all four settings must come back from it.
    /// </summary>
    [Fact]
    public void SettingsAreSavedAndRestoredAtTheNextStart()
    {
        ToMenu();
        Run("click SettingsButton", "wait 1.5");
        Assert.Contains("Settings/Container/Mute/MuteButton", Show());
        Run("click MuteButton", "click SaveBatteryButton", "click VibrationsButton", "click RotationLockButton");
        Assert.Contains("[phone] vibrates", output.ToString());
        Assert.Contains("heard: menu music (muted)", Show());
        // Save battery shows as 30 fps and rotation lock as autorotation off, both here in the
        // dump and in Application and MobileFeaturesManager after the restart.
        Assert.Contains("30 fps, autorotation off", Show());
        Run("quit");

        Start();
        Run("wait 8");
        Assert.False(Get<SoundManager>().isSound);
        Assert.Equal(30, Application.targetFrameRate);
        Assert.False(Get<MobileFeaturesManager>().allowRotations);
        // A button's state is read from its sprite name, which ends in " on" when the setting is
        // set.
        Assert.Equal("MuteButton on", Get<Button>("MuteButton").image.sprite.name);
        Assert.Equal("VibrationsButton on", Get<Button>("VibrationsButton").image.sprite.name);
    }

    /// <summary>
    /// Credits and settings replace each other. Opening settings from credits hides the credits
    /// container and resets the credits sprite; two more credits clicks go to credits and then back
    /// to MENU.
    /// </summary>
    [Fact]
    public void CreditsToggleAgainstSettingsAndOpenLinks()
    {
        ToMenu();
        Run("click CreditsButton", "wait 1.2");
        Assert.Equal(GameStateManager.GameState.CREDITS, State);
        // Each link button logs the address it opens on a "[phone] opens" line.
        Run("click QuavolinButton", "click BandcampButton");
        Assert.Contains("[phone] opens https://twitter.com/ExampleArtistOne", output.ToString());
        Assert.Contains("[phone] opens http://music.example", output.ToString());

        Run("click SettingsButton", "wait 1.2");
        Assert.Equal(GameStateManager.GameState.SETTINGS, State);
        Assert.Equal("CreditsButton", Get<Button>("CreditsButton").image.sprite.name);
        Assert.False(Object("CreditsScreen").transform.GetChild(0).gameObject.activeSelf);

        Run("click CreditsButton", "wait 1.2", "click CreditsButton", "wait 1.2");
        Assert.Equal(GameStateManager.GameState.MENU, State);
        Assert.DoesNotContain("CreditsScreen/Container", Show());
    }

    /// <summary>
    /// The back key must lead from settings, credits and the time-attack result screen back to
    /// MENU.
    /// </summary>
    [Fact]
    public void BackKeyLeavesEachScreen()
    {
        ToMenu();
        Run("click SettingsButton", "wait 1.2", "key Escape");
        Assert.Equal(GameStateManager.GameState.MENU, State);
        Run("wait 1.2", "click CreditsButton", "wait 1.2", "key Escape");
        Assert.Equal(GameStateManager.GameState.MENU, State);
        Run("wait 1.2", "click SuperButton");
        // Super is clicked directly here, so the test waits for the serve as StartMatch does.
        WaitFor(() => Ball.ballState == BallManager.BallState.SERVE && Player(Server).playerState == PlayerController.PlayerState.SERVE);
        ServeStraight();
        MoveAway(1 - Server);
        WaitFor(() => State == GameStateManager.GameState.RESULT);
        Run("wait 1.5", "key Escape");
        WaitFor(() => State == GameStateManager.GameState.MENU);

        // The back key in the menu closes the app; a setting changed just before is kept.
        string data = Path.Combine(Path.GetTempPath(), "data-" + System.Guid.NewGuid().ToString("N"));
        // A fresh directory under the temp folder holds this run's prefs, and the second run
        // reuses it.
        int exitCode;
        // The script presses back in settings and then again at the menu, followed by a final
        // show. The output must not contain "time ", and the exit code must be nonzero.
        Assert.DoesNotContain("time ", RunApp(data, "wait 8\nclick SettingsButton\nwait 1.2\nclick MuteButton\nkey Escape\nwait 1.2\nkey Escape\nshow\n", out exitCode));
        Assert.NotEqual(0, exitCode);
        // The second run on the same directory must start muted, so the mute set just before the
        // app closed was written out.
        Assert.Contains("menu music (muted)", RunApp(data, "wait 8\nshow\n", out exitCode));
        Directory.Delete(data, true);
    }

    /// <summary>The example as its own process, its prefs under dataHome; returns what it printed.</summary>
    static string RunApp(string dataHome, string input, out int exitCode)
    {
        // Example.dll is taken from the test's own output directory and run with the dotnet host;
        // the path is quoted so that spaces survive.
        string example = Path.Combine(System.AppContext.BaseDirectory, "Example.dll");
        var start = new ProcessStartInfo("dotnet", "\"" + example + "\"") { RedirectStandardInput = true, RedirectStandardOutput = true };
        start.Environment["XDG_DATA_HOME"] = dataHome;
        using (Process app = Process.Start(start))
        {
            app.StandardInput.Write(input);
            // Closing standard input marks the end of the script for the app.
            app.StandardInput.Close();
            // Output is read to its end before WaitForExit, so a child that fills the pipe buffer
            // cannot block waiting for a reader.
            string printed = app.StandardOutput.ReadToEnd();
            app.WaitForExit();
            exitCode = app.ExitCode;
            return printed;
        }
    }

    /// <summary>
    /// A scoring super serve must count one super hit and save that goal's speed as the highest.
    /// Achievement entries in the Achievements pref take the form id-digit; and they change with
    /// the sign-in click, with reset, and with the next run.
    /// </summary>
    [Fact]
    public void StatsAreKeptAndAchievementsReportedAfterSignIn()
    {
        StartMatch("SuperButton");
        int server = Server;
        ServeStraight();
        MoveAway(1 - server);
        WaitFor(() => State == GameStateManager.GameState.RESULT);
        Run("wait 1.5");
        Assert.Equal(1, PlayerPrefs.GetInt("SuperHitCount"));
        Assert.NotEqual(0, Get<GameStatsDm>().GetLastGoalBallSpeed());
        Assert.Equal(Get<GameStatsDm>().GetLastGoalBallSpeed(), PlayerPrefs.GetInt("GoalHighestSpeed"));

        Run("click AchievementsButton");
        Assert.Contains("achievement_first_super-0;", PlayerPrefs.GetString("Achievements", ""));
        Assert.Contains("achievement_viking_spirit-1;", PlayerPrefs.GetString("Achievements", ""));
        Run("click AchievementsButton", "click LeaderboardButton");
        Assert.Contains("achievement_first_super unlocked", output.ToString());

        Run("click ResetAchievementsButton");
        // Reset must turn first_super's digit to 1, and the next scoring super serve must turn it
        // back to 0.
        Assert.Contains("achievement_first_super-1;", PlayerPrefs.GetString("Achievements", ""));
        Run("click TaRetryButton");
        WaitFor(() => Ball.ballState == BallManager.BallState.SERVE && Player(Server).playerState == PlayerController.PlayerState.SERVE);
        ServeStraight();
        MoveAway(1 - Server);
        WaitFor(() => State == GameStateManager.GameState.RESULT);
        Assert.Contains("achievement_first_super-0;", PlayerPrefs.GetString("Achievements", ""));
        Run("wait 1.5", "click LeaderboardButton");
        // The Play Games stand-in keeps its board for the whole process: an earlier test may hold a higher best.
        Assert.Matches("leaderboard leaderboard_super_training: your best [1-9]", output.ToString());
    }

    /// <summary>
    /// Recording runs during a match and pauses with it. At the result screen, replay stops
    /// recording, and the recorder button lists recordings with the mode name, best and score.
    /// </summary>
    [Fact]
    public void RecordingFollowsTheMatchAndReplays()
    {
        StartMatch("SuperButton");
        Assert.True(Everyplay.IsRecording());
        Run("key P");
        Assert.True(Everyplay.IsPaused());
        Run("key P");
        Assert.False(Everyplay.IsPaused());

        int server = Server;
        ServeStraight();
        MoveAway(1 - server);
        WaitFor(() => State == GameStateManager.GameState.RESULT);
        Run("wait 1.5");
        Assert.True(Get<Button>("TaReplayButton").interactable);
        Run("click TaReplayButton");
        Assert.False(Everyplay.IsRecording());
        Assert.Contains("[recorder] replay: ", output.ToString());
        Run("click TaMenuButton", "wait 3", "click RecorderButton");
        Assert.Contains(" recording(s)", output.ToString());
        Assert.Contains("gamemodename Super Training, gamemodetext My Best is 1, score 1", output.ToString());
    }

    /// <summary>
    /// Sharing from the result screen must stop recording and post the text, then the text again
    /// with a link, plus an image at the 1280x720 screen size.
    /// </summary>
    [Fact]
    public void ShareStopsTheRecordingAndSharesAScreenshot()
    {
        StartMatch("SuperButton");
        ServeStraight();
        MoveAway(1 - Server);
        WaitFor(() => State == GameStateManager.GameState.RESULT);
        Run("wait 1.5", "click ShareButton");
        Assert.False(Everyplay.IsRecording());
        Assert.Contains("[share] 1 on #SCFT Super Training. My Best is 1. | 1 on #SCFT Super Training. My Best is 1. - http://games.example/arcade-game | image 1280x720", output.ToString());
    }

    /// <summary>
    /// The menu key alone shows no trace, but the switch button does. The framerate field sets
    /// Application.targetFrameRate; D returns to the menu, R restarts at the splash, and Delete or
    /// the delete-save button clears prefs.
    /// </summary>
    [Fact]
    public void DebugOverlayTracesAndShortcuts()
    {
        ToMenu();
        Assert.Contains("\"GameState - MENU\"", Show());
        Run("key Menu");
        Assert.DoesNotContain("DebugTrace", Show());
        Run("click DebugSwitchButton");
        Assert.Contains("DebugTrace", Show());

        Run("type FramerateInput 45", "click SetFramerateButton");
        Assert.Equal(45, Application.targetFrameRate);

        Run("click VersusButton");
        WaitFor(() => State == GameStateManager.GameState.PLAY);
        Run("key D");
        Assert.Equal(GameStateManager.GameState.MENU, State);
        Run("key R");
        Assert.Equal(GameStateManager.GameState.SPLASHSCREEN, State);

        PlayerPrefs.SetInt("TaHiScore", 12);
        Run("key Delete");
        Assert.Equal(0, PlayerPrefs.GetInt("TaHiScore"));
        Assert.Equal(GameStateManager.GameState.SPLASHSCREEN, State);
        PlayerPrefs.SetInt("TaHiScore", 12);
        // Delete restarted at the splash, so 8 s are waited, as ToMenu does, before the
        // delete-save button is clicked.
        Run("wait 8", "click DeleteSaveButton");
        Assert.Equal(0, PlayerPrefs.GetInt("TaHiScore"));
    }

    /// <summary>
    /// At 1280x720 the size is 1.92. At 960x720 the test expects 1.92 × (682/384) ÷ (960/720) ≈
    /// 2.56 with the scaler at 0, and at 720x1280 it expects 1.92 again with the scaler at 1.
    /// </summary>
    [Fact]
    public void NarrowScreenWidensTheCameraAtTheNextFrame()
    {
        ToMenu();
        Camera camera = Camera.main;
        Assert.Equal(1.92f, camera.orthographicSize);
        Run("screen 960 720");
        Assert.Equal(1.92f * (682f / 384f) / (960f / 720f), camera.orthographicSize, 3);
        Assert.Equal(0f, Get<CanvasScaler>().matchWidthOrHeight);
        Run("screen 720 1280");
        Assert.Equal(1.92f, camera.orthographicSize, 3);
        Assert.Equal(1f, Get<CanvasScaler>().matchWidthOrHeight);
    }

    /// <summary>
    /// At the serve the coin's y scale must not be negative. The trail and the goal explosion take
    /// the server's colour, the other player shows a bubble 0.3 s after the goal, and the camera
    /// returns to rest later.
    /// </summary>
    [Fact]
    public void GoalsHitsAndFlipsDriveTheirEffects()
    {
        StartMatch("VersusButton");
        int server = Server;
        Assert.True(Get<Coin2dDef>().transform.localScale.y >= 0f);
        ServeStraight();
        Assert.True(Get<BallDef>().ballTrail.enableEmission);
        Assert.Equal(server == 0 ? ColorManager.red : ColorManager.blue, Get<BallDef>().ballTrail.startColor);
        MoveAway(1 - server);
        WaitFor(() => Ball.ballState == BallManager.BallState.OUT);
        Run("wait 0.05");
        ParticleSystem explosion = Get<GoalExplosionDef>().GetComponent<ParticleSystem>();
        Assert.True(explosion.isPlaying);
        Assert.Equal(server == 0 ? ColorManager.red : ColorManager.blue, explosion.startColor);
        // A nonzero camera local position just after the goal counts as the shake; 1.3 s later the
        // camera must be back at zero.
        Assert.NotEqual(Vector3.zero, Camera.main.transform.localPosition);
        Assert.Contains("heard: ", Show());
        Assert.Contains("goal", Show());
        Run("wait 0.3");
        Assert.Contains(Player(1 - server).GetComponentsInChildren<SpriteRenderer>(), s => s.name == "BubbleBg" && s.enabled);
        Run("wait 1");
        Assert.Equal(Vector3.zero, Camera.main.transform.localPosition);
    }
}
