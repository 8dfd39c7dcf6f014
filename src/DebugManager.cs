/*
 * Builds an on-screen debug overlay under the Canvas child of the scene object named "UI" and
 * shows titled text lines whose values come from callbacks. The lines refresh every fifth frame,
 * and only while the panel is visible. AddTrace is static and finds the manager through
 * Managers.GameManagers, so other scripts can add lines. Each new line is stacked below the
 * previous one and the background is resized to fit. The Unity log hook keeps only the latest
 * message for the "Log" line. Keyboard shortcuts in Update toggle the panel, wipe PlayerPrefs and
 * restart, restart, or switch to the menu state. The overlay is built in Awake and rebuilt after a
 * level load if it is missing.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A negative execution order runs this Awake before scripts at the default order, so the panel
/// that AddTrace parents to exists before they can add lines.
/// </summary>
[DefaultExecutionOrder(-300)]
public class DebugManager : MonoBehaviour
{
    public bool enableDebugMode = true;
    public bool enableFpsCounter = true;

    private Transform debugScreen;
    private Transform debugPanel;
    private RectTransform debugBg;
    public Transform debugScreenPf;
    public Transform debugTextPf;
    private float deltaTime = 0.0f;
    private string lastLogMsg = string.Empty;

    /// <summary>
    /// Holds one entry per line on the panel; its count sets the next line's vertical offset and
    /// the background height.
    /// </summary>
    private readonly List<DebugTrace> debugTraces = new List<DebugTrace>();

    #region shared

    private void OnEnable()
    {
        Application.logMessageReceived += HandleLog;
    }

    private void OnDisable()
    {
        Application.logMessageReceived -= HandleLog;
    }

    private void Awake()
    {
        if (!enableDebugMode)
        {
            return;
        }

        InstantiateDebugScreen();
    }

    private void InstantiateDebugScreen()
    {
        // Nothing is built if the screen already exists or the scene has no "UI" object; the next
        // level load tries again.
        if (debugScreen == null)
        {
            var ui = GameObject.Find("UI");
            if (ui == null)
            {
                return;
            }

            // Clearing first makes the count-based offsets in AddTrace start at zero for the new
            // screen.
            debugTraces.Clear();

            debugScreen = Instantiate(debugScreenPf);
            var canvas = ui.transform.FindChild("Canvas");
            // With worldPositionStays set to false, the prefab keeps its local layout under the
            // Canvas.
            debugScreen.SetParent(canvas, false);
            debugPanel = debugScreen.GetChild(0);
            debugBg = debugPanel.FindChild("DebugBg").GetComponent<RectTransform>();

            AddBasicLogs();
        }
    }

    /// <summary>
    /// A destroyed Unity object compares equal to null, so this rebuilds the overlay when a scene
    /// load has removed the old one.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        InstantiateDebugScreen();
    }

    private void AddBasicLogs()
    {
        AddTrace("Version", () => Application.version);

        if (enableFpsCounter)
        {
            // FPS is the reciprocal of the last frame time. For example, 0.02 s gives 50, and MS
            // shows "20.00".
            AddTrace("FPS", () => (1.0f / Time.deltaTime).ToString("##"));
            AddTrace("MS", () => (Time.deltaTime * 1000.0f).ToString("F2"));
        }

        AddTrace("Log", () => lastLogMsg);
    }

    private void HandleLog(string logString, string stackTrace, LogType type)
    {
        // Only the message text is kept; the stack trace and log type are dropped.
        lastLogMsg = logString;
    }

    private void SwitchDebugScreen()
    {
        debugPanel.gameObject.SetActive(!debugPanel.gameObject.activeSelf);
    }

    private void Update()
    {
        if (!enableDebugMode || debugScreen == null)
        {
            return;
        }

        // These shortcuts work even while the panel is hidden. Only the text refresh below needs
        // the panel to be visible.
        if (Input.GetKeyUp(KeyCode.Menu))
        {
            SwitchDebugScreen();
        }

        if (Input.GetKeyUp(KeyCode.Delete))
        {
            DeleteSave();
        }

        if (Input.GetKeyUp(KeyCode.R))
        {
            RestartGame();
        }

        if (Input.GetKeyUp(KeyCode.D))
        {
            GameStateManager.SwitchState(GameStateManager.GameState.MENU);
        }

        if (!debugPanel.gameObject.activeSelf)
        {
            return;
        }

        if (enableFpsCounter)
        {
            deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        }

        // Text is rewritten only on frames whose count is divisible by 5, so each callback runs at
        // most once every five frames.
        if (Time.frameCount % 5 == 0)
        {
            foreach (var trace in debugTraces)
            {
                trace.text.text = trace.title + " - " + trace.action.Invoke();
            }
        }
    }

    /// <summary>
    /// Returns without adding anything when debug mode is off. Otherwise the DebugManager on
    /// Managers.GameManagers must already have built its panel.
    /// </summary>
    public static void AddTrace(string title, Func<string> action)
    {
        var manager = Managers.GameManagers.GetComponent<DebugManager>();
        if (!manager.enableDebugMode)
        {
            return;
        }

        var traceT = Instantiate(manager.debugTextPf);
        traceT.SetParent(manager.debugPanel, false);
        traceT.localScale = new Vector3(1, 1, 1);
        var pos = new Vector3(10, 0, 0);
        // Each line sits 40 units below the previous one. For example, the third trace (count 2)
        // is placed at x 10, y -80.
        pos.y -= manager.debugTraces.Count * 40;
        traceT.localPosition = Vector3.zero;
        traceT.GetComponent<RectTransform>().anchoredPosition = pos;
        // The height is childCount*60 + 30 + (count+1)*40. With one existing child and the third
        // trace, that is 60 + 30 + 120 = 210, and the width is fixed at 480.
        manager.debugBg.sizeDelta = new Vector2(480, manager.debugBg.childCount * 60 + 30 + (manager.debugTraces.Count + 1) * 40);
        manager.debugTraces.Add(new DebugTrace(title, action, traceT.GetComponent<UnityEngine.UI.Text>()));
    }

    #endregion

    public void DeleteSave()
    {
        PlayerPrefs.DeleteAll();
        // All PlayerPrefs keys are cleared before the restart, so the game starts again with no
        // saved data.
        RestartGame();
    }

    private void RestartGame()
    {
        // Kills and clears every DOTween tween before re-entering the INIT state.
        DOTween.Clear(false);
        GameStateManager.SwitchState(GameStateManager.GameState.INIT);
    }

    public void SetTargetFramerate()
    {
        // Reads the text of the second child of FieldFramerate under the background. Text that is
        // not an integer leaves the frame rate unchanged.
        var fr = debugBg.FindChild("FieldFramerate").GetChild(1).GetComponent<UnityEngine.UI.InputField>().text;
        var framerate = 0;
        bool isInt = int.TryParse(fr, out framerate);

        if (isInt)
        {
            Application.targetFrameRate = framerate;
        }
    }

    /// <summary>
    /// Pairs a label and a value callback with the Text component the value is written to.
    /// </summary>
    public class DebugTrace
    {
        public string title;
        public Func<string> action;
        public UnityEngine.UI.Text text;

        public DebugTrace(string _title, Func<string> _action, UnityEngine.UI.Text _text)
        {
            title = _title;
            action = _action;
            text = _text;
        }
    }
}
