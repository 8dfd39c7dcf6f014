/*
 * Slides the credits panel in when the game state enters CREDITS and out when it leaves it. Awake
 * records each left and right element's anchored position as its shown spot, and the same position
 * 720 units higher as its hidden spot. Both animations are DOTween sequences with slightly
 * randomized durations that block UI interaction until they finish. Hide also deactivates the
 * container at the end. The public methods open external pages from buttons.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class CreditsDef : MonoBehaviour {

	private GameObject container;
	private Transform containerT;

	[Space(10)]
	[Header("Animation")]

	public float inTime = 1f;
	/// <summary>
	/// Fraction of the base time used as noise: 1 and 0.05 give each tween 0.95 to 1.05 s before
	/// its per-element multiplier.
	/// </summary>
	public float inTimeRandomRatio = 0.05f;
	public float outTime = 1f;
	public float outTimeRandomRatio = 0.05f;

	[Space(10)]
	[Header("Elements Référencés")]

	private Transform leftSide;
	private Transform rightSide;

	private List<RectTransform> leftElements = new List<RectTransform>();
	private List<RectTransform> rightElements = new List<RectTransform>();

	private List<Vector2> leftShowPos = new List<Vector2>();
	private List<Vector2> rightShowPos = new List<Vector2>();
	private List<Vector2> leftHidePos = new List<Vector2>();
	private List<Vector2> rightHidePos = new List<Vector2>();

	//Event Subscription
	void OnEnable () {
		GameStateManager.onStateChanged += HandleStateChanged;
	}

	void OnDisable () {
		GameStateManager.onStateChanged -= HandleStateChanged;
	}
	//Subscription END

	void Awake () {
		// Hierarchy is fixed: the first child is the container, and its children 0 and 1 are the
		// left and right columns.
		container = transform.GetChild (0).gameObject;
		containerT = container.transform;
		leftSide = containerT.GetChild (0);
		rightSide = containerT.GetChild (1);

		for (int i = 0; i < leftSide.childCount; i++) {
			leftElements.Add (leftSide.GetChild (i).GetComponent<RectTransform> ());
			Vector2 pos = leftElements [i].anchoredPosition;
			leftShowPos.Add (pos);
			pos.y += 720f;
			leftHidePos.Add (pos);
		}
		for (int i = 0; i < rightSide.childCount; i++) {
			rightElements.Add (rightSide.GetChild (i).GetComponent<RectTransform> ());
			Vector2 pos = rightElements [i].anchoredPosition;
			rightShowPos.Add (pos);
			pos.y += 720f;
			rightHidePos.Add (pos);
		}
	}

	void HandleStateChanged (GameStateManager.GameState enteredState, GameStateManager.GameState prevState) {

		switch (enteredState) {
		case GameStateManager.GameState.CREDITS:

			Display ();

			break;
		}

		// Checked apart from the switch, so any change away from CREDITS hides the panel.
		if (prevState == GameStateManager.GameState.CREDITS) {

			Hide ();

		}
	}

	void Display () {

		container.SetActive (true);

		for (int i = 0; i < leftElements.Count; i++) {
			// Each element snaps to its hidden spot first, so the slide always starts from above.
			leftElements [i].anchoredPosition = leftHidePos [i];
		}
		for (int i = 0; i < rightElements.Count; i++) {
			rightElements [i].anchoredPosition = rightHidePos [i];
		}

		float noiseTime = inTime * inTimeRandomRatio;
		UiManager.PreventInteraction ();
		Sequence s = DOTween.Sequence ();
		// Every tween is joined to the first, so all elements start together. Each column's first
		// element takes 0.35 of the noisy time (about 0.33 to 0.37 s with the defaults) and the
		// others take 0.65; interaction returns only after the longest tween ends.
		s.Append (leftElements[0].DOAnchorPos(leftShowPos[0], (inTime + Random.Range(-noiseTime, noiseTime)) * 0.35f).SetEase(Ease.OutBack));
		s.Join (rightElements[0].DOAnchorPos(rightShowPos[0], (inTime + Random.Range(-noiseTime, noiseTime)) * 0.35f).SetEase(Ease.OutBack));
		for (int i = 1; i < leftElements.Count; i++) {
			s.Join (leftElements[i].DOAnchorPos(leftShowPos[i], (inTime + Random.Range(-noiseTime, noiseTime)) * 0.65f).SetEase(Ease.OutBack));
		}
		for (int i = 1; i < rightElements.Count; i++) {
			s.Join (rightElements[i].DOAnchorPos(rightShowPos[i], (inTime + Random.Range(-noiseTime, noiseTime)) * 0.65f).SetEase(Ease.OutBack));
		}
		s.AppendCallback (UiManager.AllowInteraction);
	}

	void Hide () {

		UiManager.PreventInteraction ();
		
		float noiseTime = outTime * outTimeRandomRatio;

		Sequence s = DOTween.Sequence ();
		// Reverse order: elements from index 1 leave together over 0.65 of the time, then each
		// column's first element follows over 0.35. The left column needs at least two elements
		// and the right column at least one.
		s.Append (leftElements[1].DOAnchorPos(leftHidePos[1], (outTime + Random.Range(-noiseTime, noiseTime)) * 0.65f).SetEase(Ease.InBack));
		for (int i = 2; i < leftElements.Count; i++) {
			s.Join (leftElements[i].DOAnchorPos(leftHidePos[i], (outTime + Random.Range(-noiseTime, noiseTime)) * 0.65f).SetEase(Ease.InBack));
		}
		for (int i = 1; i < rightElements.Count; i++) {
			s.Join (rightElements[i].DOAnchorPos(rightHidePos[i], (outTime + Random.Range(-noiseTime, noiseTime)) * 0.65f).SetEase(Ease.InBack));
		}
		s.Append (leftElements[0].DOAnchorPos(leftHidePos[0], (outTime + Random.Range(-noiseTime, noiseTime)) * 0.35f).SetEase(Ease.InBack));
		s.Join (rightElements[0].DOAnchorPos(rightHidePos[0], (outTime + Random.Range(-noiseTime, noiseTime)) * 0.35f).SetEase(Ease.InBack));

		// Interaction is restored before the container is deactivated.
		s.AppendCallback (UiManager.AllowInteraction);

		s.AppendCallback (() => { container.SetActive (false); });
	}

	/// <summary>
	/// Each button handler opens a fixed external page in the system browser through
	/// Application.OpenURL.
	/// </summary>
	public void QuavolinButtonAction () {
		Application.OpenURL ("https://twitter.com/ExampleArtistOne");
	}
	public void JaldatiaButtonAction () {
		Application.OpenURL ("https://twitter.com/ExampleArtistTwo");
	}
	public void GarnemexButtonAction () {
		Application.OpenURL ("https://twitter.com/ExampleArtistThree");
	}
	public void TwitterButtonAction () {
		Application.OpenURL ("https://twitter.com/ExampleStudio");
	}
	public void FacebookButtonAction () {
		Application.OpenURL ("https://www.facebook.com/ExampleStudio");
	}
	public void PatreonButtonAction () {
		Application.OpenURL ("https://www.patreon.com/");
	}
	public void BandcampButtonAction () {
		Application.OpenURL ("http://music.example");
	}


}
