/*
 * Drives the pause overlay. Pausing, from the button or when the app is suspended during PLAY,
 * stops game time, slides the resume and menu panels to anchored zero, and switches the state to
 * SETTINGS. Resume switches to PLAY; HandleGameStateChanged sees PLAY following SETTINGS, slides
 * the panels back and unpauses. The menu button switches to INITMENU, hides the panels, unpauses
 * and fades the music out. The pause button is only visible while the ball is spawning or serving.
 */
using UnityEngine;
using DG.Tweening;

public class PauseScreenDef : MonoBehaviour {
	UnityEngine.GameObject container;
	Transform containerT;

	RectTransform resume;
	RectTransform menu;

	public float inTime = 1f;
	public float inTimeRandomRatio = 0.05f;
	public float outTime = 1f;
	public float outTimeRandomRatio = 0.05f;

	/// <summary>
	/// Offscreen anchored positions as laid out in the editor. They are read once in Awake, before
	/// any tween moves the panels.
	/// </summary>
	Vector2 resumeHidePos;
	Vector2 menuHidePos;

	Sequence hideSeq;

	ButtonDef resumeButton;
	ButtonDef menuButton;

	public ButtonDef pauseButton;
	GameObject pauseButtonContainer;

	void OnEnable () {
		BallManager.onStateChanged += HandleBallStateChanged;
		GameStateManager.onStateChanged += HandleGameStateChanged;
	}

	void OnDisable () {
		BallManager.onStateChanged -= HandleBallStateChanged;
		GameStateManager.onStateChanged -= HandleGameStateChanged;
	}

	void Awake () {
		container = transform.GetChild(0).gameObject;
		containerT = container.transform;

		resume = containerT.GetChild(0).GetComponent<RectTransform>();
		menu = containerT.GetChild(1).GetComponent<RectTransform>();
		resumeButton = resume.GetChild(0).GetComponent<ButtonDef>();
		menuButton = menu.GetChild(0).GetComponent<ButtonDef>();

		pauseButtonContainer = pauseButton.transform.parent.gameObject;

		// Must run before the first Display, because Display snaps the panels to these saved
		// positions before tweening them in.
		SaveHidePos();
	}

	void HandleGameStateChanged (GameStateManager.GameState enteredState, GameStateManager.GameState prevState) {
		switch (enteredState) {
		case GameStateManager.GameState.PLAY:
			if (prevState == GameStateManager.GameState.SETTINGS) {
				pauseButton.Reinit();

				Hide(delegate() {
					TimeManager.Pause(false);
				});
			}
			break;
		}
	}
	
	void HandleBallStateChanged (BallManager.BallState nState, BallManager.BallState oState, int playerId) {
		// Hidden for every ball state by default; only SPAWN and SERVE turn it back on.
		pauseButtonContainer.SetActive(false);
		
		switch(nState) {
		case BallManager.BallState.SPAWN:
			pauseButtonContainer.SetActive(true);
			break;
		case BallManager.BallState.SERVE:
			pauseButtonContainer.SetActive(true);
			break;
		}
	}
	
	void SaveHidePos () {
		resumeHidePos = resume.anchoredPosition;
		menuHidePos = menu.anchoredPosition;
	}

	void Display () {
		// A hide still running must not go on to close the panel and resume time.
		hideSeq.Kill();
		container.SetActive(true);

		resumeButton.Reinit();
		menuButton.Reinit();

		resume.anchoredPosition = resumeHidePos;
		menu.anchoredPosition = menuHidePos;

		// For example, inTime 1 and ratio 0.05 give randRange 0.05, so each panel takes between
		// 0.95 and 1.05 s and the two land slightly apart.
		float randRange = inTime * inTimeRandomRatio;

		// Input stays blocked until both joined tweens finish. Neither this sequence nor the one
		// in Hide is in TimeManager's list, so both animate while the game is paused.
		UiManager.PreventInteraction();
		Sequence seq = DOTween.Sequence();
		seq.Append(resume.DOAnchorPos(Vector2.zero, inTime + Random.Range(-randRange, randRange), false).SetEase(Ease.OutBounce));
		seq.Join(menu.DOAnchorPos(Vector2.zero, inTime + Random.Range(-randRange, randRange), false).SetEase(Ease.OutBounce));
		seq.AppendCallback(UiManager.AllowInteraction);
	}

	void Hide (TweenCallback callback) {
		UiManager.PreventInteraction();

		float randRange = outTime * outTimeRandomRatio;

		Sequence seq = DOTween.Sequence();
		hideSeq = seq;
		seq.Append(resume.DOAnchorPos(resumeHidePos, outTime + Random.Range(-randRange, randRange), false).SetEase(Ease.InBounce));
		seq.Join(menu.DOAnchorPos(menuHidePos, outTime + Random.Range(-randRange, randRange), false).SetEase(Ease.InBounce));
		seq.AppendCallback(UiManager.AllowInteraction);
		// Order on finish: interaction is re-enabled, the container is deactivated, then the
		// caller's callback runs, for example the unpause.
		seq.AppendCallback(delegate() {
			container.SetActive(false);
		});
		seq.AppendCallback(callback);
	}
	
	void Pause () {
		TimeManager.Pause(true);
		Display();
		// Entering SETTINGS is what later lets a switch to PLAY run the hide and unpause in
		// HandleGameStateChanged.
		GameStateManager.SwitchState(GameStateManager.GameState.SETTINGS);
	}

	void OnApplicationPause(bool pauseStatus) {
		//Pause on inactive app
		if (pauseStatus && GameStateManager.gameState == GameStateManager.GameState.PLAY) Pause();
	}
	
	public void PauseButtonAction () {
		Pause();
	}

	public void ResumeButtonAction () {
		GameStateManager.SwitchState(GameStateManager.GameState.PLAY);
	}

	public void MenuButtonAction () {
		pauseButton.Reinit();
		pauseButtonContainer.SetActive(false);
		// The next state is INITMENU rather than PLAY, so the PLAY handler never runs here; this
		// method starts the hide and unpause itself.
		GameStateManager.SwitchState(GameStateManager.GameState.INITMENU);
		Hide(delegate() {
			TimeManager.Pause(false);
		});

		// StopMusic(true) fades the music to zero over one second before stopping it.
		SoundManager sm = Managers.SoundManagers.GetComponent<SoundManager>();
		sm.StopMusic(true);
	}
}
