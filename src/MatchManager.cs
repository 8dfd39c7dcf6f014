/*
 * Drives one match through the NULL, INIT, COINFLIP, MATCH, GOAL and RESULT states and broadcasts
 * every change through static events. Game-state events pick the mode and start a match with a
 * delayed coin flip. The flip and each delayed serve move play into MATCH. Versus score changes or
 * time-attack goals pause play in GOAL, and reaching scoreToWin or a time-out ends the match in
 * RESULT, which later switches the game to its results screen. gameMode is static, so other
 * components read it without a reference.
 */
using UnityEngine;
using DG.Tweening;

public class MatchManager : MonoBehaviour 
{
	public enum MatchState
	{
		NULL,
		INIT,
		COINFLIP,
		MATCH,
		GOAL,
		RESULT
	}
	
	/// <summary>
	/// nState is the state just entered and oState the one left.
	/// </summary>
	public delegate void StateChanged(MatchState	nState,MatchState oState);
	public delegate void ServiceDetermined(int servingPlayerId);
	public delegate void GoalOut(int playerId);
	public delegate void MatchEnded(int scoreP1, int scoreP2, int playerId);
	
	MatchState matchState = MatchState.NULL;
	
	public static	event StateChanged	onStateChanged;
	public static	event GoalOut onGoalOut;
	public static	event ServiceDetermined onServiceDetermined;
	public static	event MatchEnded onMatchEnded;
	public enum GameMode
	{
		NULL,
		TIMEATTACK,
		VERSUS
	}
	/// <summary>
	/// Set only when the game enters INITTIMEATTACK or INITVERSUS, and kept across matches until
	/// the other mode is chosen.
	/// </summary>
	public static GameMode gameMode = GameMode.NULL;
	public float goalToServeDelay = 1f;
	public float resultToResultScreenDelay = 1f;

	public int scoreToWin = 7;
	
	private void OnEnable () 
	{
		GameStateManager.onStateChanged += HandleStateChanged;
		CoinDef.onCoinFlipped += HandleCoinFlipped;
		ScoreManager.onScoreChanged += HandleScoreChanged;
		BallManager.onGoal += HandleGoal;
		TimeAttackManager.onTimeOutTriggered += HandleTimeOutTriggered;
	}

	private void OnDisable () 
	{
		GameStateManager.onStateChanged -= HandleStateChanged;
		CoinDef.onCoinFlipped -= HandleCoinFlipped;
		ScoreManager.onScoreChanged -= HandleScoreChanged;
		BallManager.onGoal -= HandleGoal;
		TimeAttackManager.onTimeOutTriggered -= HandleTimeOutTriggered;
	}

	void HandleScoreChanged (int scoreP1, int scoreP2, int playerId)
	{
		// Score events outside MATCH are ignored. For example, the 0-0 reset that ScoreManager
		// sends on INIT arrives while matchState is already INIT.
		if (matchState == MatchState.MATCH)
		{
			// With scoreToWin 7, a 7-3 score ends the match, while 6-6 pauses in GOAL.
			if (scoreP1 >= scoreToWin || scoreP2 >= scoreToWin)
			{
				if (onMatchEnded != null)
				{
					// Fired before the switch to RESULT, so listeners run while the state is still
					// MATCH; playerId is the player who just scored, which here is the winner.
					onMatchEnded.Invoke(scoreP1, scoreP2, playerId);
				}

				SwitchState(MatchState.RESULT);
			}
			else
			{
				SwitchState(MatchState.GOAL);
				// After the delay the player who scored gets the serve, unless the GOAL pause
				// ended in the meantime.
				TimeManager.DelayedAction(goalToServeDelay, () => GoalToMatchOut(playerId));
			}
		}
	}

	void HandleTimeOutTriggered (int p1Score, int p2Score)
	{
		// A tie goes to player 0, e.g. 4-4 gives winnerId 0.
		int winnerId = p1Score >= p2Score ? 0 : 1;
		
		if (onMatchEnded != null)
			onMatchEnded.Invoke(p1Score, p2Score, winnerId);
		
		SwitchState(MatchState.RESULT);
	}

	void HandleGoal (int playerToScore, float ballPosY, float ballSpeed, int superHitLevel)
	{
		// ScoreManager counts no points in time attack, so the goal pause is started here; in
		// versus it comes through HandleScoreChanged.
		if (gameMode == GameMode.TIMEATTACK)
		{
			SwitchState(MatchState.GOAL);
			TimeManager.DelayedAction(goalToServeDelay, () => GoalToMatchOut(playerToScore));
		}
	}

	void HandleStateChanged (GameStateManager.GameState enteredState, GameStateManager.GameState prevState)
	{
		switch (enteredState)
		{
		case GameStateManager.GameState.MENU:
		{
				SwitchState(MatchState.NULL);
			break;
		}

		case GameStateManager.GameState.INITTIMEATTACK:
		{
			gameMode = GameMode.TIMEATTACK;
			break;
		}
		case GameStateManager.GameState.INITVERSUS:
		{
			gameMode = GameMode.VERSUS;
			break;
		}
		case GameStateManager.GameState.INITPLAY:
		{
			SwitchState(MatchState.INIT);

			// Which delay comes before the coin flip depends on the state the game came from.
			if (prevState == GameStateManager.GameState.MENU || prevState == GameStateManager.GameState.SETTINGS || prevState == GameStateManager.GameState.CREDITS)
			{
				TimeManager.DelayedAction(0.05f,()=>SwitchState(MatchState.COINFLIP));
			}
			else
			{
				TimeManager.DelayedAction(0.72f,()=>SwitchState(MatchState.COINFLIP));
			}
			
			break;
		}
		}
	}
	
	void SwitchState (MatchState nState)
	{
		MatchState oState = matchState;
		
		// The new state is stored before listeners run, so handlers and nested calls already see
		// it.
		matchState = nState;
		if (onStateChanged!=null)
			onStateChanged(nState,oState);
		
		switch (nState)
		{
		case MatchState.INIT:
		{
			break;
		}
		case MatchState.COINFLIP:
		{
			// The int overload's upper bound is exclusive, so the server is 0 or 1.
			int servingPlayerId = Random.Range(0,2);
			if (onServiceDetermined!=null)
				onServiceDetermined(servingPlayerId);

			break;
		}
		case MatchState.MATCH:
		{
			// Each entry into MATCH, including after every goal, switches the game state to PLAY.
			GameStateManager.SwitchState(GameStateManager.GameState.PLAY);
			break;
		}
		case MatchState.GOAL:
		{
			break;
		}
		case MatchState.RESULT:
		{
			// Left for the menu in the meantime, the results screen is not shown.
			TimeManager.DelayedAction(resultToResultScreenDelay, () => {
				if (matchState == MatchState.RESULT)
					GameStateManager.SwitchState(GameStateManager.GameState.RESULT);
			});
			break;
		}
		}
	}

	void GoalToMatchOut (int playerId)
	{
		// A delayed serve that fires after the GOAL pause ended (result, menu or a new match) must
		// not restart play.
		if (matchState != MatchState.GOAL)
			return;
		
		// The scorer is told to serve before play resumes.
		if (onGoalOut!=null)
			onGoalOut(playerId);
		
		SwitchState(MatchState.MATCH);
	}
	
	void HandleCoinFlipped (int playerId)
	{
		SwitchState(MatchState.MATCH);
	}
}
