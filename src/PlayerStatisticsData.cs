using UnityEngine;
using System.Collections.Generic;
using PlayFab;
using PlayFab.Json;
using PlayFab.ClientModels;

/// Player specific data that contains player statistics. 
/// Player statistics are numerical values that are handled by playfab and store values like monster slain , quests completed etc.
/// These statistics are used to tally up the leaderboards.
/// All values are ints and are stored using a dictionary with statistic name and int value.
public class PlayerStatisticsData : MonoBehaviour {
	
	/// Contains all the players current statistics, all ints and named by string
	public Dictionary <string, int> PlayerStatistics = new Dictionary<string, int> ();

	/// Set up instance
	public static PlayerStatisticsData Instance { get; private set; }
	
	/// <summary>
	/// Unlike the IGameData classes, a second copy destroys its GameObject and the first one
	/// survives scene loads.
	/// </summary>
	void Awake() {
		
		/// Setup instance
		if (Instance == null) {
			Instance = this;
		}
		else if (Instance != this) {
			/// not used as a game cache data object
			Destroy(gameObject);
			return;
		}
		
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Replaces all statistics; Add throws if the server list holds the same name twice.
	/// </summary>
	public void ServerUpdatePlayerStatistics(List<StatisticValue> statistics) {
		
		/// Clear
		this.PlayerStatistics.Clear();
		
		foreach ( StatisticValue stat in statistics ) {
			this.PlayerStatistics.Add( stat.StatisticName, stat.Value);
		}
	}
}
