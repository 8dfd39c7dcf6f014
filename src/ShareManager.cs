/*
 * Builds a share message when a time-attack match ends. When the share button is pressed, it
 * captures the screen and hands the text and the screenshot to the share utility. The text is kept
 * in a field between the two steps, so a share uses the message from the latest time-attack
 * result.
 */
using UnityEngine;
using System.Collections;

public class ShareManager : MonoBehaviour 
{
	private PlayerStatsDm		playerStatsDm;
	
	private Texture2D			imageToShare;
	
	private string				textToShare = string.Empty;

	private void OnEnable () 
	{
		MatchManager.onMatchEnded += HandleMatchEnded;
	}

	private void OnDisable () 
	{
		MatchManager.onMatchEnded -= HandleMatchEnded;
	}


	private void Awake()
	{
		playerStatsDm = Managers.DataManagers.GetComponent<PlayerStatsDm>();
	}

	void HandleMatchEnded (int scoreP1, int scoreP2, int playerId)
	{
		if (MatchManager.gameMode != MatchManager.GameMode.TIMEATTACK)
			return;
		
		string courtName = string.Empty;
		string names = string.Empty;
		string score = string.Empty;
		
		// The total of both scores; "###0" always prints at least one digit, so a total of 0 gives
		// "0".
		score = (scoreP1+scoreP2).ToString("###0");
		courtName = "Super Training";
		names = "My Best is "  + playerStatsDm.timeAttackHiScore;

		textToShare = score + " on #SCFT " + courtName + ". " + names + ".";
	}
	IEnumerator TakeThumbnail()
	{
		// ReadPixels must run after the frame has finished rendering, otherwise the capture can be
		// incomplete.
		yield return new WaitForEndOfFrame();
		
		int width = Screen.width;
		int height = Screen.height;
		
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		
		tex.wrapMode = TextureWrapMode.Repeat;
		tex.filterMode = FilterMode.Point;
		
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();
		
		// The previous screenshot is freed before the new one takes its place.
		if (imageToShare != null)
			Destroy(imageToShare);
		imageToShare = tex;
		
		SPShareUtility.ShareMedia(textToShare, textToShare + " - http://games.example/arcade-game", imageToShare);
	}
	public void ShareButtonAction()
	{
		// An active gameplay recording is stopped before the capture starts.
		if (Everyplay.IsRecording())
			Everyplay.StopRecording();
		
		StartCoroutine(TakeThumbnail());
	}
}
