/*
 * Shows a floating "+N" text each time a time-attack score change adds points, restarting the
 * animation on every new addition; changes of zero or fewer points are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public partial class TimeAttackScoreFeedbackDef : MonoBehaviour
{
	private RectTransform mRectTransform;
	private Text mText;
	private Vector2 startPos;

	#region Events
	void OnEnable ()
	{
		TimeAttackManager.onScoreChanged += HandleScoreChanged;
	}

	void OnDisable ()
	{
		TimeAttackManager.onScoreChanged -= HandleScoreChanged;
	}
	#endregion

	void Awake ()
	{
		mRectTransform = GetComponent<RectTransform> ();
		mText = GetComponent<Text> ();
	}

	void Start ()
	{
		// The start position is read in Start and the text is hidden, so every popup begins from
		// the scene position.
		startPos = mRectTransform.anchoredPosition;
		Hide ();
	}

	private void HandleScoreChanged (int totalPoints, int addedPoints, int playerId)
	{
		if (addedPoints > 0) {
			Display (addedPoints);
		}
	}

	private void Display (int addedPoints)
	{
		// Killing both tweens lets a quick second score restart from startPos instead of competing
		// with the old float.
		mRectTransform.DOKill ();
		mText.DOKill ();
		mText.text = "+" + addedPoints;
		mText.enabled = true;
		mRectTransform.anchoredPosition = startPos;
		Color color = mText.color;
		color.a = 1f;
		mText.color = color;
		// The same colour with alpha 0 becomes the fade target.
		color.a = 0f;

		// Rises and fades out, then hides.
		mRectTransform.DOAnchorPos (startPos + new Vector2 (0f, 40f), 1.2f).SetEase (Ease.OutCubic);
		// OnComplete runs only when the fade finishes; a fade killed by a new Display leaves the
		// text visible for that new popup.
		mText.DOColor (color, 1.2f).OnComplete (Hide);
	}

	private void Hide ()
	{
		mText.enabled = false;
	}
}
