/*
 * Drives the ball's visuals from game events, leaving movement to BallManager. OnEnable subscribes
 * to ball, pause, background and match events, and each handler turns them into sprite, animator,
 * tween and particle changes. Tuning values such as the serve angle factor, charge time and spawn
 * time are read through the BallManager fetched in Awake. Ball states start or stop speedlines and
 * trails, and a serve shows a swinging arrow. Super hits above level one run a charge of flash,
 * implosion and shrinking circle before a delayed action shows the super trail; that action is
 * stored so later hides can cancel it.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class BallDef : MonoBehaviour {

	[Space(10)][Header("Assets Référencés")]
	private Transform mTransform;
	private SpriteRenderer mSpriteRenderer;
	private Animator mAnimator;
	private BallManager ballManager;

	private bool isTrail;

	public Transform serveArrow;
	public ParticleSystem ballSpark;
	public ParticleSystem ballTrail;
	public ParticleSystem ballImplosion;
	public ParticleSystem ballSuperTrail;
	public ParticleSystem ballSuperTrailDirt;
	public BallSpeedlineDef ballSpeedlineDef;
	public Transform ballCircle;
	private Vector3 ballCircleInitScale;
	private Tweener ballFlashTween;

	private List<Transform> ballTrailElements = new List<Transform>();
	private List<Vector2> ballPositions = new List<Vector2> ();
	private List<SpriteRenderer> serveArrowSrs = new List<SpriteRenderer> ();

	[Space(10)]
	[Header("Timing")]
	public float flashTime = 0.05f;
	public int latencyPerBall = 2;
	public int baseSuperHitParticleCount = 24;
	public int baseWallHitParticleCount = 12;

	[Space(10)]
	[Header("Variables")]
	public float smallShakeStrenght = 0.035f;
	public float mediumShakeStrenght = 0.6f;
	public float BigShakeStrenght = 0.95f;

	/// <summary>
	/// Handle to the pending ShowSuperTrail call scheduled by HandleSuperHit; HideSuperTrail kills
	/// it, so a charge interrupted by a new hit, serve or out does not show a super trail
	/// afterwards.
	/// </summary>
	TimeManager.Action superTrailDelayedAction = new TimeManager.Action();
	//Event Subscription
	void OnEnable () {
		BallManager.onStateChanged += HandleBallState;
		BallManager.onSuperHit += HandleSuperHit;
		BallManager.onNormalHit += HandleHit;
		BallManager.onServeHit += HandleServeHit;
		BallManager.onWallHit += HandleWallHit;
		TimeManager.onToggledPause += HandlePause;
		BackgroundManager.onBgChanged += HandleBgChanged;
		MatchManager.onStateChanged += HandleStateChanged;
	}
	/// <summary>
	/// Removes exactly the handlers added in OnEnable, so a disabled ball stops reacting to the
	/// static events.
	/// </summary>
	void OnDisable () {
		BallManager.onStateChanged -= HandleBallState;
		BallManager.onSuperHit -= HandleSuperHit;
		BallManager.onNormalHit -= HandleHit;
		BallManager.onServeHit -= HandleServeHit;
		BallManager.onWallHit -= HandleWallHit;
		TimeManager.onToggledPause -= HandlePause;
		BackgroundManager.onBgChanged -= HandleBgChanged;
		MatchManager.onStateChanged -= HandleStateChanged;
	}
	//Subscription END

	void Awake () {
		mTransform = this.transform;
		// Expects the ball sprite on the second child; colour, flash, flip and hiding all act on
		// this renderer, not on the root.
		mSpriteRenderer = mTransform.GetChild(1).GetComponent<SpriteRenderer> ();
		mAnimator = mTransform.GetComponent<Animator> ();
		// The trail starts white until a super hit recolours it for the hitting player.
		ChangeTrailColor (Color.white);
		ballManager = Managers.GameManagers.GetComponent<BallManager> ();
		// Stored so every circle effect restarts from the authored size before scaling to
		// Vector3.one.
		ballCircleInitScale = ballCircle.localScale;
		serveArrowSrs.AddRange (serveArrow.GetComponentsInChildren<SpriteRenderer>());
	}

	void HandleStateChanged (MatchManager.MatchState nState, MatchManager.MatchState oState) {
		switch (nState) {
		case MatchManager.MatchState.RESULT:

			// After 0.7 s the super trail's playback speed drops to zero, leaving its particles
			// frozen on screen during the result; INIT or NULL restore speed 1 and clear it.
			TimeManager.DelayedAction (0.7f, () => { FreezeSuperTrail (); });

			HideServeArrow ();
			break;

		case MatchManager.MatchState.INIT:

			UnfreezeSuperTrail ();
			CleanSuperTrail ();

			break;

		case MatchManager.MatchState.NULL:

			UnfreezeSuperTrail ();
			CleanSuperTrail ();
			HideServeArrow ();

			break;
		}

	}

	void CleanSuperTrail () {
		ballSuperTrail.Clear ();
		ballSuperTrailDirt.Clear ();
	}

	/// <summary>
	/// Zero playback speed holds the particles in place without clearing or stopping the systems.
	/// </summary>
	void FreezeSuperTrail () {
		ballSuperTrail.playbackSpeed = 0f;
		ballSuperTrailDirt.playbackSpeed = 0f;
	}

	void UnfreezeSuperTrail () {
		ballSuperTrail.playbackSpeed = 1;
		ballSuperTrailDirt.playbackSpeed = 1;
	}

	void InitServeArrow (int playerId) {
		DisplayServeArrow ();

		// Unsigned angle in degrees (0 to 180) between the ball velocity and +x, scaled by the
		// manager's factor. With 30° and factor 1, player 0's arrow starts at z = -30 and swings
		// to +30.
		float indicatorAngle = Vector2.Angle (ballManager.GetBallSpeed(),new Vector2 (1, 0)) * ballManager.serveAnglefactor;

		Vector3 computedEuler = new Vector3 (0, 0, indicatorAngle);
		// For player 1 the angle is negated and turned 180° so the swing centres on the left: 30°
		// gives a target z of 150 and a start of -150 (210), and RotateMode.Fast takes the short
		// way through 180.
		if (playerId == 1) {
			computedEuler = -computedEuler;
			computedEuler.z += 180;
		}

		serveArrow.eulerAngles = -computedEuler;

		// Loops forever between the two mirrored angles; HideServeArrow stops it with DOKill.
		serveArrow.DORotate (computedEuler, ballManager.serveRotTimer, RotateMode.Fast).SetLoops (-1, LoopType.Yoyo);
	}

	void DisplayServeArrow () {
		for (int i = 0; i < serveArrowSrs.Count; i++) {
			serveArrowSrs [i].enabled = true;
		}
	}
	void HideServeArrow () {
		serveArrow.DOKill (false);

		for (int i = 0; i < serveArrowSrs.Count; i++) {
			serveArrowSrs [i].enabled = false;
		}
	}

	void ChangeBallColor (Color color) {
		mSpriteRenderer.color = color;
	}
	void ChangeTrailColor (Color color) {
		ballTrail.startColor = color;
	}

	//Event Subscription
	void HandleBgChanged (BackgroundManager.Background nBg) {
		// The super trail takes the new background colour but keeps its current alpha, while the
		// dirt takes the colour with its own alpha.
		float alpha = ballSuperTrail.startColor.a;
		Color tempCol = nBg.digColor;
		tempCol.a = alpha;
		ballSuperTrail.startColor = tempCol;
		ballSuperTrailDirt.startColor = nBg.digColor;
	}
	void HandleWallHit (float ballSpeed) {
		ballSpark.Emit(baseWallHitParticleCount);
	}
	void HandleServeHit (int currentPlayer) {
		HideServeArrow ();
	}
	/// <summary>
	/// The tweens are toggled, not set, so this expects pause and unpause to arrive in turn.
	/// Particle systems pause only if playing and resume only if paused, so systems that had
	/// already stopped are not restarted.
	/// </summary>
	void HandlePause (bool isPause) {

		serveArrow.DOTogglePause ();
		ballCircle.DOTogglePause ();
		ballFlashTween.TogglePause ();
		mAnimator.enabled = !isPause;

		if (isPause) {
			if (ballSpark.isPlaying) {
				ballSpark.Pause ();
			}
			if (ballTrail.isPlaying) {
				ballTrail.Pause ();
			}
			if (ballImplosion.isPlaying) {
				ballImplosion.Pause ();
			}
			if (ballSuperTrail.isPlaying) {
				ballSuperTrail.Pause ();
			}
			if (ballSuperTrailDirt.isPlaying) {
				ballSuperTrailDirt.Pause ();
			}
		} else {
			if (ballSpark.isPaused) {
				ballSpark.Play ();
			}
			if (ballTrail.isPaused) {
				ballTrail.Play ();
			}
			if (ballImplosion.isPaused) {
				ballImplosion.Play ();
			}
			if (ballSuperTrail.isPaused) {
				ballSuperTrail.Play ();
			}
			if (ballSuperTrailDirt.isPaused) {
				ballSuperTrailDirt.Play ();
			}
		}
	}

	void HandleBallState (BallManager.BallState nState, BallManager.BallState oState, int playerToReceive) {
		// Re-enabled for every state, so SPAWN and OUT are the only states that leave the ball
		// hidden.
		mSpriteRenderer.enabled = true;
		switch (nState) {
		case BallManager.BallState.MOVE:

			ballSpeedlineDef.StartSpeedlines ();
			HideTrail ();
			HideSuperTrail ();
			mAnimator.SetTrigger ("Hit");
			break;
		case BallManager.BallState.SUPERMOVE:

			ballSpeedlineDef.StartSpeedlines();
			HideServeArrow ();
			mAnimator.SetTrigger ("SuperHit");
			ballSpark.Emit (baseSuperHitParticleCount);

			break;
		case BallManager.BallState.SPAWN:

			ballSpeedlineDef.StopSpeedlines ();
			// Hidden during the spawn implosion; DoSpawnOut shows it again once ballSpawnTime has
			// elapsed.
			mSpriteRenderer.enabled = false;
			DoSpawn ();

			break;
		case BallManager.BallState.OUT:
			
			ballSpeedlineDef.StopSpeedlines ();
			mSpriteRenderer.enabled = false;
			HideTrail ();
			HideSuperTrail ();
			mAnimator.SetTrigger ("Stop");
			break;
		case BallManager.BallState.SERVE:
			
			ballSpeedlineDef.StopSpeedlines ();
			// 1 - playerToReceive gives the serving player, which picks the arrow side and the
			// sprite facing.
			InitServeArrow (1 - playerToReceive);
			FlipBall (1 - playerToReceive);
			HideTrail ();
			HideSuperTrail ();
			mAnimator.SetTrigger ("Stop");
			break;
		}

	}

	void HandleSuperHit (int currentPlayer, int superHitLevel) {
		
		// Cancels any super trail still pending from an earlier charge before a new one may be
		// scheduled below.
		HideSuperTrail ();
		ShowTrail (superHitLevel);
		Color color;
		if (currentPlayer == 1) {
			color = ColorManager.blue;
		} else {
			color = ColorManager.red;
		}
		ChangeTrailColor (color);
		FlipBall (currentPlayer);

		// Levels 0 and 1 only get a short white flash. From level 2, the flash, implosion and
		// circle all last the charge time t in the hitter's colour, and the super trail starts
		// when t has elapsed.
		if (superHitLevel <= 1) {
			DoFlashEffect (flashTime, 0.1f, Color.white);
		} else {

			float t = ballManager.multiSuperHitChargeTime;
			DoFlashEffect (t, 0.25f, color);
			DoImplosionEffect (t, color);
			DoCircleEffect (t, color);
			superTrailDelayedAction = TimeManager.DelayedAction (t, () => {
				ShowSuperTrail (superHitLevel);
			});

		}
	}

	void DoImplosionEffect (float t, Color color) {
		ballImplosion.startColor = color;
		// Emission turns on after 0.01 s and off after t, so implosion particles spawn only during
		// that window.
		TimeManager.DelayedAction (0.01f, () => {
			ballImplosion.enableEmission = true;
		});
		TimeManager.DelayedAction (t, () => {
			ballImplosion.enableEmission = false;
		});
	}

	void DoCircleEffect (float t, Color color) {
		SpriteRenderer ballCircleSr = ballCircle.GetComponent<SpriteRenderer>();
		ballCircleSr.enabled = true;
		ballCircleSr.color = color;
		ballCircle.localScale = ballCircleInitScale;
		// Scales from the stored initial size to one over t, then hides the circle; because the
		// scale is reset first, a new call restarts from the same size.
		ballCircle.DOScale (Vector3.one, t).OnComplete (() => {
			ballCircleSr.enabled = false;
		});
	}
	void DoSpawn () {
		float t = ballManager.ballSpawnTime;
		DoImplosionEffect (t, Color.white);
		// DoSpawnOut runs when the implosion emission stops, showing the ball with a flash that
		// fades over 0.35 s.
		TimeManager.DelayedAction (t, () => {
			DoSpawnOut ();
		});
	}
	void DoSpawnOut () {
		mSpriteRenderer.enabled = true;
		DoFlashEffect (0, 0.35f, Color.white);
	}

	void DoFlashEffect (float flashTime, float fadeoutTime, Color color) {
		// The previous fade is killed first so two tweens never write _FlashAmount at once. The
		// flashTime parameter shadows the field: it is the hold at full flash before the fade from
		// 1 to 0 over fadeoutTime.
		ballFlashTween.Kill ();
		mSpriteRenderer.color = color;
		mSpriteRenderer.material.SetFloat ("_FlashAmount", 1);
		ballFlashTween = mSpriteRenderer.material.DOFloat (0, "_FlashAmount", fadeoutTime).SetDelay (flashTime);
	}

	void HandleHit (int currentPlayer) {
		// A normal hit emits 30% of the super hit count, rounded: 24 gives 7 sparks.
		ballSpark.Emit(Mathf.RoundToInt(baseSuperHitParticleCount * 0.3f));
		FlipBall (currentPlayer);
	}

	void HideSuperTrail () {
		ballSuperTrail.enableEmission = false;
		ballSuperTrailDirt.enableEmission = false;
		superTrailDelayedAction.Kill (false);
	}
	void ShowSuperTrail (int superHitLevel) {
		// Levels above 4 are clamped, and each level above 2 adds 20% of the base. Level 2 gives
		// size 0.325 and rate 60, level 3 gives 0.39 and 72, and level 4 gives 0.455 and 84.
		if (superHitLevel > 4) {
			superHitLevel = 4;
		}
		float size = 0.325f;
		float factor = 0.2f;
		int levelIndex = 2;
		ballSuperTrail.startSize = size + (size * (superHitLevel - levelIndex) * factor);

		float rate = 60;
		ballSuperTrailDirt.emissionRate = rate + (rate * (superHitLevel-levelIndex) * factor);
		ballSuperTrail.enableEmission = true;
		ballSuperTrailDirt.enableEmission = true;
	}

	void HideTrail () {
		ballTrail.enableEmission = false;
	}
	void ShowTrail (int superHitLevel) {
		// Same scheme with base 0.25 at level 1: level 1 gives 0.25, level 3 gives 0.35 and level
		// 4 gives 0.4, while level 0 would give 0.2.
		if (superHitLevel > 4) {
			superHitLevel = 4;
		}
		float size = 0.25f;
		float factor = 0.2f;
		int levelIndex = 1;
		ballTrail.startSize = size + (size * (superHitLevel-levelIndex) * factor);
		ballTrail.enableEmission = true;
	}

	void FixedUpdate () {
		if(TimeManager.isPaused) {
			return;
		}
		if (isTrail) {
			ballPositions.Add (mTransform.position);
			if (ballPositions.Count > 50) {
				ballPositions.RemoveAt (0);
			}
			MoveTrail ();
		}
	}

	void MoveTrail () {
		for(int i = 0; i < ballTrailElements.Count; i ++) {
			int indexLatency = ((ballPositions.Count - 1) - (latencyPerBall*(i+1)));
			if (indexLatency < 0) {
				ballTrailElements [i].position = mTransform.position;
			} else {
				ballTrailElements [i].position = ballPositions [indexLatency];
			}
		}
	}

	void FlipBall (int playerId) {
		// Player 0 keeps the default facing; any other id mirrors the sprite on x through its
		// local scale.
		if (playerId == 0) {
			mSpriteRenderer.transform.localScale = Vector3.one;
		} else {
			mSpriteRenderer.transform.localScale = new Vector3 (-1, 1, 1);
		}
	}

}
