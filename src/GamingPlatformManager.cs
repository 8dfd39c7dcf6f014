/*
 * Keeps a local lock record for a list of achievement assets in PlayerPrefs and syncs unlocks and
 * time-attack scores with Google Play Games. Awake copies the inspector list into the working
 * list. Start loads the saved lock flags onto it and signs in automatically only if an earlier
 * sign-in was remembered. Goal and match-end events re-check the unlock conditions of locked
 * achievements. A successful unlock report clears the lock and re-saves the whole list, and
 * time-outs send the sum of both scores to the leaderboard.
 */
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames;
using UnityEngine;

public class GamingPlatformManager : MonoBehaviour
{
	public string scoreLeaderboardGpg;
	public string scoreLeaderboardGc;

	private bool isAuth;

	public List<AchievementSo> achievementsData = new List<AchievementSo>();
	List<AchievementSo> achievements = new List<AchievementSo>();


	private void OnEnable () 
	{
		TimeAttackManager.onTimeOutTriggered += HandleTimeOutTriggered;
		MatchManager.onMatchEnded += HandleMatchEnded;
		BallManager.onGoal += HandleGoal;
	}

	private void OnDisable () 
	{
		TimeAttackManager.onTimeOutTriggered -= HandleTimeOutTriggered;
		MatchManager.onMatchEnded -= HandleMatchEnded;
		BallManager.onGoal -= HandleGoal;
	}

	private void Awake()
	{
		// The list is new, but its elements are the same objects as in achievementsData, so lock
		// flags set later change those objects.
		achievements = new List<AchievementSo>(achievementsData);

		PlayGamesPlatform.DebugLogEnabled = false;
	}
	
	void Start ()
	{
		var auth = PlayerPrefs.GetInt("isAuth",0);
		// Any nonzero stored value means a previous sign-in succeeded; 0, which is also the
		// default when the key is missing, skips automatic sign-in.
		isAuth = auth == 0 ? false : true;
		// Loading runs before TryAuth, so the check after a successful sign-in sees the saved lock
		// flags.
		LoadAchievements();

		if (isAuth)
		{	
			TryAuth();
		}
	}

	void TryAuth()
	{
		PlayGamesPlatform.Instance.localUser.Authenticate((success) => {
			if (success)
			{
				CheckAchievementProgress(achievements);
				// The preference is written only on the first success, and from then on Start
				// signs in automatically.
				if (!isAuth)
				{
					isAuth = true;
					PlayerPrefs.SetInt("isAuth", 1);
				}
			}
			else
			{
				Debug.Log("GPG - Auth Failed");
			}
		});
	}

	void HandleGoal (int playerToScore, float ballPosY, float ballSpeed, int superHitLevel)
	{
		// A goal only re-checks the achievements whose condition type is one of these two.
		List<AchievementSo> achievementsToCheck = achievements.Where(element => element.achievement.unlockCondition.type == UnlockConditionsDm.UnlockConditionType.VIKING_SPIRIT ||
			element.achievement.unlockCondition.type == UnlockConditionsDm.UnlockConditionType.GOALSPEED).ToList();

		CheckAchievementProgress(achievementsToCheck);
	}

	void HandleMatchEnded (int scoreP1, int scoreP2, int playerId)
	{
		CheckAchievementProgress(achievements);
	}

	void HandleTimeOutTriggered (int scoreP1, int scoreP2)
	{
		// In time attack the leaderboard score is the combined total, e.g. 5 and 3 report 8.
		int totalScore = scoreP1+scoreP2;
		ReportScore(scoreLeaderboardGpg, totalScore);
	}

	void ReportScore(string leaderboardId , int score)
	{
		PlayGamesPlatform.Instance.ReportScore(score, leaderboardId, (bool success) => {
			Debug.Log(success ? "Reported score successfully" : "Failed to report score");
		});
	}

	void CheckAchievementProgress(List<AchievementSo> achievementsToCheck)
	{ 
		for (int i = 0; i < achievementsToCheck.Count; i++)
		{
			// Unlocked achievements are skipped, so an achievement keeps being re-checked only
			// until a report succeeds.
			if (achievementsToCheck[i].achievement.isLocked)
			{
				CheckNonIncrementalAchievementStatus(achievementsToCheck[i].achievement);
			}
		}
	}

	void CheckNonIncrementalAchievementStatus(AchievementsDm.Achievement achievement)
	{
		bool achievementIsUnlock = achievement.unlockCondition.CheckIfUnlock();
		if (achievementIsUnlock)
		{
			// Progress 100 marks a standard achievement as unlocked. The lock is cleared and saved
			// only when the report succeeds, so a failed report leaves it locked and it is tried
			// again on the next check.
			PlayGamesPlatform.Instance.ReportProgress(achievement.idGPG, 100.0, (bool success) => {
				if (success) 
				{
					achievement.isLocked = false;
					SaveAchievements();
				}
			});
		}
	}

	void CheckIncrementalAchievementStatus()
	{
	}

	void LoadAchievements()
	{
		string data = PlayerPrefs.GetString("Achievements", string.Empty);
		// Each row holds an id and a lock flag, matching the "id-flag;" entries that
		// SaveAchievements writes.
		List<List<string>> achievementsToUpdate = DataHelper.ParseData (data);

		for (int i = 0; i < achievementsToUpdate.Count; i++)
		{
			string thisID = achievementsToUpdate[i][0];
			// Get the achievement with Achievement.ID = thisID 
			List<AchievementSo> currentAchievements = achievements.Where (element => element.achievement.idGPG == thisID).ToList();

			// Ids that match no achievement, or more than one, are ignored.
			if (currentAchievements.Count == 1) 
			{	
				bool locked = true;

				// Only "0" means unlocked; any other value keeps the achievement locked.
				if (DataHelper.IntParseFast(achievementsToUpdate[i][1]) == 0) 
				{
					locked = false;	
				}
	
				currentAchievements[0].achievement.isLocked = locked;
			}
		}
	}

	void SaveAchievements()
	{
		string data = string.Empty;

		for (int i = 0; i < achievements.Count; i++) 
		{	
			string locked = "1";

			if (!achievements[i].achievement.isLocked) 
			{
				locked = "0";	
			}

			// Example: two achievements where only the first is unlocked give "idA-0;idB-1;".
			data = data + achievements[i].achievement.idGPG + "-" + locked + ";";
		}

		PlayerPrefs.SetString("Achievements", data);
	}

	public void OpenLeaderboard()
	{
		// When the player is not signed in, the button only starts sign-in and the leaderboard
		// does not open afterwards; the player has to press again.
		if (PlayGamesPlatform.Instance.localUser.authenticated)
		{
		
			PlayGamesPlatform.Instance.ShowLeaderboardUI(scoreLeaderboardGpg);
		}
		else
		{
			TryAuth();
		}
	}

	public void OpenAchievements()
	{
		if (PlayGamesPlatform.Instance.localUser.authenticated)
		{
			PlayGamesPlatform.Instance.ShowAchievementsUI();
		}
		else
		{
			TryAuth();
		}
	}

	public void ResetAchievements()
	{
		// Only the local flags are reset; nothing is sent to the service.
		for (int i = 0; i < achievements.Count; i++)
		{
			achievements[i].achievement.isLocked = true;
		}
		SaveAchievements();
	}
}
