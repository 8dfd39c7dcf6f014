/*
 * Shows one player's speech bubble: a randomly flipped background with three or four pictos
 * popping in one after another, hidden after a slightly randomized time. Display is started by a
 * debug key, by an insult while in the menu, by a coin flip start, and after a random delay when
 * the other player scores or wins the coin toss. Display first kills every pending picto spawn and
 * hide action held in the TimeManager handles, so a new bubble replaces one still showing. Hide
 * plays the hide animation and, after bubbleHideTime, disables the sprite and both picto
 * containers.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class BubbleDef : MonoBehaviour {

	[Header("Objets Spwanés")]
	[Header("Effets Stylistiques")]
	private List<PictoDef> currentPictos = new List<PictoDef>();

	[Header("Timing")]
	TimeManager.Action hide = new TimeManager.Action();
	TimeManager.Action hideOut = new TimeManager.Action();
	/// <summary>
	/// Minimum and maximum, in seconds, of the random delay before reacting to the other player
	/// winning the coin toss.
	/// </summary>
	public Vector2 onCoinFlipResultDelay;
	List<TimeManager.Action> pictoSpawns = new List<TimeManager.Action>();
	public float pictoSpawnStartDelay = 0.6f;
	public float pictoSpawnDelay = 0.2f;
	public float bubbleDisplayedTime = 1.15f;
	public float bubbleDisplayedTimeRandomFactor = 0.05f;
	public float bubbleHideTime = 0.75f;
	public float bubbleAnimSpeedFactor = 1f;
	public float onGoalDelayMax = 0.1f;
	public float onCoinFlipDelayMax = 0.35f;

	[Header("Sprite Picto")]
	public List<Sprite> pictoSprites = new List<Sprite>();

	[Space(10)]
	[Header("Elements Référencés")]
	private Transform mTransform;
	private Transform threePictosTransform;
	private Transform fourPictosTransform;
	private Transform bgTransform;
	private Animator mAnimator;
	private SpriteRenderer mSpriteR;
	private int mPlayerId;

	[Header("Debug")]
	public KeyCode mKeycode;

	//Event Subscription
	void OnEnable () {
		BallManager.onGoal += HandleGoal;
		CoinDef.onCoinFlipStarted += HandleCoinFlipStarted;
		CoinDef.onCoinLanded += HandleCoinLanded;
		TimeManager.onToggledPause += HandleToggledPause;
		// Needs a parent carrying a PlayerController, which also supplies mPlayerId in Awake.
		this.transform.parent.GetComponent<PlayerController>().onInsult += HandleInsult;
	}
	void OnDisable () {
		BallManager.onGoal -= HandleGoal;
		CoinDef.onCoinFlipStarted -= HandleCoinFlipStarted;
		CoinDef.onCoinLanded -= HandleCoinLanded;
		TimeManager.onToggledPause -= HandleToggledPause;
		this.transform.parent.GetComponent<PlayerController>().onInsult -= HandleInsult;

	}
	//Subscription END


	void Awake () {
		mTransform = this.transform;
		// Child order is fixed: 0 is the three-picto container, 1 the four-picto one, and 2 the
		// background holding the animator and sprite.
		threePictosTransform = mTransform.GetChild (0);
		fourPictosTransform = mTransform.GetChild (1);
		bgTransform = mTransform.GetChild (2);
		mAnimator = bgTransform.GetComponent<Animator> ();
		mSpriteR = bgTransform.GetComponent<SpriteRenderer> ();
		mPlayerId = mTransform.parent.GetComponent<PlayerController>().playerId;
	}

	void Update () {
		if (Input.GetKeyUp (mKeycode)) {
			Display ();
		}
	}

	public void Display () {

		//Choose either X or/and Y axis flip
		int flipX = Random.value > 0.5f ? -1 : 1;
		int flipY = Random.value > 0.5f ? -1 : 1;
		// Each axis flips independently with a 50% chance, giving four possible bubble
		// orientations.
		bgTransform.localScale = new Vector3 (flipX, flipY, 1);

		//Cleaning
		for (int i = 0; i < pictoSpawns.Count; i++) {
			pictoSpawns [i].Kill (false);
		}
		hide.Kill (false);
		hideOut.Kill (false);
		HidePictos ();
		// HideOut turns off both containers, so only the one picked below ends up visible.
		HideOut ();

		//Logic
		mAnimator.speed = bubbleAnimSpeedFactor;
		mSpriteR.enabled = true;
		// Both triggers are cleared so none left queued from an earlier call fires alongside this
		// Display.
		mAnimator.ResetTrigger ("Hide");
		mAnimator.ResetTrigger ("Display");
		mAnimator.SetTrigger ("Display");
		Transform pictoContainer = Random.value > 0.5f ? threePictosTransform : fourPictosTransform;
		pictoContainer.gameObject.SetActive (true);

		//Choose different sprites to display
		List<Sprite> choosenSprites = new List<Sprite> (pictoSprites);
		currentPictos.Clear ();
		pictoSpawns.Clear ();
		for (int i = 0; i < pictoContainer.childCount; i++) {
			int rndSpritePick = Random.Range (0, choosenSprites.Count);
			Sprite pickedSprite = choosenSprites [rndSpritePick];
			choosenSprites.RemoveAt (rndSpritePick);
			currentPictos.Add (pictoContainer.GetChild (i).GetComponent<PictoDef> ());
			// Copied because the lambda would otherwise capture the shared loop variable and see
			// its final value.
			int cachedIndex = i;

			//Spawn each picto with a delay
			pictoSpawns.Add(TimeManager.DelayedAction (pictoSpawnStartDelay + pictoSpawnDelay * i, () => {
				currentPictos [cachedIndex].Display (pickedSprite);
			}));
		}

		//Compute randomized display time
		float randomFactor = ((Random.value * 2f) - 1f) * bubbleDisplayedTimeRandomFactor * bubbleDisplayedTime;
		float actualDisplayTime = bubbleDisplayedTime + randomFactor;

		//Schedule to hide bubble at the end of the displaytime
		hide = TimeManager.DelayedAction (pictoSpawnStartDelay + actualDisplayTime, () => { Hide (); });
	}

	public void Hide () {
		mAnimator.ResetTrigger ("Hide");
		mAnimator.ResetTrigger ("Display");
		mAnimator.SetTrigger ("Hide");
		HidePictos ();
		// Stored so a Display during the hide animation can cancel the delayed HideOut.
		hideOut = TimeManager.DelayedAction (bubbleHideTime, () => {
			HideOut ();
		});
	}

	void HidePictos () {
		for (int i = 0; i < currentPictos.Count; i++) {
			currentPictos [i].Hide ();
		}
	}

	void HideOut () {
		mSpriteR.enabled = false;
		threePictosTransform.gameObject.SetActive (false);
		fourPictosTransform.gameObject.SetActive (false);
	}


	//////////////////////////\\\\\\\\\\\\\\\\\\\\\\\\\\\
	///////////////////////////	\\\\\\\\\\\\\\\\\\\\\\\\\
	//////////////////////////////	\\\\\\\\\\\\\\\\\\\\\\\\\
	//////////////////////////////// EVENT HANDLING \\\\\\\\\
	//////////////////////////////	//////////////////////\\\
	///////////////////////////	///////////////////////////\\\
	//////////////////////////\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\

	void HandleInsult () {
		if (GameStateManager.gameState == GameStateManager.GameState.MENU) {
			//Random display Game Parody
			Display ();
		}
	}

	void HandleGoal (int playerToScore, float ballPosY, float ballSpeed, int superHitLevel) {
		// Reacts only when the other player scored, after a random 0 to onGoalDelayMax seconds.
		if (playerToScore != mPlayerId) {
			float actualDelay = Random.value * onGoalDelayMax;
			TimeManager.DelayedAction (actualDelay, () => {
				Display ();
			});
		}
	}
	void HandleToggledPause (bool isPause) {
		// Stops the bubble animation while paused and resumes it on unpause.
		mAnimator.enabled = !isPause;
	}

	void HandleCoinFlipStarted () {
		// Reacts to every coin flip start, after a random 0 to onCoinFlipDelayMax seconds.
		float actualDelay = Random.value * onCoinFlipDelayMax;
		TimeManager.DelayedAction (actualDelay, () => {
			Display ();
		});
	}

	void HandleCoinLanded (int playerId) {
		if (playerId != mPlayerId) {
			float actualDelay = Random.Range (onCoinFlipResultDelay.x, onCoinFlipResultDelay.y);
			TimeManager.DelayedAction (actualDelay, () => {
				Display ();
			});
		}
	}

}
