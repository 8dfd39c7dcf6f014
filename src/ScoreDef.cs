/*
 * Shows each player's score as a digit sprite and marks recent changes through the green channel
 * of the image colour: 1 means highlighted, 0 means plain. A point for one player highlights that
 * digit and then fades it back to plain after a delay. A reset, with playerId -1, shows both
 * digits plain, and reaching scoreToWin shows both highlighted with no fade. The digits are hidden
 * in time-attack and shown again in the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public partial class ScoreDef : MonoBehaviour {
  public Image player0Score;
  public Image player1Score;

  MatchManager matchManager;
  
  public List<Sprite> numbers = new List<Sprite>();
  
  public float scoreDisplayTime = 0.45f;
  public float scoreFadeOutTime = 1.2f;
  
  void OnEnable() {
    ScoreManager.onScoreChanged += HandleScoreChanged;
    TimeManager.onToggledPause += HandlePause;
    GameStateManager.onStateChanged += HandleStateChanged;
  }
  
  void OnDisable() {
    ScoreManager.onScoreChanged -= HandleScoreChanged;
    TimeManager.onToggledPause -= HandlePause;
    GameStateManager.onStateChanged -= HandleStateChanged;
  }
  
  void Awake() {
    matchManager = Managers.GameManagers.GetComponent<MatchManager>();
  }
  
  void HandleStateChanged(GameStateManager.GameState enteredState, GameStateManager.GameState prevState) {
    switch (enteredState) {
      case GameStateManager.GameState.INITTIMEATTACK:
        SwitchDisplay(false);
      break;
      
      case GameStateManager.GameState.MENU:
        SwitchDisplay(true);
      break;
      
      default:
      break;
    }
  }
  
  void HandlePause(bool isPause) {
    // Toggles the tweens rather than setting them from isPause, so the tweens stay in step only
    // while pause events alternate.
    player0Score.DOTogglePause();
    player1Score.DOTogglePause();
  }
  
  void HandleScoreChanged(int p0s, int p1s, int playerId) {
    // At the winning score both digits stay highlighted and no fade is started.
    if (p0s == matchManager.scoreToWin || p1s == matchManager.scoreToWin) {
      DisplayScore(player0Score, p0s);
      DisplayScore(player1Score, p1s);
      return;
    }
    
    if (playerId == -1) {      
      DisplayScore(player0Score, p0s, false);
      DisplayScore(player1Score, p1s, false);
    }
    
    if (playerId == 0) {      
      DisplayScoreAnim(player0Score, p0s);
    }
    
    if (playerId == 1) {      
      DisplayScoreAnim(player1Score, p1s);
    }
  }

  // UI
  
  void SwitchDisplay(bool isDisplayed) {
    player0Score.enabled = isDisplayed;
    player1Score.enabled = isDisplayed;
  }
  
  void DisplayScore(Image playerScore, int score, bool isColored = true) {
    // DOKill(true) completes any running fade first, so a new score never inherits a half-faded
    // colour.
    playerScore.DOKill(true);
    playerScore.sprite = numbers[score];
    
    Color playerScoreColor = playerScore.color;
    // Only green changes; red, blue and alpha keep whatever the image already has.
    playerScoreColor.g = isColored ? 1 : 0;
    playerScore.color = playerScoreColor;
  }

  void DisplayScoreAnim(Image playerScore, int score) {
    DisplayScore(playerScore, score);

    // Fades back to the uncoloured state a reset shows; the tween is on the Image so pause and
    // DisplayScore's DOKill reach it.
    Color uncoloredColor = playerScore.color;
    uncoloredColor.g = 0;
    // Example with defaults: the digit stays highlighted for 0.45 s, then fades to plain over 1.2
    // s.
    playerScore.DOColor(uncoloredColor, scoreFadeOutTime).SetDelay(scoreDisplayTime);
  }
}
