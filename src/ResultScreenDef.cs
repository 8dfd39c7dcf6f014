/*
 * Runs the versus-mode result panel. When a match ends, Init records the winner, sets the score
 * digits and name, and tints the portrait and labels red for player 0 or blue otherwise. It also
 * moves the portrait, score and menu to that side's start positions. When the state then enters
 * RESULT, Display slides the pieces into place while UI interaction is blocked. The button
 * handlers call Hide, which slides them back, deactivates the container and runs a callback.
 * ComputeStartPos, called from Start, must fill the stored positions before Init or Hide read
 * them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class ResultScreenDef : MonoBehaviour {
  GameObject container;
  Transform containerT;

  RectTransform score;
  RectTransform menu;
  RectTransform portrait;
  RectTransform subPortrait;
  
  public Sprite p1Name;
  public Sprite p2Name;
  public List<Sprite> numbers = new List<Sprite>();
  
  public float inTime = 1f;
  public float inTimeRandomRatio = 0.05f;
  
  public float outTime = 1f;
  public float outTimeRandomRatio = 0.05f;
  
  /// <summary>
  /// P1 positions are the panel pieces' positions as placed in the scene at Start; the P2 ones are
  /// the same points mirrored across x = 0.
  /// </summary>
  Vector2 startPosScoreP1;
  Vector2 startPosMenuP1;
  Vector2 startPosPortraitP1;

  Vector2 startPosScoreP2;
  Vector2 startPosMenuP2;
  Vector2 startPosPortraitP2;
  
  /// <summary>
  /// Set by Init from the match-ended event. A value of 0 selects the P1 layout and red tint; any
  /// other value selects P2, in both Init and Hide.
  /// </summary>
  int winnerId;
  
  ButtonDef retryButton;
  ButtonDef menuButton;
  ButtonDef replayButton;

  void OnEnable() {
    GameStateManager.onStateChanged += HandleStateChanged;
    MatchManager.onMatchEnded += HandleMatchEnded;
  }

  void OnDisable() {
    GameStateManager.onStateChanged -= HandleStateChanged;
    MatchManager.onMatchEnded -= HandleMatchEnded;
  }
  
  void Awake() {
    // Relies on child order: container is child 0 of this object, with portrait, menu and score as
    // its children 0, 1 and 2. Reordering the hierarchy breaks every lookup here.
    container = transform.GetChild(0).gameObject;
    containerT = container.transform;
    
    portrait = containerT.GetChild(0).GetComponent<RectTransform>();
    menu = containerT.GetChild(1).GetComponent<RectTransform>();
    score = containerT.GetChild(2).GetComponent<RectTransform>();

    subPortrait = portrait.GetChild(0).GetComponent<RectTransform>();

    // The menu's children hold menu, retry and replay in that order, each wrapping its ButtonDef
    // one level down.
    retryButton = menu.GetChild(1).GetChild(0).GetComponent<ButtonDef>();  
    menuButton = menu.GetChild(0).GetChild(0).GetComponent<ButtonDef>();  
    replayButton = menu.GetChild(2).GetChild(0).GetComponent<ButtonDef>();  
  }
  
  void Start() {
    ComputeStartPos();
    MakePortraitLaugh();
  }
  
  /// <summary>
  /// Endless bob: after 0.26 s the sub-portrait moves up 16 units, after another 0.26 s it moves
  /// down 16, then the loop restarts, so the net offset per loop is zero.
  /// </summary>
  void MakePortraitLaugh() {
    Sequence s = DOTween.Sequence();
    s.AppendInterval(0.26f);
    s.AppendCallback(() => MoveSubPortraitY(16));
    s.AppendInterval(0.26f);
    s.AppendCallback(() => MoveSubPortraitY(-16));
    s.SetLoops(-1, LoopType.Restart);
  }
  
  void MoveSubPortraitY(float y) {
    // Moves relative to the current position, so each up/down pair returns the sub-portrait to
    // where it began.
    Vector2 newPos = subPortrait.anchoredPosition;
    newPos.y += y;
    subPortrait.anchoredPosition = newPos;        
  }
  
  void ComputeStartPos() {
    startPosScoreP1 = score.anchoredPosition;
    startPosMenuP1 = menu.anchoredPosition;
    startPosPortraitP1 = portrait.anchoredPosition;
    
    // Example: a score at (300, -500) gives a P2 start of (-300, -500). Only x is mirrored.
    Vector2 newPos = startPosScoreP1;
    newPos.x = -newPos.x;
    startPosScoreP2 = newPos;

    newPos = startPosMenuP1;
    newPos.x = -newPos.x;
    startPosMenuP2 = newPos;

    newPos = startPosPortraitP1;
    newPos.x = -newPos.x;
    startPosPortraitP2 = newPos;
  }
  
  void HandleStateChanged(GameStateManager.GameState enteredState, GameStateManager.GameState prevState) {
    switch (enteredState) {
      case GameStateManager.GameState.RESULT:
        // Only the versus mode uses this panel; entering RESULT in other modes leaves it hidden.
        if (MatchManager.gameMode == MatchManager.GameMode.VERSUS) {
          Display();
        }
      break;
        
      default:
      break;
    }
  }
  
  void HandleMatchEnded(int scoreP1, int scoreP2, int playerId) {
    if (MatchManager.gameMode == MatchManager.GameMode.VERSUS) {    
      Init(scoreP1, scoreP2, playerId);
    }
  }
  
  /// <summary>
  /// Places the panel at the winner's start positions, so Display slides in from that side.
  /// </summary>
  void Init(int scoreP1, int scoreP2, int playerId) {
    winnerId = playerId;
    
    Image scoreP1Img = score.GetChild(5).GetComponent<Image>();
    Image scoreP2Img = score.GetChild(6).GetComponent<Image>();
    // Scores index the digit sprites directly, so each score must be between 0 and numbers.Count -
    // 1.
    scoreP1Img.sprite = numbers[scoreP1];
    scoreP2Img.sprite = numbers[scoreP2];
    
    Image name = score.GetChild(1).GetComponent<Image>();
    Image refWinsName = score.GetChild(2).GetComponent<Image>();
    Image wins = score.GetChild(3).GetComponent<Image>();
    Image portraitShadow = portrait.GetChild(0).GetComponent<Image>();
    Image portraitImg = portrait.GetChild(1).GetComponent<Image>();
    
    if (winnerId == 0) {      
      name.sprite = p1Name;
      
      portraitShadow.color = ColorManager.redTint;
      portraitImg.color = ColorManager.redTint;
      name.color = ColorManager.redTint;
      wins.color = ColorManager.redTint;
      refWinsName.color = ColorManager.redTint;
      
      portrait.anchoredPosition = startPosPortraitP1;
      // A negative x scale flips the portrait horizontally for the P1 side; P2 keeps the normal
      // facing.
      portrait.localScale = new Vector3(-1, 1, 1);
      score.anchoredPosition = startPosScoreP1;
      menu.anchoredPosition = startPosMenuP1;
    }
    else{
      name.sprite = p2Name;

      portraitShadow.color = ColorManager.blueTint;
      portraitImg.color = ColorManager.blueTint;
      name.color = ColorManager.blueTint;
      wins.color = ColorManager.blueTint;
      refWinsName.color = ColorManager.blueTint;

      portrait.anchoredPosition = startPosPortraitP2;
      portrait.localScale = new Vector3(1, 1, 1);
      score.anchoredPosition = startPosScoreP2;
      menu.anchoredPosition = startPosMenuP2;
    }
  }

  // UI
  
  void Display() {
    container.SetActive(true);

    // Resets the three buttons before the panel becomes usable again.
    retryButton.Reinit();
    menuButton.Reinit();
    replayButton.Reinit();
    
    // The score's x, reused as the menu's target x too, so score and menu end up sharing the same
    // x and move only vertically to y 0.
    float scoreXPos = score.anchoredPosition.x;
    // With inTime 1 and ratio 0.05, each piece's duration is picked between 0.95 and 1.05 s, so
    // the pieces arrive slightly out of step.
    float randomDelay = inTime * inTimeRandomRatio;
    
    UiManager.PreventInteraction();
    Sequence s = DOTween.Sequence();
    // Join on an empty sequence starts all three tweens together; the appended callback waits for
    // the longest one before re-enabling interaction.
    s.Join(portrait.DOAnchorPos(Vector2.zero, inTime + Random.Range(-randomDelay, randomDelay)).SetEase(Ease.OutCubic));
    s.Join(score.DOAnchorPos(new Vector2(scoreXPos, 0), inTime + Random.Range(-randomDelay, randomDelay)).SetEase(Ease.OutCubic));
    
    float menuDelay = inTime + Random.Range(-randomDelay, randomDelay);
    
    s.Join(menu.DOAnchorPos(new Vector2(scoreXPos, 0), menuDelay).SetEase(Ease.OutCubic));
    
    s.AppendCallback(() => UiManager.AllowInteraction());
  }
  
  void Hide(TweenCallback callback) {    
    float randomDelay = outTime * outTimeRandomRatio;
    
    Vector2 scoreTarget;
    Vector2 menuTarget;
    Vector2 portraitTarget;
    
    // Uses the winner from the last Init, so the pieces leave towards the side they came from.
    if (winnerId == 0) {      
      scoreTarget = startPosScoreP1;
      menuTarget = startPosMenuP1;
      portraitTarget = startPosPortraitP1;
    }
    else{      
      scoreTarget = startPosScoreP2;
      menuTarget = startPosMenuP2;
      portraitTarget = startPosPortraitP2;
    }
    
    UiManager.PreventInteraction();
    Sequence s = DOTween.Sequence();

    s.Join(portrait.DOAnchorPos(portraitTarget, outTime + Random.Range(-randomDelay, randomDelay)).SetEase(Ease.InCubic));
    s.Join(score.DOAnchorPos(scoreTarget, outTime + Random.Range(-randomDelay, randomDelay)).SetEase(Ease.InCubic));
    
    float menuDelay = outTime + Random.Range(-randomDelay, randomDelay);

    s.Join(menu.DOAnchorPos(menuTarget, menuDelay).SetEase(Ease.InCubic));
    // The container is switched off and interaction is restored before the caller's callback runs.
    // A null callback, as passed by the play-again button, is still appended.
    s.AppendCallback(() => container.SetActive(false));
    s.AppendCallback(() => UiManager.AllowInteraction());
    s.AppendCallback(callback);
  }
  
  // ON-CLICK EVENTS
  
  public void PlayAgainButtonAction() {
    // The slide-out and the transition start together; the INITPLAY switch waits only for the
    // transition.
    Hide(null);
    TransitionDef.Display(() => GameStateManager.SwitchState(GameStateManager.GameState.INITPLAY));
  }
  
  public void MenuButtonAction() {
    // The state switch to INITMENU happens only after the slide-out ends, but the music stops at
    // once.
    Hide(() => GameStateManager.SwitchState(GameStateManager.GameState.INITMENU));
    
    SoundManager soundMng = Managers.SoundManagers.GetComponent<SoundManager>();
    soundMng.StopMusic();
  }
}
