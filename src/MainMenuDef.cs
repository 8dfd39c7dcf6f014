/*
 * Animates the main menu in and out around game-state changes. Entering INITMENU drops two bat
 * images into place, plays a screen transition, then reveals the menu panels, which slide from the
 * hidden positions captured in Awake to anchored zero while UiManager blocks input. Showing the
 * menu switches the state to MENU, which comes back through HandleStateChanged and resets the four
 * menu buttons. The versus and super buttons slide everything out before moving to their init
 * state, while credits and settings toggle their own states against MENU.
 */
using UnityEngine;
using DG.Tweening;

public partial class MainMenuDef : MonoBehaviour
{
	/// <summary>
	/// Seconds for both bats to slide in; the transition starts only after they land.
	/// </summary>
	public float inTimeBats = 0.25f;
	public float inTimeTransition = 0.1f;
	/// <summary>
	/// Used only as an argument to TransitionDef.Display, together with inTimeTransition.
	/// </summary>
	public float inFlashTime;
	public float inTime = 1f;
	/// <summary>
	/// Fraction of inTime used as random jitter per panel; inTime 1 with ratio 0.05 gives durations
	/// between 0.95 and 1.05 seconds.
	/// </summary>
	public float inTimeRandomRatio = 0.05f;
	public float outTime = 1f;
	public float outTimeRandomRatio = 0.05f;

	// cache
	private GameObject container;
	private Transform containerT;
	// LeftPannel
	private RectTransform logo;
	private RectTransform superBattle;
	private RectTransform versusBattle;
	private RectTransform credits;
	private RectTransform settings;
	private RectTransform disclaimers;
	private RectTransform presents;
	// DropBats
	private GameObject containerDb;
	private Transform containerDbT;
	private RectTransform redBat;
	private RectTransform blueBat;
	/// <summary>
	/// Hide positions are wherever the panels sit in the scene at Awake, so the layout must place
	/// them off screen; the shown position is always anchored zero.
	/// </summary>
	private Vector2 logoHidePos;
	private Vector2 superBattleHidePos;
	private Vector2 versusBattleHidePos;
	private Vector2 creditsHidePos;
	private Vector2 settingsHidePos;
	private Vector2 disclaimersHidePos;
	private Vector2 presentsHidePos;
	private Vector2 redBatHidePos;
	private Vector2 blueBatHidePos;
	private ButtonDef superBattleButton;
	private ButtonDef versusBattleButton;
	private ButtonDef creditsButton;
	private ButtonDef settingsButton;

	public SoundAssetSo menuIntroBatSa;
	public SoundAssetSo menuSCFTSa;

	private Sequence logoAnim;

	private void OnEnable ()
	{
		GameStateManager.onStateChanged += HandleStateChanged;
	}

	private void OnDisable ()
	{
		GameStateManager.onStateChanged -= HandleStateChanged;
	}

	void Awake ()
	{
		// Children are found by index, so reordering the hierarchy under either container breaks
		// these lookups.
		container = transform.GetChild (0).gameObject;
		containerT = container.transform;
		logo = containerT.GetChild (0).GetComponent<RectTransform> ();
		settings = containerT.GetChild (1).GetComponent<RectTransform> ();
		credits = containerT.GetChild (2).GetComponent<RectTransform> ();
		versusBattle = containerT.GetChild (3).GetComponent<RectTransform> ();
		superBattle = containerT.GetChild (4).GetComponent<RectTransform> ();
		disclaimers = containerT.GetChild (5).GetComponent<RectTransform> ();
		presents = containerT.GetChild (6).GetComponent<RectTransform> ();
		
		containerDb = transform.GetChild (1).gameObject;
		containerDbT = containerDb.transform;
		redBat = containerDbT.GetChild (0).GetComponent<RectTransform> ();
		blueBat = containerDbT.GetChild (1).GetComponent<RectTransform> ();

		// Each panel's first child holds its ButtonDef.
		superBattleButton = superBattle.GetChild (0).GetComponent<ButtonDef> ();
		versusBattleButton = versusBattle.GetChild (0).GetComponent<ButtonDef> ();
		creditsButton = credits.GetChild (0).GetComponent<ButtonDef> ();
		settingsButton = settings.GetChild (0).GetComponent<ButtonDef> ();
		// Runs in Awake, before any tween has moved the panels, so the recorded positions are the
		// scene layout.
		SaveHidePos ();		
	}

	private void ResetButtons ()
	{
		superBattleButton.Reinit ();
		versusBattleButton.Reinit ();
		creditsButton.Reinit ();
		settingsButton.Reinit ();
	}

	private void SaveHidePos ()
	{
		logoHidePos = logo.anchoredPosition;
		superBattleHidePos = superBattle.anchoredPosition;
		versusBattleHidePos = versusBattle.anchoredPosition;
		creditsHidePos = credits.anchoredPosition;
		settingsHidePos = settings.anchoredPosition;
		disclaimersHidePos = disclaimers.anchoredPosition;
		presentsHidePos = presents.anchoredPosition;
		
		redBatHidePos = redBat.anchoredPosition;
		blueBatHidePos = blueBat.anchoredPosition;
	}

	private void HandleStateChanged (GameStateManager.GameState enteredState, GameStateManager.GameState prevState)
	{
		switch (enteredState) {
		case GameStateManager.GameState.INITMENU:
			Display ();
			break;
		case GameStateManager.GameState.MENU:
			// Also reached from DisplayMainMenu's own switch to MENU and when settings or credits
			// return to MENU, clearing any activated button look.
			ResetButtons ();
			break;
		default:
			break;
		}
	}

	private void Display ()
	{
		containerDb.SetActive (true);
		// The bats restart from their hidden spots each time, so replaying the intro never starts
		// them at zero.
		redBat.anchoredPosition = redBatHidePos;
		blueBat.anchoredPosition = blueBatHidePos;
		// Input stays blocked through the bats, the transition and the panel slide-in; the
		// sequence in DisplayMainMenu lifts the block.
		UiManager.PreventInteraction ();
		Sequence sequence = DOTween.Sequence ();
		sequence.AppendInterval (0.2f);
		sequence.Append (redBat.DOAnchorPos (Vector2.zero, inTimeBats));
		sequence.Join (blueBat.DOAnchorPos (Vector2.zero, inTimeBats));
		sequence.AppendCallback (() => {
			// TransitionDef.Display receives DisplayMainMenu as its callback.
			TransitionDef.Display (DisplayMainMenu, 0, inFlashTime, inTimeTransition, true);
		});
	}
	
	private void DisplayMainMenu ()
	{
		menuIntroBatSa.PlaySound ();
		TimeManager.DelayedAction (0.25f, () => {
			// The second sound follows the first by 0.25 seconds.
			menuSCFTSa.PlaySound ();
		});
		container.SetActive (true);		
		// The bats are hidden as soon as the menu container is shown.
		containerDb.SetActive (false);
		// This fires HandleStateChanged with MENU, which resets the buttons before they slide in.
		GameStateManager.SwitchState (GameStateManager.GameState.MENU);
		// Logo and presents appear in place at once; only the buttons and disclaimers slide in.
		logo.anchoredPosition = Vector2.zero;
		presents.anchoredPosition = Vector2.zero;
		AnimateLogo ();
		superBattle.anchoredPosition = superBattleHidePos;
		versusBattle.anchoredPosition = versusBattleHidePos;
		settings.anchoredPosition = settingsHidePos;
		credits.anchoredPosition = creditsHidePos;
		disclaimers.anchoredPosition = disclaimersHidePos;
		
		// Each panel gets its own random duration, so the panels land slightly out of step.
		float ratio = inTime * inTimeRandomRatio;

		Sequence sequence = DOTween.Sequence ();
		sequence.Append (superBattle.DOAnchorPos (Vector2.zero, inTime + Random.Range (-ratio, ratio)).SetEase (Ease.OutBack));
		sequence.Join (versusBattle.DOAnchorPos (Vector2.zero, inTime + Random.Range (-ratio, ratio)).SetEase (Ease.OutBack));
		// SetDelay starts settings and disclaimers 0.25 seconds after the others in the same
		// joined group.
		sequence.Join (settings.DOAnchorPos (Vector2.zero, inTime + Random.Range (-ratio, ratio)).SetEase (Ease.OutBack).SetDelay (0.25f));			
		sequence.Join (credits.DOAnchorPos (Vector2.zero, inTime + Random.Range (-ratio, ratio)).SetEase (Ease.OutBack));
		sequence.Join (disclaimers.DOAnchorPos (Vector2.zero, inTime + Random.Range (-ratio, ratio)).SetEase (Ease.OutBack).SetDelay (0.25f));
		// AppendCallback waits for the longest joined tween, delays included, before input is
		// allowed again.
		sequence.AppendCallback (UiManager.AllowInteraction);
	}

	private void AnimateLogo ()
	{
		// At most one bob loop may run; a second loop would add its 8-unit offsets on top of the
		// first.
		logoAnim.Kill ();
		// Idle bob of the logo in place, looping until Hide stops it.
		logoAnim = DOTween.Sequence ();
		// Each pass moves the logo up 8 and then back down 8, so it alternates between its base
		// position and 8 units higher.
		logoAnim.AppendInterval (0.25f);
		logoAnim.AppendCallback (() => MoveLogoY (8));
		logoAnim.AppendInterval (0.25f);
		logoAnim.AppendCallback (() => MoveLogoY (-8));
		logoAnim.SetLoops (-1, LoopType.Restart);
	}

	private void MoveLogoY (float y)
	{
		Vector2 newPos = logo.anchoredPosition;
		newPos.y += y;
		logo.anchoredPosition = newPos;
	}

	private void Hide (TweenCallback callback)
	{
		// Stops the bob where it is, so the logo's slide-out may start from the raised position.
		logoAnim.Kill ();
		float ratio = outTime * outTimeRandomRatio;

		// Input stays blocked until every panel is back at its hide position.
		UiManager.PreventInteraction ();
		Sequence sequence = DOTween.Sequence ();
		sequence.Append (superBattle.DOAnchorPos (superBattleHidePos, outTime + Random.Range (-ratio, ratio)).SetEase (Ease.InBack));
		sequence.Join (versusBattle.DOAnchorPos (versusBattleHidePos, outTime + Random.Range (-ratio, ratio)).SetEase (Ease.InBack));
		sequence.Join (settings.DOAnchorPos (settingsHidePos, outTime + Random.Range (-ratio, ratio)).SetEase (Ease.InBack));
		sequence.Join (credits.DOAnchorPos (creditsHidePos, outTime + Random.Range (-ratio, ratio)).SetEase (Ease.InBack));
		sequence.Join (disclaimers.DOAnchorPos (disclaimersHidePos, outTime + Random.Range (-ratio, ratio)).SetEase (Ease.InBack));
		sequence.Join (logo.DOAnchorPos (logoHidePos, outTime + Random.Range (-ratio, ratio)).SetEase (Ease.InBack));
		sequence.Join (presents.DOAnchorPos (presentsHidePos, outTime + Random.Range (-ratio, ratio)).SetEase (Ease.InBack));
		// Order matters: the container is hidden, input is allowed again, and only then does the
		// caller's callback run.
		sequence.AppendCallback (() => container.SetActive (false));
		sequence.AppendCallback (UiManager.AllowInteraction);
		sequence.AppendCallback (callback);
	}

	private void CloseSettingsScreen ()
	{
		// Settings is left first, so the state is back at MENU before the slide-out begins.
		if (GameStateManager.gameState == GameStateManager.GameState.SETTINGS)
			GameStateManager.SwitchState (GameStateManager.GameState.MENU);
	}
	#region				Buttons Action

	public void VersusButtonAction ()
	{
		CloseSettingsScreen ();
		Hide (() => { 
			GameStateManager.SwitchState (GameStateManager.GameState.INITVERSUS);
		});
	}

	public void SuperButtonAction ()
	{
		CloseSettingsScreen ();
		Hide (() => {
			GameStateManager.SwitchState (GameStateManager.GameState.INITTIMEATTACK);
		});
	}

	public void CreditsButtonAction ()
	{	
		// CREDITS toggles with MENU; coming from SETTINGS also clears the settings button's
		// activated look because that screen closes. In any other state the press does nothing.
		switch (GameStateManager.gameState) {
		case GameStateManager.GameState.CREDITS:
			GameStateManager.SwitchState (GameStateManager.GameState.MENU);
			break;
		case GameStateManager.GameState.MENU:
			GameStateManager.SwitchState (GameStateManager.GameState.CREDITS);
			break;
		case GameStateManager.GameState.SETTINGS:
			GameStateManager.SwitchState (GameStateManager.GameState.CREDITS);
			settingsButton.Reinit ();
			break;
		}
	}

	public void SettingsButtonAction ()
	{
		// Mirror of CreditsButtonAction, with settings and credits swapped.
		switch (GameStateManager.gameState) {
		case GameStateManager.GameState.SETTINGS:
			GameStateManager.SwitchState (GameStateManager.GameState.MENU);
			break;
		case GameStateManager.GameState.MENU:
			GameStateManager.SwitchState (GameStateManager.GameState.SETTINGS);
			break;
		case GameStateManager.GameState.CREDITS:
			GameStateManager.SwitchState (GameStateManager.GameState.SETTINGS);
			creditsButton.Reinit ();
			break;
		}
	}
	#endregion
}
