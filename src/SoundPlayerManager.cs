/*
 * Turns game events into sounds played through the shared SoundManager. The events are ball hits,
 * wall hits, goals, ultra catches, coin flips, match end, button presses and per-player super-hit
 * failures. Awake looks up the managers through the static objects that Managers sets in its
 * earlier Awake. OnEnable subscribes to static events and to the events of players 0 and 1, and
 * OnDisable removes the same handlers. A super hit of level 2 or more starts a charge sequence
 * whose second half plays after a pausable delay.
 */
using UnityEngine;
using DG.Tweening;

public class SoundPlayerManager : MonoBehaviour {
	PlayerManager playerManager;
	BallManager ballManager;
	SoundManager soundManager;

	public SoundAssetSo hitSa;
	public SoundAssetSo superHitSa;
	public SoundAssetSo superHitFailSa;
	public SoundAssetSo wallHitSa;
	public SoundAssetSo chargingSa;
	public SoundAssetSo doubleSuperHitSa;
	public SoundAssetSo crowdReactionSa;
	public SoundAssetSo goalSa;
	public SoundAssetSo ballSpawningSa;
	public SoundAssetSo voiceAttackSa;
	public SoundAssetSo crowdMadSa;
	public SoundAssetSo matchStartSa;
	public SoundAssetSo coinFlipSa;
	public SoundAssetSo buttonClickedSa;
	public SoundAssetSo buttonReleasedSa;

	/// <summary>
	/// Holds the pending double-super-hit delay so that a time-attack match end can cancel it. It
	/// is replaced on every super hit of level 2 or more.
	/// </summary>
	TimeManager.Action chargeDelayedAction = new TimeManager.Action();

	void OnEnable () {
		MatchManager.onMatchEnded += HandleMatchEnded;

		CoinDef.onCoinFlipped += HandleCoinFlipped;
		CoinDef.onCoinFlipStarted += HandleCoinFlipStarted;

		BallManager.onGoal += HandleGoal;
		BallManager.onUltraCatch += HandleUltraCatch;
		
		BallManager.onSuperHit += HandleBallSuperHit;
		BallManager.onNormalHit += HandleBallNormalHit;
		BallManager.onWallHit += HandleBallWallHit;

		BallManager.onStateChanged += HandleBallStateChanged;
		// Instance events on each player. This relies on playerManager being set in Awake, which
		// Unity runs before OnEnable on the same component, and on both players existing.
		playerManager.players[0].onSuperHitFail += HandlePlayerSuperHitFail;
		playerManager.players[1].onSuperHitFail += HandlePlayerSuperHitFail;

		ButtonDef.onButtonClicked += HandleButtonClicked;
		ButtonDef.onButtonReleased += HandleButtonReleased;
	}

	void OnDisable () {
		MatchManager.onMatchEnded -= HandleMatchEnded;
		
		CoinDef.onCoinFlipped -= HandleCoinFlipped;
		CoinDef.onCoinFlipStarted -= HandleCoinFlipStarted;

		BallManager.onGoal -= HandleGoal;
		BallManager.onUltraCatch -= HandleUltraCatch;

		BallManager.onSuperHit -= HandleBallSuperHit;
		BallManager.onNormalHit -= HandleBallNormalHit;
		BallManager.onWallHit -= HandleBallWallHit;
		
		BallManager.onStateChanged -= HandleBallStateChanged;
		playerManager.players[0].onSuperHitFail -= HandlePlayerSuperHitFail;
		playerManager.players[1].onSuperHitFail -= HandlePlayerSuperHitFail;

		ButtonDef.onButtonClicked -= HandleButtonClicked;
		ButtonDef.onButtonReleased -= HandleButtonReleased;
	}

	void Awake () {
		playerManager = Managers.GameManagers.GetComponent<PlayerManager>();
		ballManager = Managers.GameManagers.GetComponent<BallManager>();
		soundManager = Managers.SoundManagers.GetComponent<SoundManager>();
	}

	#region Handler
	void HandleButtonClicked () {
		soundManager.PlaySound(buttonClickedSa);
	}

	void HandleButtonReleased () {
		soundManager.PlaySound(buttonReleasedSa);
	}

	void HandleMatchEnded (int scoreP1, int scoreP2, int playerId) {
		// matchStartSa plays again 0.8 s after the match ends, through a TimeManager delay that a
		// pause postpones.
		TimeManager.DelayedAction(0.8f, delegate() {
			soundManager.PlaySound(matchStartSa);
		});

		// Only in time-attack mode does a match end cancel a pending charge, so DoubleSuperHit
		// does not play after it.
		if (MatchManager.gameMode == MatchManager.GameMode.TIMEATTACK) {
			chargeDelayedAction.Kill();
		}
	}

	void HandleCoinFlipStarted () {
		soundManager.PlaySound(coinFlipSa);
	}

	void HandleCoinFlipped (int playerId) {
		soundManager.PlaySound(matchStartSa);
	}

	void HandleBallStateChanged (BallManager.BallState nState, BallManager.BallState oState, int playerId) {
		switch (nState) {
		case BallManager.BallState.SPAWN:
			soundManager.PlaySound(ballSpawningSa);
			break;
		}
	}

	void HandleUltraCatch () {
		soundManager.PlaySound(crowdMadSa);
	}

	void HandleGoal (int playerToScore, float ballPosY, float ballSpeed, int superHitLevel) {
		soundManager.PlaySound(crowdReactionSa);
		soundManager.PlaySound(goalSa);
	}

	void HandlePlayerSuperHitFail () {
		soundManager.PlaySound(superHitFailSa);
	}

	void HandleBallNormalHit (int playerId) {
		soundManager.PlaySound(hitSa);
	}

	void HandleBallSuperHit (int playerId, int superHitLevel) {
		// Level 0 or 1 plays a single hit sound. Higher levels play the charging, crowd and voice
		// sounds now, and after ballManager.multiSuperHitChargeTime play the hit and double-hit
		// sounds.
		if (superHitLevel <= 1)	soundManager.PlaySound(superHitSa);
		else {
			// The returned source is kept so that DoubleSuperHit stops exactly the charging sound.
			AudioSource chargingAs = soundManager.PlaySound(chargingSa);
			soundManager.PlaySound(crowdReactionSa);
			soundManager.PlaySound(voiceAttackSa);

			chargeDelayedAction = TimeManager.DelayedAction(ballManager.multiSuperHitChargeTime, delegate() {
				DoubleSuperHit(chargingAs);
			});
		}
	}
	
	void DoubleSuperHit (AudioSource chargingAs) {
		soundManager.StopSound(chargingAs);
		soundManager.PlaySound(superHitSa);
		soundManager.PlaySound(doubleSuperHitSa);
	}

	void HandleBallSuperHitFail () {
		soundManager.PlaySound(superHitFailSa);
	}

	void HandleBallWallHit (float ballSpeed) {
		soundManager.PlaySound(wallHitSa);
	}
	#endregion
}
