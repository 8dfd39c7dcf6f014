/*
 * Starts the menu music a quarter second after the game enters MENU, using a TimeManager delay, so
 * a pause also holds the delay.
 */
using UnityEngine;
using DG.Tweening;

public class MusicPlayerManager : MonoBehaviour {
	public SoundAssetSo playSa;
	
	void OnEnable () {
		GameStateManager.onStateChanged += HandleStateChanged;
	}

	void OnDisable () {
		GameStateManager.onStateChanged -= HandleStateChanged;
	}

	void HandleStateChanged (GameStateManager.GameState enteredState, GameStateManager.GameState prevState) {
		switch (enteredState) {
		case GameStateManager.GameState.MENU:
			// Returning from settings or credits skips the restart.
			if (prevState == GameStateManager.GameState.SETTINGS) break;
			if (prevState == GameStateManager.GameState.CREDITS) break;

			TimeManager.DelayedAction(0.25f, delegate() {
				playSa.PlayMusic(false);
			});
			break;
		}
	}
}
