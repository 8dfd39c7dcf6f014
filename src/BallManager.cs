/*
 * Moves one ball between two players, tests it against walls, bats and goals, and raises a static
 * event for each result. A coin flip or goal-out calls InitService, which parks the ball on the
 * server in SPAWN, then after ballSpawnTime starts an aim tween in SERVE; ServeBall launches it as
 * the first super hit. Update moves the ball each frame by GetCurrentBallSpeed, while FixedUpdate
 * runs the wall, bat and goal checks in that order and records LastBallRect. GetBallRects sweeps
 * from that rect, so a ball that travelled more than its width in one step can still meet the bat.
 * Super hits stop the ball on delayed timers, which must be killed whenever the ball is reset or
 * hit again.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using UnityEngine.UI;


public class BallManager : MonoBehaviour {
	#region Delegates
	public delegate void WallHit(float ballSpeed);
	public delegate void NormalHit(int playerId);
	public delegate void StateChanged(BallState nState, BallState oState, int playerId);
	public delegate void SuperHit(int playerId, int superHitLevel);
	public delegate void ServeHit(int playerId);
	public delegate void UltraCatch();
	public delegate void Goal(int playerToScore, float ballPosY, float ballSpeed, int superHitLevel);
	#endregion
	
	#region Events
	public static event StateChanged onStateChanged;
	public static event NormalHit onNormalHit;
	public static event SuperHit onSuperHit;
	public static event ServeHit onServeHit;
	public static event WallHit onWallHit;
	public static event UltraCatch onUltraCatch;
	public static event Goal onGoal;
	#endregion
	

	
	#region References
	ScreenManager screenManager;
	PlayerManager playerManager;
	#endregion
	


	#region Inspector Vars
	public float initSpeedFactor;
	private float currentSpeedFactor = 1;
	public float SpeedFactorStep = .1f;
	
	public float initSuperHitSpeedFactor;
	private float currentSuperHitSpeedFactor = 1;
	public float SuperHitSpeedFactorStep = 1;
	
	public float minSynergy = 40;

	
	public Vector2 ballSize;
	
	public float serveOffsetX = .14f;
	/// <summary>
	/// Set in Start as serveAngle / 45, so 55 gives about 1.22; ServeBall scales the vertical serve
	/// speed by it.
	/// </summary>
	[HideInInspector]
	public float serveAnglefactor;
	public float serveAngle = 55;
	
	public float serveRotRatio;
	private Tweener serveRotTween;
	public float serveRotTimer = 1;
	
	public Text ballSpeedCounter;
	

	
	public float superHitMaxAngle = 50f;

	public float baseMultiSuperHitChargeTime = 0.8f;
	
	[HideInInspector]
	public float multiSuperHitChargeTime = 0.8f;
	
	public float ballSpawnTime = .6f;
	public float superHitFreezeTime = .6f;
	
	public Vector2 initBallSpeed;
	/// <summary>
	/// Base velocity before the speed factors. x is a magnitude whose sign DoBallMove takes from
	/// playerToReceive; y is signed.
	/// </summary>
	private Vector2 ballSpeed;
	
	public Transform ballT;
	private Transform ballOriginT;
	
	public Rect gameAreaRatio;
	private Rect gameArea;
	
	/// <summary>
	/// 0 or 1, the player the ball is heading to; the code treats 1 - playerToReceive as the server
	/// or hitter.
	/// </summary>
	public int playerToReceive;
	
	public BallState ballState;
	
	private TimeManager.Action spawnDelayedAction = new TimeManager.Action();
	private TimeManager.Action freezeDelayedAction = new TimeManager.Action();
	private TimeManager.Action chargeDelayedAction = new TimeManager.Action();
	
	public CoinDef coinDef;
	
	public enum BallState {
		OUT,
		STOP,
		MOVE,
		SUPERMOVE,
		SPAWN,
		SERVE
	}

	[Header("Training Mode")]
	public bool noHitDuringShRecovery;
	
	#endregion

	#region Rects
	/// <summary>
	/// Ball rect at the end of the previous unpaused FixedUpdate, the start of the sweep in
	/// GetBallRects.
	/// </summary>
	private Rect LastBallRect;
	#endregion
	public int superHitLevel;

	#region MainLogic
	void OnEnable () {
		TimeManager.onToggledPause += HandlePause;
		MatchManager.onStateChanged += HandleMatchStateChanged;
		CoinDef.onCoinFlipped += HandleCoinFlipped;
		MatchManager.onGoalOut += HandleGoalOut;
		TimeAttackManager.onTimeOutTriggered += HandleTimeOutTriggered;
	}

	void OnDisable () {
		TimeManager.onToggledPause -= HandlePause;
		MatchManager.onStateChanged -= HandleMatchStateChanged;
		CoinDef.onCoinFlipped -= HandleCoinFlipped;
		MatchManager.onGoalOut -= HandleGoalOut;
		TimeAttackManager.onTimeOutTriggered -= HandleTimeOutTriggered;
	}

	void Awake () {
		screenManager = GetComponent<ScreenManager>();
		playerManager = GetComponent<PlayerManager>();
		
		ballOriginT = ballT.GetChild (0);
		gameArea = screenManager.ConvertRectRatioToGameRect(gameAreaRatio);
	}
	
	void Start () {
		serveAnglefactor = serveAngle / 45f;
	}
	
	void Update () {
		if(TimeManager.isPaused) {
			return;
		}

		switch(ballState) {
			case BallState.STOP:
				break;
			case BallState.OUT:
				break;
			case BallState.SPAWN:
				FollowPlayer();
				break;
			case BallState.SERVE:
				FollowPlayer();
				break;
			case BallState.MOVE:
				DoBallMove(GetCurrentBallSpeed());
				break;
			case BallState.SUPERMOVE:
				DoBallMove(GetCurrentBallSpeed());
				break;
		}
	}
	
	void FixedUpdate () {
		if(TimeManager.isPaused) {
			return;
		}

		switch(ballState) {
			case BallState.STOP:
				break;
			case BallState.OUT:
				break;
			case BallState.SPAWN:
				break;
			case BallState.SERVE:
				break;
			case BallState.MOVE:
				CheckWallCollision();
				CheckNormalHit();
				
				// Runs after CheckNormalHit, so a hit this step has already flipped
				// playerToReceive and the goal test looks at the far side.
				CheckIfScore();
				break;	
			case BallState.SUPERMOVE:
				CheckWallCollision();
				CheckNormalHit();
				
				CheckIfScore();
				break;	
		}
		
		// Updated in every unpaused step, parked states included, so the first sweep after a serve
		// starts at the bat.
		LastBallRect = GetBallRect();
	}
	#endregion


	void HandleTimeOutTriggered (int scoreP1, int scoreP2) {
		InitBall();
	}
	void HandleGoalOut (int playerId) {
		InitService(playerId);
	}


	void HandleMatchStateChanged (MatchManager.MatchState nState, MatchManager.MatchState oState) {
		switch(nState) {
			case MatchManager.MatchState.NULL:
				InitBall();
				break;
			case MatchManager.MatchState.RESULT:
				InitBall();
				break;
		}
	}
	
	void HandleCoinFlipped (int playerId) {
		InitService(playerId);
	}

	void HandlePause (bool isPause) {
		serveRotTween.TogglePause();
	}

	#region InitMethods
	
	/// <summary>
	/// Parks the ball far above the play area in OUT and restores base speed and factors.
	/// LastBallRect is resynced so the next sweep does not start at the old spot.
	/// </summary>
	void InitBall () {
		SwitchBallState(BallState.OUT);
		spawnDelayedAction.Kill();
		// A pending freeze or charge must not set the parked ball moving again.
		freezeDelayedAction.Kill();
		chargeDelayedAction.Kill();
		superHitLevel = 0;
		ballSpeed = initBallSpeed;
		currentSpeedFactor = initSpeedFactor;
		currentSuperHitSpeedFactor = initSuperHitSpeedFactor;
		ballT.position = new Vector3(0,999,0);
		LastBallRect = GetBallRect();
	}
	
	/// <summary>
	/// Calling it again restarts the spawn wait, since InitBall kills the pending spawn timer
	/// first.
	/// </summary>
	void InitService (int servingPlayer) {
		InitBall();
		playerToReceive = 1 - servingPlayer;
		FollowPlayer();
		SwitchBallState(BallState.SPAWN);

		spawnDelayedAction = TimeManager.DelayedAction(ballSpawnTime, () => {
			SpawnBall();
		});
	}
	
	void SpawnBall () {
		serveRotTween.Kill();
		serveRotRatio = 0;
		// The yoyo loop swings serveRotRatio between 0 and 1 every serveRotTimer seconds; id 0
		// lets ServeBall stop it with DOTween.Kill(0).
		serveRotTween = DOTween.To(() => {return serveRotRatio;}, (x) => {serveRotRatio = x;}, 1, serveRotTimer).SetId(0).SetLoops(-1, LoopType.Yoyo);
		serveRotTween.Play();
		
		SwitchBallState(BallState.SERVE);
	}
	
	/// <summary>
	/// Puts the ball beside the hitter's bat, half a bat height up and one bat width plus
	/// serveOffsetX out: toward +x for player 0, toward -x for player 1.
	/// </summary>
	void FollowPlayer () {
		int pId = 1 - playerToReceive;
		Vector2 ppos = playerManager.players[pId].mBatTransform.position;
		ppos.y += playerManager.batSize.y * screenManager.pixelToUnitRatio * .5f;
		
		float serveOffsetX = playerManager.batSize.x * screenManager.pixelToUnitRatio + this.serveOffsetX;
		
		if(pId == 0) {
			ppos.x += serveOffsetX;
		}
		else {
			ppos.x -= serveOffsetX;
		}
			
		ballT.position = ppos;
	}
	#endregion
	#region MoveMethods
	/// <summary>
	/// A ball past yMin or yMax has ballSpeed.y forced back inward and raises onWallHit with the
	/// scalar speed.
	/// </summary>
	void CheckWallCollision () {
		Rect ballRect = GetBallRect();
		Vector3 move = Vector3.zero;
		float diffStore = 0;
		
		if (move.y + ballRect.yMin < gameArea.yMin) {
			move.y = gameArea.yMin - ballRect.yMin;
			diffStore = move.y + ballRect.yMin - gameArea.yMin;
			ballSpeed.y = Mathf.Abs(ballSpeed.y);
			if (onWallHit != null) {
				onWallHit(GetCurrentBallSpeedFloat());
			}
		}
		if (move.y + ballRect.yMax > gameArea.yMax) {
			move.y = gameArea.yMax - ballRect.yMax;
			diffStore = move.y + ballRect.yMax - gameArea.yMax;
			ballSpeed.y = Mathf.Abs(ballSpeed.y) * -1f;
			if (onWallHit != null) {
				onWallHit(GetCurrentBallSpeedFloat());
			}
		}
		move.y += diffStore;
		
		DoBallMove(move);
	}
	
	/// <summary>
	/// Receiver 0 is on the -x side. Speed (10, 3) toward receiver 0 moves by (-10, 3) ×
	/// pixelToUnitRatio × deltaTime.
	/// </summary>
	void DoBallMove (Vector3 move) {
		move.x = playerToReceive == 0 ? -move.x : move.x;
		ballT.localPosition += move * screenManager.pixelToUnitRatio * Time.deltaTime;
	}
	#endregion
	#region Score Logic
	/// <summary>
	/// A goal is the ball passing the receiver's edge, xMin for player 0 and xMax for player 1. The
	/// hitter scores, and OUT stops all checks until the ball is started again.
	/// </summary>
	void CheckIfScore () {
		Rect ballRect = GetBallRect();
		
		bool isGoal = false;
		
		if (playerToReceive == 0) {
			if (ballRect.xMin < gameArea.xMin) {
				isGoal = true;
			}
		} else if (ballRect.xMax > gameArea.xMax) {
			isGoal = true;
		}
		
		if (isGoal) {
			int playerToScore = 1 - playerToReceive;
			if (onGoal != null) {
				onGoal (playerToScore, ballT.position.y, GetCurrentBallSpeedFloat(), superHitLevel);
			}
			SwitchBallState (BallState.OUT);
		}
	}
	#endregion

	#region Normal Hit Logic
	/// <summary>
	/// When the bat moved at least its own width this step, its path is split into rects and FixPos
	/// snaps it to fraction j / count of the rect that was hit. The first overlap wins: the ball
	/// goes to that rect's centre in world space, the receiver flips, the super-hit level and
	/// factor reset, and the state becomes MOVE.
	/// </summary>
	void CheckNormalHit () {
		List<Rect> ballRects = GetBallRects();
		
		PlayerController currentPlayer = playerManager.players[playerToReceive];
		
		if(noHitDuringShRecovery && currentPlayer.playerState == PlayerController.PlayerState.SHRECOVER) {
			return;
		}
		
		List<Rect> batRects = new List<Rect>();
		bool fixPosition = false;
		
		if(screenManager.screenToRefRatio * Mathf.Abs(currentPlayer.currentMove.x) >= playerManager.batSize.x) {
			batRects = currentPlayer.GetBatRects();
			fixPosition = true;
		}
		
		else {
			batRects.Add(currentPlayer.batRect);
		}
		
		for(int i = 0; i < ballRects.Count; i++) {
			for(int j = 0; j < batRects.Count; j++) {
				if(ballRects[i].Overlaps(batRects[j])) {
					
					if(fixPosition) {
						currentPlayer.FixPos(j / ((float)batRects.Count));
					}
						
					Vector2 ballRP = Camera.main.ScreenToWorldPoint(ballRects[i].center);
					ballT.position = ballRP;
					
					HitBall(currentPlayer);
					// Runs before superHitLevel is reset, so it fires when a normal hit returns a
					// ball at level 2 or more.
					CheckUltraCatch();
					
					currentSuperHitSpeedFactor = initSuperHitSpeedFactor;
					superHitLevel = 0;
					
					currentPlayer.ActivateHit();
					
					SwitchBallState(BallState.MOVE);
					
					if(onNormalHit != null) {
						onNormalHit(currentPlayer.playerId);
					}
					return;
				}
			}
		}
	}
	
	/// <summary>
	/// Synergy runs before the flip, so ApplySynergy still sees the hitter in playerToReceive.
	/// </summary>
	void HitBall (PlayerController currentPlayer) {
		currentSpeedFactor += SpeedFactorStep;
		
		ApplySynergy(currentPlayer);
		
		playerToReceive = 1 - playerToReceive;
	}
	
	/// <summary>
	/// playerDirection is -1 for player 0 and 1 for player 1. A move whose x sign equals it, or
	/// whose |x|+|y| is below minSynergy, changes nothing, and since Mathf.Sign(0) is 1, a purely
	/// vertical move is skipped only for player 1. Otherwise x+|y| is kept: synergy (30, -20)
	/// normalises to (0.6, -0.4), so speed (8, 2) becomes (6, -4).
	/// </summary>
	void ApplySynergy (PlayerController currentPlayer) {
		Vector2 mSynergy = currentPlayer.GetMoveSynergy();
		
		float mSynergyX = Mathf.Abs(mSynergy.x);
		float mSynergyY = Mathf.Abs(mSynergy.y);
		
		float mSynergyFW = mSynergyX + mSynergyY;
		
		float playerDirection = playerToReceive == 0 ? -1 : 1;
		
		if(Mathf.Sign(mSynergy.x) == playerDirection || mSynergyFW < minSynergy) {
			return;  
		}
			
			
		Vector2 normSynergy = new Vector2(mSynergyX / mSynergyFW, mSynergy.y / mSynergyFW);
		
		float ballSpeedFactor = ballSpeed.x + Mathf.Abs(ballSpeed.y);
		
		ballSpeed = new Vector2(normSynergy.x * ballSpeedFactor, normSynergy.y * ballSpeedFactor);
	}
	#endregion

	#region SuperHit Logic
	/// <summary>
	/// Outside a serve, the ball's height above the bat is mapped from [-half ball, half ball + bat
	/// height] to [-1, 1], clamped, and turned into an angle. At 50° (cos, sin) = (0.643, 0.766)
	/// normalises to (0.456, 0.544), times the old x+|y|. A step of 1 doubles the speed each super
	/// hit.
	/// </summary>
	void SuperHitBall (PlayerController currentPlayer) {
		if(ballState != BallState.SERVE) {
			
			float diffY = ballT.position.y - currentPlayer.mBatTransform.position.y;
			
			float minRaySize = -ballSize.y * .5f * screenManager.pixelToUnitRatio;
			float maxRaySize = (ballSize.y * .5f + playerManager.batSize.y) * screenManager.pixelToUnitRatio;

			diffY = Mathf.InverseLerp(minRaySize, maxRaySize, diffY) * 2 - 1;
			
			float degAngle = superHitMaxAngle * diffY;
			float radAngle = Mathf.Deg2Rad * degAngle;
		
			Vector2 nSpeed = new Vector2(Mathf.Cos(radAngle), Mathf.Sin(radAngle));
			float cSpeed = Mathf.Abs(nSpeed.x) + Mathf.Abs(nSpeed.y);
			nSpeed = new Vector2(nSpeed.x / cSpeed, nSpeed.y / cSpeed);
			
			float ballSpeedFactor = ballSpeed.x + Mathf.Abs(ballSpeed.y);

			ballSpeed = new Vector2(nSpeed.x * ballSpeedFactor, nSpeed.y * ballSpeedFactor);
		}

		currentSuperHitSpeedFactor += SuperHitSpeedFactorStep;
		
		CheckUltraCatch();

		superHitLevel ++;
		
		if(superHitLevel == 1) {
			SwitchBallState(BallState.SUPERMOVE);
			FreezeBall(superHitFreezeTime);
		}
		else {
			DoubleSuperHit();
		}

		if(onSuperHit != null) {
			onSuperHit(currentPlayer.playerId, superHitLevel);
		}
	}
	
	/// <summary>
	/// Stores the current state, SUPERMOVE when SuperHitBall calls it, and puts it back after t
	/// seconds unless the timer is killed first.
	/// </summary>
	void FreezeBall (float t) {
		BallState oBs = ballState;
		SwitchBallState(BallState.STOP);
		freezeDelayedAction = TimeManager.DelayedAction(t, () => {
			SwitchBallState(oBs);
		});
	}
	
	/// <summary>
	/// Charge time grows by 20% of the base for each level above 2, up to level 4: a base of 0.8
	/// gives 0.8, 0.96 and 1.12 seconds.
	/// </summary>
	void DoubleSuperHit () {
		int superHitFactor = superHitLevel > 4 ? 4 : superHitLevel;
		multiSuperHitChargeTime = baseMultiSuperHitChargeTime + baseMultiSuperHitChargeTime * (superHitFactor-2) * .2f;
		
		SwitchBallState(BallState.STOP);
		
		chargeDelayedAction = TimeManager.DelayedAction(multiSuperHitChargeTime, () => {
			DoubleSuperHitOut ();
		});
	}
	
	void DoubleSuperHitOut () {
		SwitchBallState(BallState.SUPERMOVE);
	}
	#endregion
	
	/// <summary>
	/// Raises the event on every call, even for the same state, with the current receiver.
	/// </summary>
	void SwitchBallState (BallState nState) {
		BallState oState = ballState;
		ballState = nState;
		if(onStateChanged != null) {
			onStateChanged(nState, oState, playerToReceive);
		}
	}

	/// <summary>
	/// Callers check before incrementing or resetting superHitLevel.
	/// </summary>
	void CheckUltraCatch () {
		if(superHitLevel > 1) {
			if(onUltraCatch != null) {
				onUltraCatch();
			}
		}
	}

	#region Getters
	
	public Rect GetBallRect () {
		return screenManager.ConvertWorldPosToGameRect(ballOriginT.position, ballSize);
	}
	
	/// <summary>
	/// About one rect per ball width of horizontal travel: 3.4 widths rounds to 3, giving start,
	/// 1/3, 2/3 and end. Under half a width rounds to 0, the loop is skipped and only the two ends
	/// come back. Vertical travel adds no rects.
	/// </summary>
	public List<Rect> GetBallRects () {
		List<Rect> ballRects = new List<Rect>();
		
		Rect p1 = GetBallRect();
		
		Rect p2 = LastBallRect;
		
		float xDiff = p1.x - p2.x;
		float yDiff = p1.y - p2.y;
		
		int totalRects = Mathf.RoundToInt(Mathf.Abs(xDiff / p1.width));
		
		float xStep = xDiff / totalRects;
		float yStep = yDiff / totalRects;
		
		ballRects.Add(p2);
		
		for(int i = 1; i < totalRects; i++) {
			ballRects.Add(new Rect(p2.x + xStep * i, p2.y + yStep * i, p2.width, p2.height));
		}
		
		ballRects.Add(p1);

		return ballRects;
	}
	
	/// <summary>
	/// Factors of 1.2 and 1 give 1.2 × 2 = 2.4 times the base speed.
	/// </summary>
	public Vector2 GetCurrentBallSpeed () {
		return ballSpeed * currentSpeedFactor * Mathf.Pow(2, currentSuperHitSpeedFactor);
	}
	public float GetCurrentBallSpeedFloat () {
		Vector2 sp = GetCurrentBallSpeed();
		return Mathf.Abs(sp.x) + Mathf.Abs(sp.y);
	}
	
	public Vector2 GetBallSpeed () {
		return ballSpeed;
	}
	#endregion
	#region Commands
	/// <summary>
	/// Maps the tween phase to a swing in [-1, 1] and splits ballSpeed.y between vertical and
	/// horizontal while keeping x+|y|. Base (5, 10), swing 0.5 and factor 1.22 give vertical 6.1,
	/// horizontal 3.9, speed (8.9, 6.1). SuperHitBall then skips aiming in SERVE, and the serve
	/// becomes level 1 with a freeze.
	/// </summary>
	public void ServeBall () {
		PlayerController cPlayer = playerManager.players[1 - playerToReceive];

		DOTween.Kill(0);
		
		float serveSwing = serveRotRatio * 2 - 1;
		float verticalSpeed = ballSpeed.y * serveSwing * serveAnglefactor;
		float horizontalSpeed = ballSpeed.y - Mathf.Abs(verticalSpeed);
		
		ballSpeed = new Vector2(ballSpeed.x + horizontalSpeed, verticalSpeed);
		
		SuperHitBall(cPlayer);
		
		if(onServeHit != null) {
			onServeHit(cPlayer.playerId);
		}
	}

	#endregion

	/// <summary>
	/// A receiving player first gets a normal HitBall. If the ball is STOP from a freeze or charge,
	/// those timers die and the chain restarts at level 0, making this hit level 1, and false comes
	/// back. Otherwise the level climbs and true comes back. No overlap also returns false.
	/// </summary>
	public bool CheckSuperHit (PlayerController player) {
		List<Rect> ballRects = GetBallRects();
		
		for(int i = 0; i < ballRects.Count; i ++) {
			if(ballRects[i].Overlaps(player.GetSuperHitRect())) {
				if(playerToReceive == player.playerId) {
					HitBall(player);
				}
				if(ballState == BallState.STOP) {
					freezeDelayedAction.Kill();
					chargeDelayedAction.Kill();
					CheckUltraCatch();
					currentSuperHitSpeedFactor = initSuperHitSpeedFactor;
					superHitLevel = 0;
					SuperHitBall(player);
					return false;
				}
				else {
					SuperHitBall(player);
					return true;
				}
			}
		}
		
		return false;
	}
}
