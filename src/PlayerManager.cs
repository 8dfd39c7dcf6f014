/*
 * Passes game-state and match events on to the two PlayerControllers in players, changing their
 * states and resetting their positions. Match NULL, INIT and RESULT set both players to STOP, PLAY
 * and RESULT. Coin flips, service decisions and goal-outs put only the given player into SERVE.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerManager : MonoBehaviour
{
	public float superHitActivationTiming = 0.25f;
	public float superHitMaxMoveSensib = 1f;
	public float superHitRecoveryDuration = 0.6f;
	public float hitRecoveryDuration = 0.25f;
    
    public Vector2 batSize;
    public Vector2 SuperHitSize;
    public float moveSpeed;

    /// <summary>
    /// Indices 0 and 1 are used directly and event player ids index this list, so it needs at least
    /// two entries.
    /// </summary>
    public List<PlayerController> players;

	private void OnEnable () 
	{
		GameStateManager.onStateChanged += HandleGameStateChanged;
		MatchManager.onStateChanged += HandleMatchStateChanged;
		MatchManager.onServiceDetermined += HandleServiceDetermined;
		MatchManager.onGoalOut += HandleGoalOut;
		CoinDef.onCoinFlipped += HandleCoinFlipped;
	}

	private void OnDisable () 
	{
		GameStateManager.onStateChanged -= HandleGameStateChanged;
		MatchManager.onStateChanged -= HandleMatchStateChanged;
		MatchManager.onServiceDetermined -= HandleServiceDetermined;
		MatchManager.onGoalOut -= HandleGoalOut;
		CoinDef.onCoinFlipped -= HandleCoinFlipped;
	}

	void HandleGameStateChanged (GameStateManager.GameState enteredState, GameStateManager.GameState prevState)
	{
		switch (enteredState)
		{
		case GameStateManager.GameState.INITMENU:
			// Going from the result screen to the menu leaves the players as they are; any other
			// route to the menu stops them.
			if (prevState != GameStateManager.GameState.RESULT)
			{
				ChangePlayerState(PlayerController.PlayerState.STOP);
			}
			break;
		case GameStateManager.GameState.INITPLAY:
			// A replay from the result screen resets positions here. Coming from the menu needs no
			// reset, because positions were reset when MENU was entered from INITMENU.
			if (prevState == GameStateManager.GameState.RESULT)
			{
				ResetPlayerPos();
			}
			break;
		case GameStateManager.GameState.MENU:
			if (prevState == GameStateManager.GameState.INITMENU)
			{
				ResetPlayerPos();
			}
			break;
		}
	}

	void HandleCoinFlipped (int playerId)
	{
		// In a match start, INIT first sets both players to PLAY, and the server chosen on
		// COINFLIP then switches to SERVE through HandleServiceDetermined.
		players[playerId].ChangePlayerState(PlayerController.PlayerState.SERVE);
	}

	void HandleGoalOut (int playerId)
	{
		players[playerId].ChangePlayerState(PlayerController.PlayerState.SERVE);
	}

	void HandleServiceDetermined (int servingPlayerId)
	{
		players[servingPlayerId].ChangePlayerState(PlayerController.PlayerState.SERVE);
	}

	void HandleMatchStateChanged (MatchManager.MatchState nState,MatchManager.MatchState oState)
	{
		switch (nState)
		{
		case MatchManager.MatchState.NULL:
			ChangePlayerState(PlayerController.PlayerState.STOP);
			break;
		case MatchManager.MatchState.INIT:
			ChangePlayerState(PlayerController.PlayerState.PLAY);
			break;
		case MatchManager.MatchState.RESULT:
			ChangePlayerState(PlayerController.PlayerState.RESULT);
			break;
		}
	}

	void ResetPlayerPos()
	{
		players[0].ResetPos();
		players[1].ResetPos();
	}

	public void ChangePlayerState (PlayerController.PlayerState nState)
	{
		players[0].ChangePlayerState(nState);
		players[1].ChangePlayerState(nState);
	}
}
