/*
 * Holds the global game state in static fields, and SwitchState changes it, raises onStateChanged,
 * then runs OnLeaving and OnEntering on the instance found under Managers.GameManagers. Start
 * resets to INIT, and the first Update moves to startGameState. Both mode-setup states switch
 * straight on to INITPLAY, so listeners see two changes in a row.
 */
using UnityEngine;
using DG.Tweening;

public class GameStateManager : MonoBehaviour {
	public delegate void StateChanged(GameState enteredState, GameState prevState);
	public static event StateChanged onStateChanged;
	public enum GameState {
		INIT,
		SPLASHSCREEN,
		INITMENU,
		MENU,
		INITTIMEATTACK,
		INITVERSUS,
		INITPLAY,
		PLAY,
		RESULT,
		SETTINGS,
		CREDITS
	}
	
	public static GameState prevGameState;
	
	public GameState gameStateP;
	
	public GameState startGameState = GameState.SPLASHSCREEN;
	
	public static GameState gameState = GameState.INIT;
	
	public GameObject CanvasScore;
	public GameObject bgObjects;
	public GameObject activeObjects;
	
	void Start () {
		gameState = GameState.INIT;
		prevGameState = GameState.INIT;
		
		DebugManager.AddTrace ("GameState", () => { return gameStateP.ToString ();});
	}
	
	void Update () {
		switch(gameState) {
			case GameState.INIT:
				SwitchState(startGameState);
				break;
		}
	}
	
	/// <summary>
	/// A switch to the current state is ignored. The event fires before the hooks, so a nested
	/// switch from OnEntering raises its own event inside the outer one, such as INITVERSUS
	/// followed by INITPLAY with INITVERSUS as the previous state.
	/// </summary>
	public static void SwitchState(GameState newGameState) {
		
		if(newGameState == gameState) {
			return;
		}
		
		GameStateManager gsm = Managers.GameManagers.GetComponent<GameStateManager>();
		
		prevGameState = gameState;
		gameState = newGameState;
		
		if(onStateChanged != null) {
			onStateChanged(newGameState, prevGameState);
		}
		
		gsm.OnLeaving(prevGameState);
		gsm.OnEntering(newGameState);

		// Instance copy of the state, used by the debug trace. It reads the current state, which a
		// nested switch in OnEntering may have changed.
		gsm.gameStateP = gameState;
	}
	
	/// <summary>
	/// The same-state check runs when the delay ends, not when the switch is scheduled.
	/// </summary>
	public static void SwitchState (GameState newGameState, float delay) {
		Sequence sequ = DOTween.Sequence();
		sequ.AppendInterval(delay);
		sequ.AppendCallback(()=>{
			SwitchState(newGameState);
		});
	}
	
	public void OnLeaving(GameState LeftState) {	
		switch (LeftState) {
			case GameState.INIT:
				
				break;
		}
	}
	
	public void OnEntering (GameState enteredState) {
		switch (enteredState) {
			case GameState.SPLASHSCREEN:
				SetActiveGameplayObjects (false);
				break;	
			case GameState.INITMENU:
				SetActiveGameplayObjects (true);
				break;	
			case GameState.INITTIMEATTACK:
				SwitchState(GameState.INITPLAY);
				break;	
			case GameState.INITVERSUS:
				SwitchState(GameState.INITPLAY);
				break;	
		}
	}

	/// <summary>
	/// The splash screen hides these objects, and INITMENU shows them again.
	/// </summary>
	private void SetActiveGameplayObjects (bool isActive) {
		CanvasScore.SetActive (isActive);
		bgObjects.SetActive (isActive);
		activeObjects.SetActive (isActive);
	}
}
