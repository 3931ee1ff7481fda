/*
 * Holds the statistics of one finished game as plain public fields: the game version, the hero
 * used, kill counts by enemy kind, scores, tower and village sizes, bonuses collected, swipe and
 * ad counts, treasure and other tallies, and a Uid. It has no methods, so whatever fills it
 * decides every value.
 */
using UnityEngine;

public class GameFinishedObject 
{
	[SerializeField] public string gameVersion;
	[SerializeField] public string heroNameUsed;
	[SerializeField] public int baseMonstersKilled;
	[SerializeField] public int advancedMonstersKilled;
	[SerializeField] public int dragonsKilled;
	[SerializeField] public int heroStrength;
	[SerializeField] public int gameScore;
	[SerializeField] public int finalScore;
	[SerializeField] public int numMaxTowers;
	[SerializeField] public int biggestVillage;
	[SerializeField] public int scrollsCollected;
	[SerializeField] public int friendsSummoned;
	[SerializeField] public int bonusGems;
	[SerializeField] public int bonusTokens;
	[SerializeField] public int gameSwipes;
	[SerializeField] public int dragonKillSwipes;
	[SerializeField] public int questCompleteSwipes;
	[SerializeField] public int adsViewed;
	[SerializeField] public int treasures;
	[SerializeField] public int skeletons;
	[SerializeField] public int wizards;
	[SerializeField] public int platinum;

	[SerializeField] public string Uid;
}
