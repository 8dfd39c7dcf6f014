/*
 * Drives one player's Animator and charge particle effect from its PlayerController events and
 * from global match and pause events. Update samples the player's movement on a 0.1 s step of
 * TimeManager.time and sets the Run flag from it. A super hit at level 2 or more with isHit shows
 * a charge effect sized by level. After BallManager's charge time it switches the effect off and
 * triggers SuperHit. A time-attack match end cancels that pending step and plays Lose for every
 * player.
 */
using UnityEngine;
using DG.Tweening;

public class PlayerDef : MonoBehaviour {
	
	
	private Animator mAnimator;
	
	//Tweener
	private Sequence superHitDebug;
	private Sequence hitDebug;
	private PlayerController mPlayerController;
	
	//Values
	public float minSpeedToRun = 1.5f;
	public ParticleSystem chargeEffect;
	
	private float currentSpeed;
	private float posCheckTimeTarget;
	/// <summary>
	/// This placeholder is replaced in Start with the real position before any sampling.
	/// </summary>
	private Vector3 lastPos = -Vector2.one;
	
	private TimeManager.Action ChargeDelayedAction = new TimeManager.Action();
	
	void Awake(){
		mAnimator = GetComponent<Animator>();
		mPlayerController = GetComponent<PlayerController>();
	}
	
	void OnEnable(){
		mPlayerController.onStateChanged += HandlePlayerState;
		mPlayerController.onSuperHit += HandleSuperHit;
		mPlayerController.onNormalHit += HandleHit;
		mPlayerController.onRecovered += HandleRecovered;
		
		MatchManager.onMatchEnded += HandleMatchEnded;
		TimeManager.onToggledPause += HandlePause;	
		BallManager.onStateChanged += HandleStateChanged;
	}
	
	void OnDisable(){
		mPlayerController.onStateChanged -= HandlePlayerState;
		mPlayerController.onSuperHit -= HandleSuperHit;
		mPlayerController.onNormalHit -= HandleHit;
		mPlayerController.onRecovered -= HandleRecovered;
		
		MatchManager.onMatchEnded -= HandleMatchEnded;
		TimeManager.onToggledPause -= HandlePause;	
		BallManager.onStateChanged -= HandleStateChanged;
	}
	
	void Start () {
		lastPos = mPlayerController.mTransform.position;
	}
	
	void Update () {
		if(TimeManager.isPaused) return;
		
		
		// The target starts at 0 and advances by a fixed 0.1, not from the current time. If
		// TimeManager.time is far ahead, a sample is taken on every frame until the target catches
		// up.
		if(TimeManager.time > posCheckTimeTarget){
			Vector3 deltaPos = mPlayerController.mTransform.position - lastPos;
			lastPos = mPlayerController.mTransform.position;
			
			// The speed is the X plus Y distance moved since the last sample and is not divided by
			// elapsed time. At the 0.1 s step, the default threshold means more than 1.5 units per
			// sample.
			currentSpeed = Mathf.Abs(deltaPos.x) + Mathf.Abs(deltaPos.y);
			posCheckTimeTarget += 0.1f;
		}
		
		if(currentSpeed > minSpeedToRun){
			mAnimator.SetBool("Run",true);
		}
		else{
			mAnimator.SetBool("Run",false);
		}
	}
	
	void HandlePause (bool isPause)
	{
		// Disabling the Animator freezes the animation, and the charge effect is paused or resumed
		// only if it was playing or paused.
		mAnimator.enabled = !isPause;
		if(isPause){
			if(chargeEffect.isPlaying){
				chargeEffect.Pause();
			}
		}
		else{
			if(chargeEffect.isPaused){
				chargeEffect.Play();
			}
		}
	}
	
	void HandleStateChanged (BallManager.BallState nState, BallManager.BallState oState,int playerId)
	{
		switch(nState){
		case(BallManager.BallState.SPAWN):
			
			break;
		}
	}
	
	void HandleSuperHit (int superHitLevel, bool isHit)
	{
		// Any other case, a level of 1 or less or isHit false, plays SuperHit immediately with no
		// charge.
		if( superHitLevel > 1 && isHit){
			IdleAnim();
			ShowCharge(superHitLevel);
		}
		else{
			SuperHitAnim();
		}
		
	}
	void ShowCharge (int superHitLevel)
	{
		BallManager bManager = Managers.GameManagers.GetComponent<BallManager>();
		if(superHitLevel > 4) superHitLevel = 4;
		
		float startSize = 0.6f;
		float increment = 0.20f;
		const int standardSuperHitLevel = 2;
		// The size grows 20% per level above 2, with the level capped at 4. Level 2 gives 0.6,
		// level 3 gives 0.72 and level 4 gives 0.84.
		chargeEffect.startSize = startSize + (startSize * (superHitLevel - standardSuperHitLevel) * increment);
		chargeEffect.enableEmission = true;
		// This waits the same multiSuperHitChargeTime that CamShakeDef waits before its follow-up
		// shake.
		ChargeDelayedAction = TimeManager.DelayedAction(bManager.multiSuperHitChargeTime,()=>ChargingOut());
	}
	
	void ChargingOut ()
	{
		chargeEffect.enableEmission = false;
		SuperHitAnim();
	}
	
	void HandleHit (){
		mAnimator.SetTrigger("Hit");
	}
	
	void HandleRecovered ()
	{
		IdleAnim();
	}
	void IdleAnim(){
		mAnimator.SetTrigger("Idle");
	}
	
	void SuperHitAnim ()
	{
		mAnimator.SetTrigger("SuperHit");
	}

	void HandleMatchEnded (int scoreP1, int scoreP2, int winnerId)
	{
		// In time attack, winnerId is ignored and every player gets Lose. In other modes only the
		// player whose id equals winnerId gets Win.
		if(MatchManager.gameMode == MatchManager.GameMode.TIMEATTACK)
		{
			ChargeDelayedAction.Kill(false);
			chargeEffect.enableEmission = false;
			mAnimator.SetTrigger("Lose");
			
		}
		else{
			if(mPlayerController.playerId == winnerId){
				mAnimator.SetTrigger("Win");
			}
			else{
				mAnimator.SetTrigger("Lose");
			}
		}
	}
	
	void HandlePlayerState (PlayerController.PlayerState nState)
	{
		// PLAY, STOP and SERVE all return to Idle, and other states leave the Animator unchanged.
		switch(nState){
		case PlayerController.PlayerState.PLAY:
			IdleAnim();
			
			break;
		case PlayerController.PlayerState.STOP:
			IdleAnim();
		
			break;
		case PlayerController.PlayerState.SERVE:
			IdleAnim();
			
			break;
			
		}
		
	}
}
