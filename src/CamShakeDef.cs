/*
 * Shakes the main camera when BallManager reports hits and goals, scaling strength and duration by
 * the kind of event and the super-hit level. Each handler kills the tween held in camShakeTweener
 * before starting a new one, so only one shake drives the camera at a time. Each shake ends by
 * snapping the camera back to its local origin. A super hit at level 2 or more starts a long shake
 * and schedules a stronger follow-up shake through TimeManager after BallManager's charge time.
 * The follow-up is cancelled if a time-attack match ends first.
 */
using UnityEngine;
using DG.Tweening;

public class CamShakeDef : MonoBehaviour {

	private BallManager ballManager;
	private Transform cameraT;
	
	public float smallShakeStrenght = 0.035f;
	public float mediumShakeStrenght = 0.05f;
	public float bigShakeStrenght = 0.075f;
	
	/// <summary>
	/// The one shared shake handle; every handler kills it before assigning a new one.
	/// </summary>
	private Tweener camShakeTweener;
	
	/// <summary>
	/// Holds the pending follow-up shake from HandleSuperHit so HandleMatchEnded can cancel it; it
	/// starts as a fresh Action so Kill can be called before any super hit.
	/// </summary>
	private TimeManager.Action chargeDelayedAction = new TimeManager.Action();
	
	void Awake() {
		ballManager = Managers.GameManagers.GetComponent<BallManager>();
		cameraT = Camera.main.transform;
	}
	
	void OnEnable(){
		BallManager.onSuperHit += HandleSuperHit;
		BallManager.onNormalHit += HandleNormalHit;
		BallManager.onWallHit += HandleWallHit;
		BallManager.onGoal += HandleGoal;
		
		TimeManager.onToggledPause += HandlePause;
		MatchManager.onMatchEnded += HandleMatchEnded;
	}
	
	void OnDisable(){
		BallManager.onSuperHit -= HandleSuperHit;
		BallManager.onNormalHit -= HandleNormalHit;
		BallManager.onWallHit -= HandleWallHit;
		BallManager.onGoal -= HandleGoal;
		
		TimeManager.onToggledPause -= HandlePause;
		MatchManager.onMatchEnded -= HandleMatchEnded;
	}
	void HandleMatchEnded (int scoreP1, int scoreP2, int playerId)
	{
		if(MatchManager.gameMode == MatchManager.GameMode.TIMEATTACK)
		{
			chargeDelayedAction.Kill(false);
			
		}
	}
	
	void HandlePause (bool isPause)
	{
		
	}
	void HandleGoal (int playerToScore, float ballPosY, float ballSpeed, int superHitLevel)
	{
		// The goal shake starts at 2.4 times the big strength and grows 25% per super-hit level.
		// With the default 0.075 at level 2 this gives strength 0.18 + 0.09 = 0.27 and duration
		// 0.6 + 0.3 = 0.9 s.
		float shakeStrenght = bigShakeStrenght * 2.4f;
		float durration = 0.6f;
		const float levelMultiply = 0.25f;
		const int standardSuperHitLevel = 0;
		float bonusStrenght = shakeStrenght * (superHitLevel - standardSuperHitLevel) * levelMultiply;
		float bonusDurration = durration * (superHitLevel - standardSuperHitLevel) * levelMultiply;
		
		shakeStrenght = shakeStrenght + bonusStrenght;
		durration = durration + bonusDurration;
		
		// Kill(false) stops the previous shake without running its OnComplete, and the new shake's
		// ResetCamera still restores the position at the end.
		camShakeTweener.Kill(false);
		camShakeTweener = Camera.main.DOShakePosition(durration,shakeStrenght,50,90).OnComplete(ResetCamera);
	}
	
	void HandleWallHit (float ballSpeed)
	{
		camShakeTweener.Kill(false);
		camShakeTweener = Camera.main.DOShakePosition(0.1f, smallShakeStrenght,50,90).OnComplete(ResetCamera);
	}
	
	void HandleNormalHit (int playerId)
	{	
		camShakeTweener.Kill(false);
		camShakeTweener = Camera.main.DOShakePosition(0.1f, smallShakeStrenght,50,90).OnComplete(ResetCamera);
	}
	
	void HandleSuperHit (int playerId, int superHitLevel)
	{
		// Capping at 4 limits the bonus below to two levels above the standard level of 2.
		superHitLevel = superHitLevel > 4 ? 4 : superHitLevel;
		
		camShakeTweener.Kill(false);


		// Levels 1 and below get a short fixed medium shake and no follow-up.
		if(superHitLevel <= 1){
			camShakeTweener = Camera.main.DOShakePosition(0.15f, mediumShakeStrenght,50,90).OnComplete(ResetCamera);
		}
		else{
			float shakeStrenght = mediumShakeStrenght;
			float levelMultiply = 0.20f;
			int standardSuperHitLevel = 2;
			
			// Adds 20% per level above 2. With medium 0.05, level 3 gives 0.06 and level 4 gives
			// 0.07.
			float bonusStrenght = shakeStrenght * (superHitLevel - standardSuperHitLevel) * levelMultiply;
			
			shakeStrenght = shakeStrenght + bonusStrenght;
			
			// This lasts twice the charge time, so it is still running when DoubleSuperHit kills
			// it and replaces it.
			camShakeTweener = Camera.main.DOShakePosition(ballManager.multiSuperHitChargeTime * 2f, shakeStrenght,50,90).OnComplete(ResetCamera);
			
			// The lambda captures the capped level, so the follow-up uses the same level.
			chargeDelayedAction = TimeManager.DelayedAction(ballManager.multiSuperHitChargeTime, ()=> DoubleSuperHit(superHitLevel));
		}
	}
	
	void DoubleSuperHit (int superHitLevel)
	{
		float shakeStrenght = bigShakeStrenght;
		float levelMultiply = 0.15f;
		int standardSuperHitLevel = 2;
		
		// Adds 15% per level above 2. With big 0.075, level 4 gives 0.075 + 0.0225 = 0.0975.
		float bonusStrenght = shakeStrenght * (superHitLevel - standardSuperHitLevel) * levelMultiply;
		
		shakeStrenght = shakeStrenght + bonusStrenght;
		
		camShakeTweener.Kill(false);
		camShakeTweener = Camera.main.DOShakePosition(0.25f, shakeStrenght,50,90).OnComplete(ResetCamera);
	}
	
	void ResetCamera(){
		camShakeTweener.Kill(false);
		// Resting is treated as the zero local position, which clears any offset left by a killed
		// shake.
		cameraT.localPosition = Vector3.zero;
	}
}
