/*
 * Stores three device options as 0/1 ints in PlayerPrefs and applies them: battery saving sets the
 * frame rate to 30 or 60, rotation allows landscape auto-rotation, and vibration runs once per
 * goal. Start restores all three, and the public Set methods store and apply a change. Update maps
 * the Escape key to a way out of the current game state. Game-state changes re-apply the rotation
 * option but turn auto-rotation off during PLAY.
 */
using UnityEngine;
using System.Diagnostics;

public class MobileFeaturesManager : MonoBehaviour 
{
	public bool 				allowVibrations;
	public bool					allowRotations;
	
	public bool					isSaveBattery;

	public ResultScreenDef 					resultScreenDef;
	public TimeAttackResultScreenDef		timeAttackResultScreenDef;

	private void OnEnable () 
	{
		BallManager.onGoal += HandleGoal;
		GameStateManager.onStateChanged += HandleStateChanged;
	}

	private void OnDisable () 
	{
		BallManager.onGoal -= HandleGoal;
		GameStateManager.onStateChanged -= HandleStateChanged;
	}
	
	void Start () 
	{
		RestoreVibrationsConfig();
		RestoreRotationsConfig();
		RestoreSaveBatteryConfig();
	}
	
	private void Update()
	{
		// The back key does nothing while UI interactions are blocked.
		if (!UiManager.areInteractionsAllowed)
			return;

		if (Input.GetKeyUp(KeyCode.Menu))
		{
		}
		
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			switch (GameStateManager.gameState)
			{
			case GameStateManager.GameState.MENU:
				//Exit
				if (!Application.isEditor)
				{
					// Kill ends the process at once, so the preferences are written to disk first.
					PlayerPrefs.Save ();
					Process.GetCurrentProcess().Kill();
				}
				break;
			case GameStateManager.GameState.SETTINGS:
				// Settings and credits return to whichever state opened them.
				GameStateManager.SwitchState(GameStateManager.prevGameState);
				break;
			case GameStateManager.GameState.CREDITS:
				GameStateManager.SwitchState(GameStateManager.prevGameState);
				break;
			case GameStateManager.GameState.RESULT:
				// On the result screen, the back key runs the menu button of the screen that
				// matches the current mode.
				if (MatchManager.gameMode == MatchManager.GameMode.TIMEATTACK)
				{
					timeAttackResultScreenDef.MenuButtonAction();
				}
				
				if (MatchManager.gameMode == MatchManager.GameMode.VERSUS)
				{
					resultScreenDef.MenuButtonAction();
				}
				break;
			}
		}
	}


	//SaveBattery
	void RestoreSaveBatteryConfig()
	{
		int saveBattery = PlayerPrefs.GetInt("SaveBattery",0);
		
		// Only 1 turns saving on; the default 0 leaves it off and the frame rate at 60.
		if (saveBattery == 1)
		{
			isSaveBattery = true;
		}
		else
		{
			isSaveBattery = false;
		}
		
		RefreshFramerate();
	}
	public void SetSaveBatteryConfig(bool nSaveBattery)
	{
		isSaveBattery = nSaveBattery;
		
		int sb = 0;
		if (isSaveBattery)
		{
			sb = 1;	
		}
		PlayerPrefs.SetInt("SaveBattery",sb);

		RefreshFramerate();
	}

	//Vibrations
	void RestoreVibrationsConfig()
	{
		// Defaults to 0, so vibration is off until the player enables it.
		int vib = PlayerPrefs.GetInt("Vibrations",0);
		if (vib == 1)
		{
			allowVibrations = true;
		}
		else
		{
			allowVibrations = false;
		}
	}	
	public void SetVibrationsConfig(bool nAllowVibrations)
	{
		allowVibrations = nAllowVibrations;

		int vib = 0;
		if (allowVibrations)
		{
			// Turning vibration on vibrates once right away.
			Handheld.Vibrate();
			vib = 1;	
		}
		PlayerPrefs.SetInt("Vibrations",vib);
	}
	
	//Rotations
	void RestoreRotationsConfig()
	{
		// Unlike the other options, rotation defaults to 1, which means on.
		int rot = PlayerPrefs.GetInt("Rotations",1);

		if (rot == 1)
		{
			allowRotations = true;
		}
		else
		{
			allowRotations = false;
		}
	}
	
	public void SetRotationsConfig(bool nAllowRotations)
	{
		allowRotations = nAllowRotations;
		
		int rot = 0;
		if (allowRotations)
		{
			rot = 1;	
		}
		PlayerPrefs.SetInt("Rotations",rot);

		// A change takes effect at once, while the value restored in Start is applied only at the
		// next game-state change.
		RefreshRotations();
	}
	
	void RefreshRotations ()
	{
		
		if (allowRotations)
		{
			Screen.autorotateToLandscapeRight = true;
			Screen.autorotateToLandscapeLeft = true;
		}
		else
		{
			Screen.autorotateToLandscapeRight = false;
			Screen.autorotateToLandscapeLeft = false;
		}
	}

	//Events
	void HandleStateChanged (GameStateManager.GameState enteredState, GameStateManager.GameState prevState)
	{
		// The option is applied first and then overridden for PLAY, so auto-rotation is off during
		// play whatever the setting, and comes back when another state is entered.
		RefreshRotations();

		switch (enteredState)
		{
		case GameStateManager.GameState.PLAY:
				Screen.autorotateToLandscapeRight = false;
				Screen.autorotateToLandscapeLeft = false;
			break;
		}
	}

	void HandleGoal (int playerToScore, float ballPosY, float ballSpeed, int superHitLevel)
	{
		if (allowVibrations)
		{
			Handheld.Vibrate();
		}
	}

	void RefreshFramerate ()
	{
		if (isSaveBattery)
		{
			SetTargetFrameRate(30);	
		}
		else
		{
			SetTargetFrameRate(60);
		}
	}

	void SetTargetFrameRate(int tfr)
	{
		Application.targetFrameRate = tfr;
	}
}
