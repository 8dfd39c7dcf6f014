/*
 * Shows the last goal's ball speed as three digit sprites. On each goal it reads the speed from
 * the game stats, updates the digits and fires the Animator's Display trigger. After
 * speedCounterDisplayTime it fires Hide. The Animator is disabled during pause, freezing the
 * counter mid-animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class SpeedCounterDef : MonoBehaviour {
  Transform mTransform;
  Transform mContainer;
  Animator mAnimator;
  Image hundreds, tens, units;

  GameStatsDm gameStatsDm;
  
  public List<Sprite> numbers = new List<Sprite>();
  
  public float animatorSpeed = 2.45f;
  public float speedCounterDisplayTime = 1.6f;
  
  void Awake() {
    mTransform = transform;
    // Relies on the hierarchy: the digits live under child 1 of child 1, as hundreds, tens and
    // units in that order.
    mContainer = mTransform.GetChild(1);
    mAnimator   = GetComponent<Animator>();
    mAnimator.speed = animatorSpeed;

    hundreds = mContainer.GetChild(1).GetChild(0).GetComponent<Image>();
    tens = mContainer.GetChild(1).GetChild(1).GetComponent<Image>();
    units = mContainer.GetChild(1).GetChild(2).GetComponent<Image>();
    
    gameStatsDm = Managers.DataManagers.GetComponent<GameStatsDm>();
  }
  
  void Start() {
    RefreshSpeedCounter(0);
  }
  
  void OnEnable() {
    TimeManager.onToggledPause += HandlePause;
    BallManager.onGoal += HandleGoal;
  }
  
  void OnDisable() {
    TimeManager.onToggledPause -= HandlePause;
    BallManager.onGoal -= HandleGoal;
  }
 
  void HandlePause(bool isPause) {
    // Disabling the Animator freezes any show or hide animation in progress until unpause.
    mAnimator.enabled = !isPause;
  }

  void ShowCounter() {
    mAnimator.SetTrigger("Display");
  }
  
  void HideCounter() {
    mAnimator.SetTrigger("Hide");
  }

  void HandleGoal(int playerToScore, float ballPosY, float ballSpeed, int superHitLevel) {
    // The number comes from GameStatsDm rather than from the ballSpeed argument.
    RefreshSpeedCounter(gameStatsDm.GetLastGoalBallSpeed());
  
    ShowCounter();

    TimeManager.DelayedAction(speedCounterDisplayTime, () => {
      HideCounter();
    });
  }

  void RefreshSpeedCounter(int n) {
    // Clamped to 0–999 so each digit is 0–9; numbers must hold at least ten sprites, indexed by
    // digit value.
    if (n > 999) {
      n = 999;
    }
    
    if (n < 0) {
      n = 0;
    }

    // Example: 257 gives hundreds 2, tens (257 - 200) / 10 = 5, and units 257 - 200 - 50 = 7.
    int hundredsDigit = n / 100;
    int tensDigit = (n - hundredsDigit * 100) / 10;
    int unitsDigit = n - hundredsDigit * 100 - tensDigit * 10;
    
    hundreds.sprite = numbers[hundredsDigit];
    tens.sprite = numbers[tensDigit];
    units.sprite = numbers[unitsDigit];
  }
}
