/*
 * Animates a 3D coin model, the first child, spinning about X when MatchManager announces the
 * serving player. For player ids 0 and 1, it picks a random starting face and removes one
 * half-turn when needed so the coin lands on the server's colour. The animation is one DOTween
 * Sequence: spin while rising and falling, a landing sound with onCoinLanded, a short bounce, a
 * hold, then onCoinFlipped. Pause toggles pause and resume the sequence.
 */
using UnityEngine;
using DG.Tweening;

public class CoinDef : MonoBehaviour {
	//Components
	private Transform mModel;
	private Transform mTransform;
	
	//Delegates
	public delegate void CoinFlipStarted();
    //Anuoncement that coin flip has Started
    public static event CoinFlipStarted onCoinFlipStarted;

    public delegate void CoinLanded (int playerId);
    //Anuoncement that coin will be landed
    public static event CoinLanded onCoinLanded;

    public delegate void CoinFlipped (int playerId);
    //Anuoncement that coin flip has been Determined which player
    public static event CoinFlipped onCoinFlipped;
	
	
	//Tweener
	private Sequence flipAnim;
	
	//Values
	/// <summary>
	/// The red side rot.
	/// </summary>
	public float redSideRot;
	/// <summary>
	/// The blue side rot.
	/// </summary>
	public float blueSideRot = 180f;
	public SoundAssetSo coinLandedSa;

	public int flipCount = 10;
	public float flipTotalTime = 1.2f;
	public float startDelay = 0.35f;
	public float resultTime = 0.75f;
	public float landingAngle = 30;
	
	
	void OnEnable(){
		TimeManager.onToggledPause += HandlePause;
		MatchManager.onServiceDetermined += HandleServiceDetermined;
	}
	
	void OnDisable(){
		TimeManager.onToggledPause -= HandlePause;
		MatchManager.onServiceDetermined -= HandleServiceDetermined;
	}
	
	void Awake(){
		mTransform = transform;
		mModel = mTransform.GetChild(0);
	}
	
	void DoCoinFlip(int playerId){
		int coinSide = Random.Range(0,2);
		int servePlayerId = playerId;
		
		int totalFlipCount = flipCount;
		// Each half-turn is 180 degrees, so an even count keeps the starting face. One half-turn
		// is removed when the parity would land on the wrong face. Example: flipCount 10, start 1,
		// server 0 gives 9 half-turns and ends on 0.
		if(flipCount % 2 != 0){
			//odd
			if(coinSide == servePlayerId) totalFlipCount--;
		}
		else{
			//even
			if(coinSide != servePlayerId) totalFlipCount--;
		}
	
		 
		// The time per half-turn comes from the unadjusted flipCount, so removing one shortens the
		// flight. With defaults, 1.2 / 10 = 0.12 s, and 9 half-turns take 1.08 s.
		float singleFlipTime = flipTotalTime / flipCount;
		
		float totalFlipTime = singleFlipTime * totalFlipCount;
		
	  	
		// The Y and Z angles are zero here and stay zero in every rotation target below, so only X
		// changes.
		Vector3 originalRot = (coinSide == 0)? new Vector3(redSideRot, 0,0) : new Vector3(blueSideRot, 0,0);
		
		mModel.localEulerAngles = originalRot;
		
		flipAnim = DOTween.Sequence();
		flipAnim.AppendInterval(0.1f);
		flipAnim.AppendCallback(()=>mModel.gameObject.SetActive(true));
		flipAnim.AppendInterval(startDelay);
		flipAnim.AppendCallback(()=>StartCoinFlip());
		
		Vector3 endRot = originalRot;
		// The spin overshoots the face by landingAngle so the bounce below can settle it.
		endRot.x = (180f * totalFlipCount) + landingAngle;
		flipAnim.Append(mModel.DOLocalRotate(endRot,totalFlipTime,RotateMode.WorldAxisAdd));
		// Join runs the lift alongside the spin. The coin moves to Z -5.4 over half the flight and
		// yoyos back over two loops, so the lift ends with the spin.
		flipAnim.Join(mModel.DOLocalMoveZ(-5.4f,totalFlipTime * 0.5f,false).SetEase(Ease.OutCubic).SetLoops(2,LoopType.Yoyo));
		
		
		float landingBounseOffset = landingAngle/3;
		
		Vector3 landingPoint1 = endRot;
		Vector3 landingPoint2 = endRot;
		Vector3 overRot =  endRot;
		// These values are additive local X steps. With landingAngle 30 the offset is 10, so the
		// steps are -40, +10 and -5, taking the overshoot from +30 to -10, 0 and then -5.
		landingPoint1.x = -landingAngle - (landingBounseOffset * 1f);
		landingPoint2.x = landingAngle - (landingBounseOffset * 2f);
		overRot.x = -((landingAngle - (landingBounseOffset * 2f))/2);
		
		// The landing sound and event fire once the spin ends, before the bounce.
		flipAnim.AppendCallback(()=>CoinLandedOut(playerId));
		flipAnim.Append(mModel.DOLocalRotate(landingPoint1,0.120f,RotateMode.LocalAxisAdd));
		flipAnim.Append(mModel.DOLocalRotate(landingPoint2,0.120f,RotateMode.LocalAxisAdd));
		flipAnim.Append(mModel.DOLocalRotate(overRot,0.06f,RotateMode.LocalAxisAdd));
		flipAnim.AppendInterval(resultTime);
		// The model is hidden before onCoinFlipped is raised.
		flipAnim.AppendCallback(()=>mModel.gameObject.SetActive(false));
		flipAnim.AppendCallback(()=>CoinFlipOut(playerId));
		flipAnim.Play();
	}

	void StartCoinFlip ()
	{
		if(onCoinFlipStarted != null) onCoinFlipStarted();
	}

	void CoinFlipOut(int playerId){
		if(onCoinFlipped != null) onCoinFlipped(playerId);
	}
	
	void CoinLandedOut(int playerId){
		coinLandedSa.PlaySound();
		if(onCoinLanded != null) onCoinLanded(playerId);
	}
	void HandleServiceDetermined (int servingPlayerId)
	{
		DoCoinFlip(servingPlayerId);
	}
	void HandlePause(bool isPause){
		if(isPause){
			flipAnim.Pause();
		}
		else{
			flipAnim.Play();
		}
	}
	
}
