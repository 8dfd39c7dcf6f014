/*
 * Records matches with the Everyplay SDK in step with match and game-state events. Recording
 * starts when a match reaches COINFLIP, but only once the SDK has reported ready and the device
 * supports it. Game pause pauses and resumes it. At match end it attaches score metadata and
 * enables the replay buttons only if a recording is running, and entering INITMENU, leaving RESULT
 * or opening Everyplay stops it.
 */
using UnityEngine;
using System.Collections.Generic;

public class EveryPlayManager : MonoBehaviour {
	PlayerStatsDm playerStatsDm;

	public List<ButtonDef> watchReplayButtons = new List<ButtonDef>();

	bool isReadyForRecording;

	void OnEnable () {
		Everyplay.ReadyForRecording += OnReadyForRecording;
		MatchManager.onStateChanged += HandleStateChanged;
		TimeManager.onToggledPause += HandleToggledPause;
		MatchManager.onMatchEnded += HandleMatchEnded;
		GameStateManager.onStateChanged += HandleStateChanged;
	}

	void OnDisable () {
		Everyplay.ReadyForRecording -= OnReadyForRecording;
		MatchManager.onStateChanged -= HandleStateChanged;
		TimeManager.onToggledPause -= HandleToggledPause;
		MatchManager.onMatchEnded -= HandleMatchEnded;
		GameStateManager.onStateChanged -= HandleStateChanged;
	}

	void Awake () {
		playerStatsDm = Managers.DataManagers.GetComponent<PlayerStatsDm>();
		DebugManager.AddTrace ("EP isRecording", () => { return Everyplay.IsRecording ().ToString ();});
		DebugManager.AddTrace ("EP isPaused", () => { return Everyplay.IsPaused ().ToString ();});
	}

	void StartRecording () {
		if(isReadyForRecording && Everyplay.IsRecordingSupported ()) {
			Everyplay.StartRecording ();
		}
	}

	void StopRecording () {
		if(Everyplay.IsRecording ()) {
			Everyplay.StopRecording ();
		}
	}

	/// <summary>
	/// Time attack sends the combined score, so 7 and 5 give "12"; versus sends "7 - 5" and a
	/// winner line chosen by playerId. Any other mode sends empty strings.
	/// </summary>
	void SetMetadata (int scoreP1, int scoreP2, int playerId) {
		string gameModeName = string.Empty;
		string gameModeText = string.Empty;
		string matchScore = string.Empty;

		switch (MatchManager.gameMode) {
			case MatchManager.GameMode.TIMEATTACK:
				matchScore = (scoreP1 + scoreP2).ToString("###0");
				gameModeName = "Super Training";
				gameModeText = "My Best is " + playerStatsDm.timeAttackHiScore;
				break;
			case MatchManager.GameMode.VERSUS:
				matchScore = scoreP1 + " - " + scoreP2;
				gameModeName = "Super Versus";
				gameModeText = playerId == 0 ? "Alfred Red Won" : "Billy Blue Won";
				break;
		}

		Dictionary<string, object> metadata = new Dictionary<string, object>();
		metadata.Add("gamemodename", gameModeName);
		metadata.Add("gamemodetext", gameModeText);
		metadata.Add("score", matchScore);
		
		Everyplay.SetMetadata(metadata);
	}
	/// <summary>
	/// Overload for game-state events; the other overload takes match-state events.
	/// </summary>
	void HandleStateChanged (GameStateManager.GameState enteredState, GameStateManager.GameState prevState) {
		switch(enteredState) {
			case GameStateManager.GameState.INITMENU:
				StopRecording();
				break;
		}
		switch(prevState) {
			case GameStateManager.GameState.RESULT:
				StopRecording();
				break;
		}
	}
	void HandleStateChanged (MatchManager.MatchState nState, MatchManager.MatchState oState) {
		switch(nState) {
			case MatchManager.MatchState.COINFLIP:
				StartRecording();
				break;
		}
	}

	void HandleMatchEnded (int scoreP1, int scoreP2, int playerId) {
		SetMetadata(scoreP1, scoreP2, playerId);
		// Read after the metadata is set and before any stop, so the buttons are live only while a
		// recording is still running.
		bool isRecording = Everyplay.IsRecording();
		for(int i = 0; i < watchReplayButtons.Count; i ++) {
			watchReplayButtons[i].SetIsInteractable (isRecording);
		}
	}

	void HandleToggledPause (bool isPause) {
		if(isPause) {
			Everyplay.PauseRecording ();
		}
		else {
			Everyplay.ResumeRecording ();
		}
	}

	/// <summary>
	/// This flag gates StartRecording, so nothing is recorded until the SDK raises this callback
	/// with true.
	/// </summary>
	void OnReadyForRecording (bool enabled) {
		isReadyForRecording = enabled;
		if (enabled) {
			Debug.Log ("Everyplay is Ready for recording.");
		} else {
			Debug.Log ("Everyplay is NOT Ready for recording!");
		}
	}

	public void OpenEveryPlayAction () {
		StopRecording();
		Everyplay.Show();
	}

	public void OpenLastReplayAction () {
		// Stops recording so the match just played is the last recording.
		StopRecording();
		Everyplay.PlayLastRecording ();
	}
}
