using UnityEngine;
using System;
using System.Collections.Generic;

/// Container class for the leaderstatistics required to be passed to the leaderboard. Or statistics for the leaderboard
public class LeaderStatistics : IGameData {

	public enum StatisticType {
		MonsterSlay,
		DragonSlay,
		QuestsCompleted,
		DragonSlayMoves
	};

	/// To be filled by the TitleLeaderboardData kvp with the id of the users leaderboard. "LeaderboardData"
	private const string kTitleLeaderboardDataId = "LeaderboardData";

	/// The leaderboard statictics that has been found on the title server. Will contain monster slain, dragon slain etc
	[HideInInspector]
	public List<SingleStatistic> LeaderStatisticData = new List<SingleStatistic>();

	/// Set up instance and add to the gamedata
	public static LeaderStatistics Instance { get; private set; }
	
	public void Awake() {

		/// Setup instance
		if (Instance == null) {
			Instance = this;
		}
		else if (Instance != this) {
			/// If instance already exists, then do NOT destroy, as we need to keep this instance for all our tests, and activitaes
			return;
		}
	}

	public void Start() {

		// Only new title entries get a statistic; ones already in the list keep their Amount, so a
		// refresh never resets progress.
		LeaderboardData.TitleLeaderboardDataChangedEvent += LeaderboardData_TitleLeaderboardDataChangedEvent;
		
		UserReadOnlyTitleData.userReadOnlyTitleDataChangedEvent += UserReadOnlyTitleData_userReadOnlyTitleDataChangedEvent;
	}

	/// <summary>
	/// Subscribed in Start but does nothing, so read-only title data never changes these
	/// statistics.
	/// </summary>
	private void UserReadOnlyTitleData_userReadOnlyTitleDataChangedEvent(Dictionary<string, string> userData) {



	}

	/// <summary>
	/// Statistics are only added here, never removed, so one whose id leaves the title data stays
	/// in the list.
	/// </summary>
	private void LeaderboardData_TitleLeaderboardDataChangedEvent () {

		/// We have some title data to work with. Make sure we create stats objects for each title data
		for (var i = 0; i < LeaderboardData.Instance.TitleLeaderboardData.Count; i++) {

			/// The title leaderstatistic data
			var titleData = LeaderboardData.Instance.TitleLeaderboardData[i];

			/// Find any corresponding leader stats and create them if they dont
			var leaderStat = this.LeaderStatisticData.Find(e => e.Id == titleData.Id);

			// Matching is by Id only; a changed ServerStat, Type or SingleGame on an existing Id
			// is not picked up.
			if (leaderStat == null) {
				/// Create a new one using the title data
				leaderStat = new SingleStatistic();
				leaderStat.Id = titleData.Id;
				leaderStat.ServerStatName = titleData.ServerStat;
				leaderStat.Type = GetStatType( titleData.Type );
				// 0 also stands for "no moves yet" in the lowest-moves rule of GameDragonSlainMoves.
				leaderStat.Amount = 0;
				leaderStat.LowerTarget = titleData.LowerTarget;
				leaderStat.SingleGame = titleData.SingleGame;

				LeaderStatisticData.Add(leaderStat);
			}
		}
	}

	private void CheckData() {

	}

	/// Get the enum stat type, for its corresponding name
	private StatisticType GetStatType(string name) {

		// Names are compared exactly and case-sensitively; any unknown or misspelt type falls
		// through to MonsterSlay.
		if ( name == "DragonSlay" ) {
			return StatisticType.DragonSlay;
		}

		if ( name == "QuestsCompleted" ) {
			return StatisticType.QuestsCompleted;
		}

		// The title data name "DragonSlayLowest" maps to DragonSlayMoves, so the two names differ
		// on purpose.
		if ( name == "DragonSlayLowest" ) {
			return StatisticType.DragonSlayMoves;
		}

		return StatisticType.MonsterSlay;
	}

	/// <summary>
	/// Every caller changes Amount before this runs, so a logged-out player still keeps the new
	/// local value; only the upload is skipped.
	/// </summary>
	private void ReportStat (SingleStatistic stat) {

		/// If the user is not logged in, there is no point in reporting stats
		if ( SocialManager.Instance.LoginState != SocialController.eLoginState.LoggedIn ) {
			return;
		}
		
		/// Create a calback when the leaderstat is reported or not reported
		var callback = new Action<bool> (result => {
			
			Debug.Log("Reporting Ladderstat: " + result);
		});
		
		/// Report the new leaderboard stat, that will be posted to the leaderboard when the game quits
		DebugLogger.Log("Reporting stat: "+ stat.ServerStatName + ", :" +stat.Amount);
		SocialManager.Instance.ReportLeaderboardStat(stat, callback);
	}

	/// if per game ie highest quest for this game ( doesnt factor total of all games, only highest achieved in this game )
	public void GameQuestCompleted(int amount) {

		// Only a strictly higher value is kept and reported, so calling with an equal or lower
		// count sends nothing.
		foreach ( var stat in LeaderStatisticData ) {
			/// Quest Completed, check per game
			if ( stat.Type == StatisticType.QuestsCompleted &&
			    stat.Amount < amount ) {
		
				stat.Amount = amount;

				/// Report this new stat, so when the player quits the game, the stat will be uploaded to the server and appear on the leaderboard
				this.ReportStat( stat );
			}
		}
	}

	/// When the player completes a dragon in the least amount of moves
	public void GameDragonSlainMoves(int moves) {

		// Lower is better here: a stat is replaced when it has none yet (0) or the new move count
		// is strictly below the stored one.
		foreach ( var stat in LeaderStatisticData ) {
			/// Dragon slain, keep the lowest number of moves
			if ( stat.Type == StatisticType.DragonSlayMoves &&
			    (stat.Amount == 0 || stat.Amount > moves) ) {
				
				stat.Amount = moves;
				
				/// Report this new stat, so when the player quits the game, the stat will be uploaded to the server and appear on the leaderboard
				this.ReportStat( stat );
			}
		}
	}

	/// When the player slays a dragon, take the users count
	public void GameDragonsSlainTotal(int amount) {

		foreach ( var stat in LeaderStatisticData ) {
			/// Dragons slain, keep the highest count
			if ( stat.Type == StatisticType.DragonSlay &&
			    stat.Amount < amount ) {
				
				stat.Amount = amount;
				
				/// Report this new stat, so when the player quits the game, the stat will be uploaded to the server and appear on the leaderboard
				this.ReportStat( stat );
			}
		}
	}

	/// When a user slays a monster this game and total
	public void GameMonstersSlain(int amount, int total) {

		// A MonsterSlay stat is either per game (compared with amount) or all time (compared with
		// total), chosen by SingleGame, so each stat takes at most one of the two branches.
		foreach ( var stat in LeaderStatisticData ) {
			/// Monsters slain, check per game
			if ( stat.Type == StatisticType.MonsterSlay && stat.SingleGame && stat.Amount < amount ) {
				
				stat.Amount = amount;
				
				/// Report this new stat, so when the player quits the game, the stat will be uploaded to the server and appear on the leaderboard
				this.ReportStat( stat );
			}

			if ( stat.Type == StatisticType.MonsterSlay && !stat.SingleGame && stat.Amount < total ) {
				
				stat.Amount = total;
				
				/// Report this new stat, so when the player quits the game, the stat will be uploaded to the server and appear on the leaderboard
				this.ReportStat( stat );
			}
		}
	}
}
