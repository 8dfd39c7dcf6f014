/*
 * Drives the settings panel. Awake records each piece's scene position as its hidden position, and
 * Display slides them to zero when the state enters SETTINGS. First the background moves, then the
 * four option rows together. Hide reverses this when the state leaves SETTINGS and then
 * deactivates the container. Start syncs the buttons' on/off look with the sound and mobile
 * managers. The click handlers only flip the manager settings.
 */
using UnityEngine;
using DG.Tweening;
using Rand = UnityEngine.Random;

public class SettingsScreenDef : MonoBehaviour {
  GameObject container;
  Transform containerT;
  
  RectTransform mute;
  RectTransform rotationLock;
  RectTransform saveBattery;
  RectTransform vibrations;
  RectTransform bg;
  
  /// <summary>
  /// The shown position of every piece is Vector2.zero; these are the other end of each slide.
  /// </summary>
  Vector2 muteHidePos;
  Vector2 rotationLockHidePos;
  Vector2 saveBatteryHidePos;
  Vector2 vibrationsHidePos;
  Vector2 bgHidePos;
  
  ButtonDef muteButton;
  ButtonDef rotationLockButton;
  ButtonDef saveBatteryButton;
  ButtonDef vibrationsButton;

  public float inTime = 1f;
  public float inTimeRandomRatio = 0.05f;
  
  public float outTime = 1f;
  public float outTimeRandomRatio = 0.05f;

  void OnEnable() {
    GameStateManager.onStateChanged += HandleStateChanged;    
  }
  
  void OnDisable() {
    GameStateManager.onStateChanged -= HandleStateChanged;
  }
  
  void HandleStateChanged(GameStateManager.GameState enteredState, GameStateManager.GameState prevState) {
    switch (enteredState) {
      case GameStateManager.GameState.SETTINGS:
        // Entering SETTINGS shows the panel; the check below hides it when SETTINGS is left, so
        // both run if a state change goes from SETTINGS to SETTINGS.
        Display();
      break;
    }

    if (prevState == GameStateManager.GameState.SETTINGS) {
      Hide();
    }
  }
  
  void Awake() {
    container = transform.GetChild(0).gameObject;
    containerT = container.transform;
    
    // Relies on child order under the container: background, then the mute, rotation-lock,
    // save-battery and vibration rows, each with its ButtonDef as child 0.
    bg = containerT.GetChild(0).GetComponent<RectTransform>();
    mute = containerT.GetChild(1).GetComponent<RectTransform>();
    rotationLock = containerT.GetChild(2).GetComponent<RectTransform>();
    saveBattery = containerT.GetChild(3).GetComponent<RectTransform>();
    vibrations = containerT.GetChild(4).GetComponent<RectTransform>();
    
    muteButton = mute.GetChild(0).GetComponent<ButtonDef>();
    rotationLockButton = rotationLock.GetChild(0).GetComponent<ButtonDef>();
    saveBatteryButton = saveBattery.GetChild(0).GetComponent<ButtonDef>();
    vibrationsButton = vibrations.GetChild(0).GetComponent<ButtonDef>();
    
    // Must run while the pieces still sit at their scene positions, since those become the hide
    // targets.
    SaveHidePos();
  }
  
  void Start() {
    RefreshSettings();
  }
  
  void SaveHidePos() {
    muteHidePos = mute.anchoredPosition;
    rotationLockHidePos = rotationLock.anchoredPosition;
    saveBatteryHidePos = saveBattery.anchoredPosition;
    vibrationsHidePos = vibrations.anchoredPosition;
    bgHidePos = bg.anchoredPosition;
  }

  // UI
  
  void Display() {
    container.SetActive(true);
  
    // Snaps every piece back to its hidden position first, so the slide always starts from the
    // same place.
    bg.anchoredPosition = bgHidePos;
    mute.anchoredPosition = muteHidePos;
    rotationLock.anchoredPosition = rotationLockHidePos;
    saveBattery.anchoredPosition = saveBatteryHidePos;
    vibrations.anchoredPosition = vibrationsHidePos;

    float randomDelay = inTime * inTimeRandomRatio;
    
    UiManager.PreventInteraction();
    Sequence s = DOTween.Sequence();
    
    // The background takes 35% of inTime and the rows the remaining 65%, give or take randomDelay.
    // Example: inTime 1 and ratio 0.05 give 0.35 s, then rows of 0.6 to 0.7 s.
    s.Append(bg.DOAnchorPos(Vector2.zero, inTime * 0.35f).SetEase(Ease.OutCubic));    
    s.Append(mute.DOAnchorPos(Vector2.zero, inTime * 0.65f + Rand.Range(-randomDelay, randomDelay)).SetEase(Ease.OutCubic));
    
    s.Join(rotationLock.DOAnchorPos(Vector2.zero, inTime * 0.65f + Rand.Range(-randomDelay, randomDelay)).SetEase(Ease.OutCubic));
    s.Join(saveBattery.DOAnchorPos(Vector2.zero, inTime * 0.65f + Rand.Range(-randomDelay, randomDelay)).SetEase(Ease.OutCubic));
    s.Join(vibrations.DOAnchorPos(Vector2.zero, inTime * 0.65f + Rand.Range(-randomDelay, randomDelay)).SetEase(Ease.OutCubic));

    s.AppendCallback(() => UiManager.AllowInteraction());
  }
  
  void Hide() {
    UiManager.PreventInteraction();
    float randomDelay = outTime * outTimeRandomRatio;

    Sequence s = DOTween.Sequence();
    
    // Rows leave first, all together, and the background follows once the slowest row is done.
    s.Append(mute.DOAnchorPos(muteHidePos, outTime * 0.65f + Rand.Range(-randomDelay, randomDelay)).SetEase(Ease.InCubic));
    
    s.Join(rotationLock.DOAnchorPos(rotationLockHidePos, outTime * 0.65f + Rand.Range(-randomDelay, randomDelay)).SetEase(Ease.InCubic));
    s.Join(saveBattery.DOAnchorPos(saveBatteryHidePos, outTime * 0.65f + Rand.Range(-randomDelay, randomDelay)).SetEase(Ease.InCubic));
    s.Join(vibrations.DOAnchorPos(vibrationsHidePos, outTime * 0.65f + Rand.Range(-randomDelay, randomDelay)).SetEase(Ease.InCubic));
    
    s.Append(bg.DOAnchorPos(bgHidePos, outTime * 0.35f).SetEase(Ease.InCubic));    
    // Interaction comes back before the container is switched off, both at the very end of the
    // sequence.
    s.AppendCallback(() => UiManager.AllowInteraction());

    s.AppendCallback(() => container.SetActive(false));
  }

  void RefreshSettings() {
    // The container is switched on only while the buttons are synced, leaving the panel hidden
    // afterwards.
    container.SetActive(true);
  
    SoundManager soundMng = Managers.SoundManagers.GetComponent<SoundManager>();
    // Mute and rotation-lock buttons show as activated when the setting is off, since they show
    // the negation of isSound and allowRotations; vibrations and save battery mirror their flags
    // directly.
    muteButton.SetActivatedState(!soundMng.isSound);
    
    MobileFeaturesManager mobileMng = Managers.GameManagers.GetComponent<MobileFeaturesManager>();
    rotationLockButton.SetActivatedState(!mobileMng.allowRotations);
    vibrationsButton.SetActivatedState(mobileMng.allowVibrations);
    saveBatteryButton.SetActivatedState(mobileMng.isSaveBattery);
    
    container.SetActive(false);
  }

  // ON-CLICK EVENTS
  
  public void MuteButtonAction() {
    SoundManager soundMng = Managers.SoundManagers.GetComponent<SoundManager>();
    // Each handler flips the manager's current value; none of them updates the button's activated
    // state here.
    soundMng.SetAudioConfig(!soundMng.isSound);
  }
  
  public void RotationLockButtonAction() {
    MobileFeaturesManager mobileMng = Managers.GameManagers.GetComponent<MobileFeaturesManager>();
    mobileMng.SetRotationsConfig(!mobileMng.allowRotations);
  }
  
  public void VibrationsButtonAction() {
    MobileFeaturesManager mobileMng = Managers.GameManagers.GetComponent<MobileFeaturesManager>();
    mobileMng.SetVibrationsConfig(!mobileMng.allowVibrations);
  }
  
  public void SaveBatteryButtonAction() {
    MobileFeaturesManager mobileMng = Managers.GameManagers.GetComponent<MobileFeaturesManager>();
    mobileMng.SetSaveBatteryConfig(!mobileMng.isSaveBattery);
  }
}
