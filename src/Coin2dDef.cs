/*
 * Plays a 2D coin-flip animation on a UI Image when MatchManager announces the serving player. It
 * raises a static event when the flipping starts and another, carrying the server's id, when the
 * animation ends. For player ids 0 and 1, the starting side is random and the flip count is
 * adjusted by one so the final sprite matches the server. Side 0 shows red and any other side
 * shows blue. The whole animation is one DOTween Sequence, which the pause handler pauses and
 * resumes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class Coin2dDef : MonoBehaviour {
	//Components
	private Image mImage;
	private Transform mTransform;
	
	//Delegates
    public delegate void CoinFlipStarted();
    //Anuoncement that coin flip has Started
    public static event CoinFlipStarted onCoinFlipStarted;

    public delegate void CoinFlipped (int playerId);
    //Anuoncement that coin flip has been Determined which player
    public static event CoinFlipped onCoinFlipped;
	
	//Values
	public Sprite blueSprite;
	public Sprite redSprite;
	
	//Tweener
	private Sequence flipAnim;
	
	//Values
	public int flipCount = 10;
	public float flipTotalTime = 1.2f;
	
	void OnEnable(){
		TimeManager.onToggledPause += HandlePause;
		MatchManager.onServiceDetermined += HandleServiceDetermined;
	}
	
	void OnDisable(){
		TimeManager.onToggledPause -= HandlePause;
		MatchManager.onServiceDetermined -= HandleServiceDetermined;
	}
	
	void Awake(){
		mImage = GetComponent<Image>();
		mTransform = transform;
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
	
	void DoCoinFlip(int playerId){
		int coinSide = Random.Range(0,2);
		int servePlayerId = playerId;
		
		// Each flip swaps the side, so an even count ends on the starting side and an odd count
		// ends on the other side. The extra flip is added only when that parity would end on the
		// wrong side. Example: flipCount 10, start 1, server 0 gives 11 flips and ends on 0.
		int totalFlipCount = flipCount;
		if(flipCount % 2 == 0){
			//even
			if(coinSide != servePlayerId) totalFlipCount++;
		}
		else{
			//odd
			if(coinSide == servePlayerId) totalFlipCount++;
		}
		
		// The sum 1 + 2 + ... + n is n(n+1)/2, so 10 flips give 55 and a unit time of 1.2 / 55 ≈
		// 0.022 s. Flip i's half-turns each last (i+1) units, so each flip is slower than the
		// last, and the two halves together take twice flipTotalTime.
		int totalTimeMultiple = 0;
		for(int i = 0; i < totalFlipCount; i++){
			totalTimeMultiple += i + 1;
		}
		
		float singleFlipTime = flipTotalTime / totalTimeMultiple;
		
		mImage.sprite = ConvertSideToColor(coinSide);
		
		flipAnim = DOTween.Sequence();
		flipAnim.AppendInterval(0.1f);
		flipAnim.AppendCallback(()=>mImage.enabled = true);
		flipAnim.AppendInterval(0.35f);
		flipAnim.AppendCallback(()=>StartCoinFlip());
		for(int i = 0; i < totalFlipCount; i++){
			// newColor and nAngle are fresh locals each iteration, so each callback captures its
			// own flip's values.
			coinSide = 1 - coinSide;
			Sprite newColor = ConvertSideToColor(coinSide);
			
			// Squashing to zero height hides the swap. The sprite changes and the Z angle is set
			// to 180*i while the image has no height, then it scales back up.
			flipAnim.Append(mTransform.DOScaleY(0, singleFlipTime + (singleFlipTime * i)));
			flipAnim.AppendCallback(()=> {mImage.sprite = newColor;});
			Vector3 nAngle = new Vector3(0,0,0 + (180 * i));
			flipAnim.AppendCallback(()=> {mTransform.eulerAngles = nAngle;});
			flipAnim.Append(mTransform.DOScaleY(1, singleFlipTime + (singleFlipTime * i)));
		}	
		
		flipAnim.AppendInterval(0.35f);
		// The image is hidden before onCoinFlipped is raised.
		flipAnim.AppendCallback(()=>mImage.enabled = false);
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
	
	Sprite ConvertSideToColor(int side){
		if(side == 0) return redSprite;
		else return blueSprite;
	}
	
}
