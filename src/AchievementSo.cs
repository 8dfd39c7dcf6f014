/*
 * Asset type holding one AchievementsDm.Achievement, so each achievement can be stored as its own
 * ScriptableObject.
 */
using UnityEngine;

public class AchievementSo : ScriptableObject
{
	public AchievementsDm.Achievement achievement;
}
