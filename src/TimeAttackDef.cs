/*
 * Time-attack HUD: a timer text refreshed every frame from TimeAttackManager, and the score drawn
 * as centred digit images, each digit flashing the scorer's colour before fading back. The
 * container is shown on INITTIMEATTACK and hidden on MENU, and pause events toggle the timer and
 * digit tweens.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public partial class TimeAttackDef : MonoBehaviour
{
	public List<Sprite> numbers = new List<Sprite> ();
	public float scoreDisplayTime = 0.45f;
	public float scoreFadeOutTime = 1.2f;
	public List<Image> scoreNumbers = new List<Image> ();

	// cache
	private Transform mTransform;
	private GameObject container;
	private Transform containerT;
	// start
	private Text timer;

	private float numberWidth;
	private TimeAttackManager timeAttackManager;

	#region Events
	void OnEnable ()
	{
		TimeAttackManager.onScoreChanged += HandleScoreChanged;
		TimeManager.onToggledPause += HandlePause;
		GameStateManager.onStateChanged += HandleStateChanged;
	}

	void OnDisable ()
	{
		TimeAttackManager.onScoreChanged -= HandleScoreChanged;
		TimeManager.onToggledPause -= HandlePause;
		GameStateManager.onStateChanged -= HandleStateChanged;
	}
	#endregion

	#region Unity methods

	void Awake ()
	{
		// cache
		mTransform = transform;
		containerT = mTransform.GetChild (0);
		container = containerT.gameObject;
		timer = containerT.GetChild (0).GetComponent<Text> ();

		// Every digit is spaced by the first image's width.
		numberWidth = scoreNumbers [0].rectTransform.rect.width;
		timeAttackManager = Managers.GameManagers.GetComponent<TimeAttackManager> ();
	}

	void Update ()
	{
		timer.text = timeAttackManager.GetTimeLeft ().ToString ();
	}

	#endregion

	#region Callback handlers

	private void HandleScoreChanged (int nScore, int addedPoints, int playerId)
	{
		string strTab = nScore.ToString ();
		int strLength = strTab.Length;
		// Same clamp as SpriteBasedNumberDef: more than four digits shows as 9999.
		if (strLength > 4) {
			strLength = 4;
			strTab = "9999";
		}
		for (int i = 0; i < scoreNumbers.Count; i++) {
			if (i >= strLength) {
				scoreNumbers [i].enabled = false;
				continue;
			}
			float offsetX = -numberWidth / 2 * (strLength - 1) + numberWidth * i;
			RectTransform numberRectT = scoreNumbers [i].rectTransform;
			Vector2 temp = numberRectT.anchoredPosition;
			temp.x = offsetX;
			numberRectT.anchoredPosition = temp;
			int n = int.Parse (strTab [i].ToString ());

			// A zero score is a single digit, so only slot 0 is set, without the colour flash.
			if (nScore == 0) {
				DisplayScore (0, 0);
			} else {
				// Every digit flashes, not only the ones that changed.
				DisplayScoreAnim (i, n, playerId);
			}
		}
	}

	private void HandleStateChanged (GameStateManager.GameState enteredState, GameStateManager.GameState prevState)
	{
		switch (enteredState) {
		case GameStateManager.GameState.INITTIMEATTACK:
			SwitchDisplay (true);
			break;
		case GameStateManager.GameState.MENU:
			SwitchDisplay (false);
			break;
		}
	}

	private void HandlePause (bool isPause)
	{
		// Toggles instead of reading isPause, so it stays in step only while pause and resume
		// events alternate.
		timer.DOTogglePause ();
		for (int i = 0; i < scoreNumbers.Count; i++) {
			scoreNumbers [i].DOTogglePause ();
		}
	}
	#endregion
	#region Private methods

	private void SwitchDisplay (bool isDisplayed)
	{
		container.SetActive (isDisplayed);
	}

	private void DisplayScore (int scoreImageIndex, int n)
	{
		scoreNumbers [scoreImageIndex].enabled = true;
		// Completing the running fade, rather than just stopping it, puts the colour back at rest,
		// so DisplayScoreAnim reads the true rest colour and not a half-faded tint.
		scoreNumbers [scoreImageIndex].DOKill (true);
		scoreNumbers [scoreImageIndex].sprite = numbers [n];
	}

	private void DisplayScoreAnim (int scoreImageIndex, int n, int playerId)
	{
		DisplayScore (scoreImageIndex, n);
		Image scoreImage = scoreNumbers [scoreImageIndex];
		Color restColor = scoreImage.color;
		// Tinted in the scorer's colour, as GoalExplosionDef maps them, then faded back.
		scoreImage.color = playerId == 0 ? ColorManager.red : ColorManager.blue;
		// Holds the tint for scoreDisplayTime, then fades back over scoreFadeOutTime: 0.45 and 1.2
		// seconds by default.
		scoreImage.DOColor (restColor, scoreFadeOutTime).SetDelay (scoreDisplayTime);
	}
	#endregion
}
