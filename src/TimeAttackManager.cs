/*
 * Runs time-attack mode; every handler returns early in any other mode. Match INIT resets the
 * scores and sets timeLeft to startTimer. The coin flip starts a coroutine countdown that skips
 * paused frames. Super hits add points and, from a minimum level, extra seconds. A goal, or the
 * countdown reaching zero, stops the timer and raises onTimeOutTriggered with both players'
 * scores. Entering INITMENU stops the timer.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class TimeAttackManager : MonoBehaviour {
	public delegate void ScoreChanged(int totalPoints, int addedPoints, int playerId);
	public static event ScoreChanged onScoreChanged;

	public delegate void TimeOutTriggered(int scoreP1, int scoreP2);
	public static event TimeOutTriggered onTimeOutTriggered;

	private int score;
	private float timeLeft;
	/// <summary>
	/// Seconds the countdown starts from; Init copies this value into timeLeft.
	/// </summary>
	public float startTimer;
	private IEnumerator timerCoroutine;
	public int pointPerShLevel = 1;
	public int minShLevelForTimeBonus = 2;
	public float secPerShLevel = 5f;
	public float secPerGoal = -5f;

	/// <summary>
	/// Per-player points indexed by playerId. Init creates both entries, so AddPoints and TimeOut
	/// need Init to have run first.
	/// </summary>
	private List<int> scores = new List<int>();

	void OnEnable () {
		GameStateManager.onStateChanged += HandleStateChanged;
		MatchManager.onStateChanged += HandleStateChanged;

		BallManager.onGoal += HandleGoal;
		BallManager.onSuperHit += HandleSuperHit;

		CoinDef.onCoinFlipped += HandleCoinFlipped;
	}

	void OnDisable () {
		GameStateManager.onStateChanged -= HandleStateChanged;
		MatchManager.onStateChanged -= HandleStateChanged;

		BallManager.onGoal -= HandleGoal;
		BallManager.onSuperHit -= HandleSuperHit;

		CoinDef.onCoinFlipped -= HandleCoinFlipped;
	}

	#region Handler
	void HandleStateChanged (GameStateManager.GameState enteredState, GameStateManager.GameState prevState) {
		if (MatchManager.gameMode != MatchManager.GameMode.TIMEATTACK) return;
		switch (enteredState) {
		case GameStateManager.GameState.INITMENU:
			StopTimer();
			break;
		}
	}

	void HandleStateChanged (MatchManager.MatchState nState, MatchManager.MatchState oState) {
		if (MatchManager.gameMode != MatchManager.GameMode.TIMEATTACK) return;
		switch (nState) {
		case MatchManager.MatchState.INIT:
			Init();
			break;
		}
	}

	void HandleCoinFlipped (int playerId) {
		if (MatchManager.gameMode != MatchManager.GameMode.TIMEATTACK) return;
		NewGame();
	}

	void HandleSuperHit (int playerId, int superHitLevel) {
		if (MatchManager.gameMode != MatchManager.GameMode.TIMEATTACK) return;
		// Points are 2^(level-1): level 1 gives 1, level 2 gives 2, level 3 gives 4. Bonus time
		// with the defaults (min 2, 5 s): level 2 gives 5 s, level 3 gives 10 s.
		if (superHitLevel > 0) AddPoints(Mathf.RoundToInt(Mathf.Pow(2f, superHitLevel - 1)), playerId);
		if (superHitLevel >= minShLevelForTimeBonus) AddTime(secPerShLevel * (superHitLevel - minShLevelForTimeBonus + 1));
	}
	
	void HandleGoal (int playerToScore, float ballPosY, float ballSpeed, int superHitLevel) {
		if (MatchManager.gameMode != MatchManager.GameMode.TIMEATTACK) return;

		// Any goal ends the round at once, whatever time is left.
		TimeOut();
	}
	#endregion

	void TimeOut () {
		StopTimer();
		if (onTimeOutTriggered != null) onTimeOutTriggered(scores[0], scores[1]);
	}

	IEnumerator Timer () {
		// Subtracts frame time once per frame end while TimeManager is unpaused. When timeLeft
		// reaches zero or below, the loop exits and TimeOut runs.
		while (timeLeft > 0) {
			if (!TimeManager.isPaused) timeLeft -= Time.deltaTime;

			yield return new WaitForEndOfFrame();
		}
		TimeOut();
	}

	void Init () {
		score = 0;
		scores.Clear();
		scores.Add(0);
		scores.Add(0);

		timeLeft = startTimer;

		// Reports a total of 0, 0 added, player 0, so score displays reset.
		if (onScoreChanged != null) onScoreChanged(score, 0, 0);
	}

	void NewGame () {
		StartTimer();
	}

	void StartTimer () {
		// Stopping first ensures only one countdown coroutine runs.
		StopTimer();
		timerCoroutine = Timer();
		StartCoroutine(timerCoroutine);
	}

	void StopTimer () {
		if (timerCoroutine != null) StopCoroutine(timerCoroutine);
		timerCoroutine = null;
	}

	void AddTime (float time) {
		timeLeft += time;
	}

	void AddPoints (int points, int playerId) {
		scores[playerId] += points;
		score += points;
		if (onScoreChanged != null) onScoreChanged(score, points, playerId);
	}

	public int GetScore () {
		return score;
	}

	public int GetTimeLeft () {
		// For example, 3.2 seconds left reads as 4, and zero or negative reads as 0.
		if (timeLeft <= 0f) return 0;
		return Mathf.CeilToInt(timeLeft);
	}
}
