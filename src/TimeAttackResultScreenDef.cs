/*
 * Shows the time-attack result screen with sliding score and menu elements. Awake records each
 * child's editor position as its shown position, with a hidden position 720 units below for the
 * menu or above for the scores. The time-out event fills in both scores, their total and the
 * stored best score, then snaps every element to its hidden position. Entering RESULT in
 * TIMEATTACK mode then tweens everything in, so the time-out must come first for the slide to
 * start off-screen. UI input is blocked for the length of each animation. The buttons tween
 * everything out, then either go through a transition to INITPLAY or stop the music and switch to
 * INITMENU.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TimeAttackResultScreenDef : MonoBehaviour
{
    private GameObject container;
    private Transform containerT;

    private Transform menuT;
    public System.Collections.Generic.List<Sprite> numbers = new System.Collections.Generic.List<Sprite>();
    private Transform scoreT;

    public float inTime = 1f;
    public float inTimeRandomRatio = 0.05f;
    public float outTime = 1f;
    public float outTimeRandomRatio = 0.05f;

    /// <summary>
    /// These six lists are parallel: each is indexed by child order within its group.
    /// </summary>
    private System.Collections.Generic.List<RectTransform> menuElements = new System.Collections.Generic.List<RectTransform>();
    private System.Collections.Generic.List<Vector2> menuShowPos = new System.Collections.Generic.List<Vector2>();
    private System.Collections.Generic.List<Vector2> menuHidePos = new System.Collections.Generic.List<Vector2>();
    private System.Collections.Generic.List<RectTransform> scoreElements = new System.Collections.Generic.List<RectTransform>();
    private System.Collections.Generic.List<Vector2> scoreShowPos = new System.Collections.Generic.List<Vector2>();
    private System.Collections.Generic.List<Vector2> scoreHidePos = new System.Collections.Generic.List<Vector2>();

    private ButtonDef retryButton, menuButton, replayButton;

    private PlayerStatsDm playerStatsDm;

    public ButtonDef shareButton;

    #region shared

    private void OnEnable()
    {
        GameStateManager.onStateChanged += HandleStateChanged;
        TimeAttackManager.onTimeOutTriggered += HandleTimeOutTriggered;
    }

    private void OnDisable()
    {
        GameStateManager.onStateChanged -= HandleStateChanged;
        TimeAttackManager.onTimeOutTriggered -= HandleTimeOutTriggered;
    }

    private void Awake()
    {
        container = transform.GetChild(0).gameObject;
        containerT = container.transform;

        menuT = containerT.GetChild(0);
        scoreT = containerT.GetChild(1);

        for (var i = 0; i < menuT.childCount; i++)
        {
            menuElements.Add(menuT.GetChild(i).GetComponent<RectTransform>());
            // For example, a menu child at (0,100) is shown at (0,100) and hidden at (0,-620).
            var pos = menuElements[i].anchoredPosition;
            menuShowPos.Add(pos);
            pos.y -= 720;
            menuHidePos.Add(pos);
        }

        for (var i = 0; i < scoreT.childCount; i++)
        {
            scoreElements.Add(scoreT.GetChild(i).GetComponent<RectTransform>());
            var pos = scoreElements[i].anchoredPosition;
            scoreShowPos.Add(pos);
            // Score elements leave upward, the opposite direction to the menu.
            pos.y += 720;
            scoreHidePos.Add(pos);
        }

        // Buttons are found by child index: menu is child 0, retry child 1 and replay child 2.
        // Each ButtonDef sits on that child's first child.
        retryButton = menuT.GetChild(1).GetChild(0).GetComponent<ButtonDef>();
        menuButton = menuT.GetChild(0).GetChild(0).GetComponent<ButtonDef>();
        replayButton = menuT.GetChild(2).GetChild(0).GetComponent<ButtonDef>();

        playerStatsDm = Managers.DataManagers.GetComponent<PlayerStatsDm>();
    }

    private void HandleTimeOutTriggered(int scoreP1, int scoreP2)
    {
        // A tie counts as a win for player 1 (id 0).
        var winningPlayerId = scoreP1 >= scoreP2 ? 0 : 1;

        Init(scoreP1, scoreP2, winningPlayerId);
    }

    /*
	Handle game state changes
	*/

    private void HandleStateChanged(GameStateManager.GameState enteredState, GameStateManager.GameState prevState)
    {
        switch (enteredState)
        {
            case GameStateManager.GameState.RESULT:
                if (MatchManager.gameMode == MatchManager.GameMode.TIMEATTACK)
                {
                    Display();
                }
                break;
        }
    }

    private void Init(int scoreP1, int scoreP2, int playerId)
    {
        // Score children are fixed by index: 3 is the best score, 4 and 5 are the player scores,
        // and 6 is the sprite-based total.
        var p1Text = scoreT.GetChild(4).GetComponent<Text>();
        var p2Text = scoreT.GetChild(5).GetComponent<Text>();
        var scoreText = scoreT.GetChild(6).GetComponent<SpriteBasedNumberDef>();

        // The "#0" format still prints a zero score as "0".
        p1Text.text = scoreP1.ToString("#0");
        p2Text.text = scoreP2.ToString("#0");
        // Shows the combined score; for example, 12 and 9 display as 21.
        scoreText.DisplayNumber(scoreP1 + scoreP2);

        var hiScoreT = scoreT.GetChild(3).GetComponent<Text>();
        // The best score is read from PlayerStatsDm when the time-out fires.
        hiScoreT.text = "Best " + playerStatsDm.timeAttackHiScore.ToString("##0");

        // Placing every element at its hidden position lets Display tween it in from off-screen.
        for (var i = 0; i < menuElements.Count; i++)
        {
            menuElements[i].anchoredPosition = menuHidePos[i];
        }

        for (var i = 0; i < scoreElements.Count; i++)
        {
            scoreElements[i].anchoredPosition = scoreHidePos[i];
        }
    }

	/*
	Display / hide animations
	*/

    private void Display()
    {
        container.SetActive(true);
        retryButton.Reinit();
        menuButton.Reinit();
        replayButton.Reinit();
        // With inTime 1 and ratio 0.05, the variation is ±0.05, so each duration falls between
        // 0.95 and 1.05 s.
        var randomInVar = inTime * inTimeRandomRatio;

        // Input stays off until the callback at the end of the sequence turns it back on.
        UiManager.PreventInteraction();

        var seq = DOTween.Sequence();

        var randomScoreIn1 = inTime + Random.Range(-randomInVar, randomInVar);
        var randomScoreIn2 = inTime + Random.Range(-randomInVar, randomInVar);

        // The first score tween is appended and all the others are joined, so every element starts
        // together. Score elements share one duration and menu elements another. At least one
        // score element must exist.
        seq.Append(scoreElements[0].DOAnchorPos(scoreShowPos[0], randomScoreIn1).SetEase(Ease.OutBack));

        for (var i = 1; i < scoreElements.Count; i++)
        {
            seq.Join(scoreElements[i].DOAnchorPos(scoreShowPos[i], randomScoreIn1).SetEase(Ease.OutBack));
        }

        for (var i = 0; i < menuElements.Count; i++)
        {
            seq.Join(menuElements[i].DOAnchorPos(menuShowPos[i], randomScoreIn2).SetEase(Ease.OutBack));
        }

        // Appended callbacks run only after the longest of the joined tweens has finished.
        seq.AppendCallback(UiManager.AllowInteraction);
    }

    private void Hide(TweenCallback callback)
    {
        var randomInVar = outTime * outTimeRandomRatio;

        UiManager.PreventInteraction();

        var seq = DOTween.Sequence();

        var randomScoreOut1 = outTime + Random.Range(-randomInVar, randomInVar);
        var randomScoreOut2 = outTime + Random.Range(-randomInVar, randomInVar);

        // Element 1 is appended first and element 0 is joined at the end. Because everything after
        // the first is joined, all the tweens still start together. This needs at least two score
        // elements.
        seq.Append(scoreElements[1].DOAnchorPos(scoreHidePos[1], randomScoreOut1).SetEase(Ease.InBack));

        for (var i = 2; i < scoreElements.Count; i++)
        {
            seq.Join(scoreElements[i].DOAnchorPos(scoreHidePos[i], randomScoreOut1).SetEase(Ease.InBack));
        }

        for (var i = 0; i < menuElements.Count; i++)
        {
            seq.Join(menuElements[i].DOAnchorPos(menuHidePos[i], randomScoreOut2).SetEase(Ease.InBack));
        }

        seq.Join(scoreElements[0].DOAnchorPos(scoreHidePos[0], randomScoreOut1).SetEase(Ease.InBack));
        // After the tweens, input is restored, the container is deactivated, and then the caller's
        // callback runs.
        seq.AppendCallback(UiManager.AllowInteraction);
        seq.AppendCallback(() =>
        {
            container.SetActive(false);
        });
        seq.AppendCallback(callback);
    }

    /* PUBLIC ACTIONS */

    public void PlayAgainButtonAction()
    {
        // The hide and the transition run at the same time. The state switch happens in the
        // transition callback after its 0.45 s in phase plus 0.11 s hold.
        Hide(null);
        TransitionDef.Display(() =>
        {
            GameStateManager.SwitchState(GameStateManager.GameState.INITPLAY);
        }, 0.45f, 0.1f, 0.85f);
    }

    public void MenuButtonAction()
    {
        // Returning to the menu waits for the hide to finish. The music is stopped immediately,
        // with true passed to StopMusic.
        Hide(() =>
        {
            GameStateManager.SwitchState(GameStateManager.GameState.INITMENU);
        });
        var sm = Managers.SoundManagers.GetComponent<SoundManager>();
        sm.StopMusic(true);
    }

    #endregion
}
