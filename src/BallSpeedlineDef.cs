/*
 * Runs each child particle emitter through its own random on/off cycle. Awake collects the
 * emitters, and StartSpeedlines gives each one a random first delay. After that, displaySpeedline
 * and hideSpeedline schedule each other through TimeManager.DelayedAction. The isPlaying flag
 * keeps the chain going, and StopSpeedlines clears it, turns emission off and kills each pending
 * step. While enabled, TimeManager pause toggles pause or resume every emitter.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using DG.Tweening;

public class BallSpeedlineDef : MonoBehaviour {

	/// <summary>
	/// Min (x) and max (y) seconds that an emitter's emission stays on, passed to Random.Range.
	/// </summary>
	public Vector2 activatedTimeRange;
	/// <summary>
	/// Min and max seconds that emission stays off; StartSpeedlines also uses x alone as the bound
	/// for the first delay.
	/// </summary>
	public Vector2 pauseTimeRange;

	private List<ParticleSystem> mParticleSystems;
	/// <summary>
	/// The pending step of each emitter's chain, killed on stop so an old chain cannot run on.
	/// </summary>
	private TimeManager.Action[] pendingActions;
	private bool isPlaying;

# region Unity Messages

	void OnEnable () {
		TimeManager.onToggledPause += HandlePause;
	}

	void OnDisable () {
		TimeManager.onToggledPause -= HandlePause;
	}

	void Awake () {
		mParticleSystems = GetComponentsInChildren<ParticleSystem>().ToList();
		// Holds one slot per emitter, indexed the same as mParticleSystems.
		pendingActions = new TimeManager.Action[mParticleSystems.Count];
	}

# endregion

# region Private Handlers
	
	private void HandlePause( bool isPause) {
		if (isPause) {
			for (int i = 0; i < mParticleSystems.Count; ++i) {
				mParticleSystems[i].Pause();
			}
		} else {
			for (int i = 0; i < mParticleSystems.Count; ++i) {
				mParticleSystems[i].Play();
			}
		}
	}

#endregion

# region Private logics

	private void SetEmissionRate( float emissionRate) {
		for (int i = 0; i < mParticleSystems.Count; ++i) {
			mParticleSystems[i].emissionRate = emissionRate;
		}
	}

	private void SetEmissionStatus( bool isEnable) {
		for (int i = 0; i < mParticleSystems.Count; ++i) {
			mParticleSystems[i].enableEmission = isEnable;
		}
	}

	private void displaySpeedline( int i){
		// Ends this emitter's chain if StopSpeedlines ran before this step fired.
		if (!isPlaying)
		{
			return;
		}
		mParticleSystems[i].enableEmission = true;
		pendingActions[i] = TimeManager.DelayedAction(
			Random.Range(activatedTimeRange.x, activatedTimeRange.y),
			()=>{
				hideSpeedline(i);
			}
		);
	}

	private void hideSpeedline( int i){
		if (!isPlaying)
		{
			return;
		}
		mParticleSystems[i].enableEmission = false;
		pendingActions[i] = TimeManager.DelayedAction(
			Random.Range(pauseTimeRange.x, pauseTimeRange.y),
			()=>{
				displaySpeedline(i);
			}
		);
	}

#endregion

# region Public Methods

	public void StartSpeedlines () {
		if (isPlaying)
		{
			return;
		}
		for (int i = 0; i < mParticleSystems.Count; ++i) {
			// Copies i so each closure captures its own index rather than the shared loop
			// variable.
			int psId = i;
			// The first delay falls between 0 and pauseTimeRange.x, so with x = 2 the emitters
			// start staggered within about 2 seconds.
			pendingActions[psId] = TimeManager.DelayedAction(
				Random.value*pauseTimeRange.x,
				()=>{
					displaySpeedline(psId);
				}
			);
		}
		isPlaying = true;
	}
	public void StopSpeedlines () {
		for (int i = 0; i < mParticleSystems.Count; ++i) {
			mParticleSystems[i].enableEmission = false;
			// A slot is still null if StartSpeedlines has never run.
			if (pendingActions[i] != null) pendingActions[i].Kill();
		}
		isPlaying = false;
	}

#endregion

}
