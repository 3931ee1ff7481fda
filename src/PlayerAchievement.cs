/*
 * Holds one achievement's progress toward its target, plus completion and change flags.
 */
using UnityEngine;
using PlayerDefinitionData;

public class PlayerAchievement
{
	public string Id;
	public Achievements.AchievementType Type;
	public int Target;
	public int Amount;
	public string ExtraData;
	public bool Completed;
	public bool DataChanged;
}
