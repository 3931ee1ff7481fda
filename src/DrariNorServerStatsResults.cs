/*
 * Holds one set of integer game results (experience, score parts, progression, level and totals),
 * each zero until set; nothing here computes them.
 */
using UnityEngine;

public class DrariNorServerStatsResults
{
	public int GainedXP = 0;
	public int CalculatedScore = 0;
	public int BaseScore = 0;
	public int HeroBonusScore = 0;
	public int LevelBonusScore = 0;

	public int QuestProgression = 0;
	public int PlatinumProgression = 0;

	public int PlayerLevel = 0;

	public int MonstersTotal = 0;
	public int DragonsTotal = 0;
	public int HeroQuestsCompleted = 0;
}
