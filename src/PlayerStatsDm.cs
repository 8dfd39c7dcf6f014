using UnityEngine;

// PlayerStatsDm gerencia as estatísticas do player
public class PlayerStatsDm : MonoBehaviour {

    // VARIABLES

    // Config
    public int timeAttackHiScore = 0;
    public int ultraHitHighestLevel = 0;
    public int goalHighestSpeed = 0;
    public int ultraHitCount = 0;
    public int superHitCount = 0;

    private GameStatsDm gameStatsDm;

	// EVENTS
    void OnEnable() {
        TimeAttackManager.onTimeOutTriggered += HandleTimeOutTriggered;
        BallManager.onSuperHit += HandleBallSuperHit;
    	BallManager.onGoal += HandleGoal;
        MatchManager.onMatchEnded += HandleMatchEnded;
    }

    void OnDisable() {
        TimeAttackManager.onTimeOutTriggered -= HandleTimeOutTriggered;
        BallManager.onSuperHit -= HandleBallSuperHit;
    	BallManager.onGoal -= HandleGoal;
        MatchManager.onMatchEnded -= HandleMatchEnded;
    }
		
    // UNITY FUNCTIONS
	void Awake () {
        gameStatsDm = Managers.DataManagers.GetComponent<GameStatsDm>();
        // Must run before any goal is handled, since HandleGoal reads gameStatsDm.
        DebugManager.AddTrace("Goal HSpeed", () => goalHighestSpeed.ToString());
    }

    void Start () {
		// Loaded in Start. Events arriving before that would be overwritten by the stored values.
		LoadData();
	}

    // SAVE HI-SCORE IN ANY FUNCTION AT ANYTIME
    void SaveHiScore() {
        // salva o quanto o cara marcou de mais na fase
        PlayerPrefs.SetInt("TaHiScore", timeAttackHiScore);
    }

    // LOAD PLAYER DATA
    void LoadData() {
        // carrega a quantidade de pontos maiores
        timeAttackHiScore = PlayerPrefs.GetInt("TaHiScore");

        ultraHitHighestLevel = PlayerPrefs.GetInt("UltraHitHighestLevel");
        goalHighestSpeed = PlayerPrefs.GetInt("GoalHighestSpeed");
        ultraHitCount = PlayerPrefs.GetInt("UltraHitCount");
        superHitCount = PlayerPrefs.GetInt("SuperHitCount");
    }

    // SAVE PLAYER DATA
    void SaveData() {
        PlayerPrefs.SetInt("UltraHitHighestLevel", ultraHitHighestLevel);
        PlayerPrefs.SetInt("GoalHighestSpeed", goalHighestSpeed);
        PlayerPrefs.SetInt("UltraHitCount", ultraHitCount);
        PlayerPrefs.SetInt("SuperHitCount", superHitCount);
    }

    // EVENTS

    void HandleMatchEnded(int scoreP1, int scoreP2, int playerId) {
        SaveData();
    }

    void HandleGoal(int playerToScore, float ballPosY, float ballSpeed, int superHitLevel) {

        // salva o highest speed
        int bs = gameStatsDm.GetLastGoalBallSpeed();
        if (goalHighestSpeed < bs)
            goalHighestSpeed = bs;

    }

    void HandleBallSuperHit(int playerId, int superHitLevel) {

        // SH Count
        if (superHitLevel == 1)
            superHitCount++;

        // UH Count
        if (superHitLevel > 1)
            ultraHitCount++;

        // UH Highest Level
        if (ultraHitHighestLevel < superHitLevel-1)
            ultraHitHighestLevel = superHitLevel-1;

    }

    void HandleTimeOutTriggered(int scoreP1, int scoreP2) {

        // calcula o score desse player para gravar caso seja new highscore
        int vitScore = scoreP1 + scoreP2;
        if (vitScore > timeAttackHiScore)
            timeAttackHiScore = vitScore;

        // salva o valor para o futuro
        SaveHiScore();
    }

    void OnApplicationQuit() {
        // PlayerPrefs writes are kept in memory until Save, so the data is flushed to disk here
        // and on pause.
        PlayerPrefs.Save();
    }

    void OnApplicationPause() {
        PlayerPrefs.Save();
    }
}
