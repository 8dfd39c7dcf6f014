/*
 * Keeps the two versus-mode scores and announces every change; in other modes it ignores events. A
 * new game (match INIT or NULL) resets both scores to zero and reports playerId -1. Each goal adds
 * one to the scoring player's score and reports that player.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoreManager : MonoBehaviour 
{
	public delegate void ScoreChanged(int scoreP1, int scoreP2, int playerId);
	
	List<int> scores = new List<int>();
	
	public static	event ScoreChanged onScoreChanged;
	
	private void OnEnable () 
	{
		MatchManager.onStateChanged += HandleStateChanged;
		BallManager.onGoal += HandleGoal;
	}

	private void OnDisable () 
	{
		MatchManager.onStateChanged -= HandleStateChanged;
		BallManager.onGoal -= HandleGoal;
	}

	void HandleStateChanged (MatchManager.MatchState nState,MatchManager.MatchState oState)
	{
		if (MatchManager.gameMode != MatchManager.GameMode.VERSUS)
			return;

		switch (nState)
		{
		case MatchManager.MatchState.INIT:
		{
			NewGame();
			break;
		}
		case MatchManager.MatchState.NULL:
		{
			NewGame();
			break;
		}
		}
	}
	
	void HandleGoal (int playerToScore, float ballPosY, float ballSpeed, int superHitLevel)
	{
		if (MatchManager.gameMode != MatchManager.GameMode.VERSUS)
			return;

		AddPoint(playerToScore);
	}
	
	void NewGame()
	{
		scores.Clear();
		scores.Add(0);
		scores.Add(0);
		// -1 marks a reset with no scorer.
		if (onScoreChanged!=null)
			onScoreChanged(scores[0],scores[1],-1);
	}
	void AddPoint(int playerId)
	{
		// playerId must be 0 or 1. The list is filled only by NewGame, so a goal before any reset
		// would index an empty list and throw.
		scores[playerId]++;
		
		if (onScoreChanged!=null)
			onScoreChanged(scores[0],scores[1],playerId);
	}
	
	public int GetScore(int playerId)
	{
		return scores[playerId];
	}
}
