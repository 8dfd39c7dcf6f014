using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game keeps static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the app on a freshly built scene from example/ with a temporary prefs file and
/// drives it with the commands the start reads.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly TextWriter console = Console.Out;
    readonly string prefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
    protected readonly StringWriter output = new StringWriter();

    protected GameTest()
    {
        Console.SetOut(output);
        Screen.width = 1280;
        Screen.height = 720;
        Start();
    }

    /// <summary>The app starts (again), on the same prefs file.</summary>
    protected void Start()
    {
        Scene.Build();
        TimeManager.Pause(false);
        MatchManager.gameMode = MatchManager.GameMode.NULL;
        UiManager.areInteractionsAllowed = true;
        PlayerPrefs.path = prefsPath;
        Engine.Load();
        Engine.Frame();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(prefsPath);
        List<string> errors = Engine.errors.Select(e => e.ToString()).ToList();
        Engine.errors.Clear();
        Assert.True(errors.Count == 0, string.Join("\n", errors.Take(2)));
    }

    protected void Run(params string[] commands)
    {
        foreach (string command in commands) Commands.Execute(command, output);
    }

    protected static string Show() { return Commands.Show(); }

    /// <summary>Runs frames until the condition holds; fails after that much game time.</summary>
    protected static void WaitFor(Func<bool> condition, float seconds = 10f)
    {
        float end = Time.time + seconds;
        while (!condition())
        {
            Assert.True(Time.time < end, "waited too long");
            Engine.Frame();
        }
    }

    protected static GameStateManager.GameState State { get { return GameStateManager.gameState; } }

    /// <summary>Every object of the scene, active or not.</summary>
    protected static IEnumerable<GameObject> Objects()
    {
        var stack = new Stack<Transform>(Engine.Roots.Select(r => r.transform).Reverse());
        while (stack.Count > 0)
        {
            Transform t = stack.Pop();
            yield return t.gameObject;
            for (int i = t.childCount - 1; i >= 0; i--) stack.Push(t.GetChild(i));
        }
    }

    protected static GameObject Object(string name) { return Objects().First(o => o.name == name); }
    protected static T Get<T>() where T : class { return Objects().Select(o => o.GetComponent<T>()).First(c => c != null); }
    protected static T Get<T>(string name) where T : class { return Object(name).GetComponent<T>(); }

    protected static BallManager Ball { get { return Get<BallManager>(); } }
    protected static PlayerController Player(int id) { return Get<PlayerManager>().players[id]; }
    protected static int Server { get { return 1 - Ball.playerToReceive; } }
    protected static int X(int player) { return player == 0 ? 300 : 980; }

    protected void ToMenu()
    {
        Run("wait 8");
        Assert.Equal(GameStateManager.GameState.MENU, State);
    }

    /// <summary>From the menu, the mode's button, then the coin flip, until the ball waits to be served.</summary>
    protected void StartMatch(string button)
    {
        ToMenu();
        Run("click " + button);
        WaitFor(() => Ball.ballState == BallManager.BallState.SERVE && Player(Server).playerState == PlayerController.PlayerState.SERVE);
    }

    /// <summary>Serves straight ahead: the serve swing is stopped at its middle first.</summary>
    protected void ServeStraight()
    {
        DOTween.Kill(0);
        Ball.serveRotRatio = 0.5f;
        Run("tap " + X(Server) + " 360");
    }

    /// <summary>The player drags the bat up out of the ball's way.</summary>
    protected void MoveAway(int player)
    {
        Run("touch 7 " + X(player) + " 200", "touch 7 " + X(player) + " 520", "lift 7");
    }

    /// <summary>Runs until the ball is in the player's reach, then the player taps.</summary>
    protected void SuperHitWhenInReach(int player)
    {
        WaitForReach(player);
        Run("tap " + X(player) + " 360");
    }

    protected static void WaitForReach(int player)
    {
        WaitFor(() => Ball.GetBallRect().Overlaps(Player(player).GetSuperHitRect()));
    }

    protected static string SpriteOf(string name) { return Get<Image>(name).sprite.name; }
}
