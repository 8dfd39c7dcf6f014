/*
 * On each goal, moves a particle system and its child system to the scoring side at the ball's
 * height, tints both in the scoring player's colour and plays them. Both systems pause and resume
 * with TimeManager's pause toggle.
 */
using UnityEngine;

public class GoalExplosionDef : MonoBehaviour {
	
	//Components
	private Transform mTransform;
	private ParticleSystem mParticleS;
	private ParticleSystem mSubParticleS;
	
	//Values
	public float mPosX = 2.5f;
	
	void OnEnable(){
		BallManager.onGoal += HandleGoal;
		TimeManager.onToggledPause += HandlePause;
	}
	
	void OnDisable(){
		BallManager.onGoal -= HandleGoal;
		TimeManager.onToggledPause -= HandlePause;
	}
	
	void Awake(){
		mTransform = transform;
		mParticleS = GetComponent<ParticleSystem>();
		mSubParticleS = mTransform.GetChild(0).GetComponent<ParticleSystem>();
	}
	
	void HandlePause (bool isPause)
	{
		if(isPause){
			// Only playing systems are paused and only paused systems are resumed, so unpausing
			// never starts an effect that was idle.
			if(mParticleS.isPlaying){
				mParticleS.Pause();
			}	
			if(mSubParticleS.isPlaying){
				mSubParticleS.Pause();
			}	
		}
		else{
			if(mParticleS.isPaused){
				mParticleS.Play();
			}	
			if(mSubParticleS.isPaused){
				mSubParticleS.Play();
			}	
		}
	}
	void HandleGoal (int playerToScore, float ballPosY, float ballSpeed, int superHitLevel)
	{
		// X is +mPosX for player 0 and -mPosX otherwise, Y is the ball's height and Z is 0. The Y
		// rotation is mirrored the same way.
		Vector3 pos = new Vector3(mPosX, ballPosY);
		pos.x = playerToScore == 0? pos.x : -pos.x;
		
		Vector3 rot = Vector3.zero;
		rot.y = playerToScore == 0? -90 : 90;
		
		mTransform.position = pos;
		mTransform.eulerAngles = rot;
		ChangeColor(playerToScore);
		mParticleS.Play();
		mSubParticleS.Play();
	}
	/// <summary>
	/// Player 0 uses red and any other id uses blue, for both the main and child systems.
	/// </summary>
	void ChangeColor(int playerToGoal){
		if(playerToGoal == 0){
			mParticleS.startColor = ColorManager.red;
			mSubParticleS.startColor = ColorManager.red;
		}
		else{
			mParticleS.startColor = ColorManager.blue;
			mSubParticleS.startColor = ColorManager.blue;
		}
	}
}
