using UnityEngine;
using System;
using System.Collections.Generic;

/// A leaderboard for a single statistic, holding its top, friend and around-user entries
public class LeaderBoard {
	/// <summary>
	/// Boards are found by an exact, case-sensitive match on StatName.
	/// </summary>
	public string 							StatName;
	public List<LeaderboardEntry> 	Entries;
	public List<LeaderboardEntry> 	FriendEntries;
	public List<LeaderboardEntry> 	UserEntries;

	public LeaderBoard(string name) {

		this.StatName = name;
		this.Entries = new List<LeaderboardEntry> ();
		this.FriendEntries = new List<LeaderboardEntry> ();
		this.UserEntries = new List<LeaderboardEntry> ();
	}
}

/// The leaderboard details found on the title data server. These are static and server side configured
public class TitleLeaderboardData {

	/// <summary>
	/// Filled by JSON deserialisation, so field names must match the title data keys.
	/// </summary>
	public string Id;
	public string ServerStat;
	public string Type;
	public bool SingleGame;
	public bool LowerTarget;
	public string GoogleId;
	public string AppleId;
	public string SteamId;
}

/// Container class for the leaderboards. Handles the requests for leaderboards and loading on load.
public class LeaderboardData : IGameData {

	public enum BoardType {
		Top,
		AroundUser,
		Friends
	};

	/// To be filled by the TitleLeaderboardData kvp with the certain leaderboards from the titleDataServer
	/// LeaderboardData
	private const string kTitleLeaderboardDataId = "LeaderboardData";

	[HideInInspector]
	public List<LeaderBoard> 					Boards;

	[HideInInspector]
	public List<TitleLeaderboardData> 			TitleLeaderboardData = new List<TitleLeaderboardData>();

	/// Event for when the details found in users title data has been changed ( refreshed )
	public static event	Action			TitleLeaderboardDataChangedEvent;

	/// Set up instance and add to the gamedata
	public static LeaderboardData Instance { get; private set; }
	
	public void Awake() {
		
		/// Setup instance
		if (Instance == null) {
			Instance = this;
		}
		else if (Instance != this) {
			/// If instance already exists, then do NOT destroy, as we need to keep this instance for all our tests, and activitaes
			return;
		}

		// Boards is only created for the first instance; a second instance returns early and keeps
		// a null Boards.
		this.Boards = new List<LeaderBoard> ();
	}

	public void Start() {

		/// We want to know when we have some new Leaderboard titles, and create data for it if we need to
		if ( TitleData.Instance != null ) {
			// If TitleData.Instance does not exist yet when Start runs, this never subscribes and
			// the leaderboard title data is never loaded.
			TitleData.titleDataChangedEvent += TitleData_titleDataChangedEvent;
		}
	}

	/// called when the data has been refresheed about the current server titles for the user
	/// This has the leaderboard information
	private void TitleData_titleDataChangedEvent() {
		
		// Expects the value to be JSON shaped like {"Data": [ ... ]}; an empty or missing key
		// gives nothing to index, and a missing "Data" key throws on the next line.
		var leaderboardDataKVP = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, TitleLeaderboardData[]>>(TitleData.Instance.GetValueAsString(kTitleLeaderboardDataId, string.Empty));
		var leaderDataArray = leaderboardDataKVP["Data"];
		
		/// Clear the list, we will be recreating it, to only contain "current data"
		this.TitleLeaderboardData.Clear();

		/// Parse all the dat accross 
		for (var k = 0; k < leaderDataArray.Length; k++) {
			
			/// The current name of the leadboard ie monster slay, top 10, all time, quests etc
			TitleLeaderboardData leaderBoardData = leaderDataArray[k];
			// The list is rebuilt in server order; LeaderStatistics reads it by index in the
			// changed event below.
			this.TitleLeaderboardData.Add(leaderBoardData);
		}

		/// Let listeners know the new data has been changed
		if ( TitleLeaderboardDataChangedEvent != null ) {
			TitleLeaderboardDataChangedEvent();
		}
	}

	public TitleLeaderboardData GetTitleLeaderBoardById( string idName ) {
		
		var leaderData = TitleLeaderboardData.Find( e => e.Id == idName );
		return leaderData;
	}

	public bool HasLeaderboard(string statName) {

		foreach(var board in Boards) {
			if (board.StatName.Equals(statName)) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// An unknown stat returns false instead of failing, so callers can ask before any board
	/// exists.
	/// </summary>
	public bool IsPopulated(string stat, BoardType type) {

		if ( !this.HasLeaderboard( stat ) ) {
			return false;
		}

		var board = this.GetLeaderboard( stat );

		var isPopulated = false;

		switch ( type ) {

		case BoardType.Top:
			isPopulated = board.Entries.Count > 0;
			break;
		case BoardType.AroundUser:
			isPopulated = board.UserEntries.Count > 0;
			break;
		case BoardType.Friends:
			isPopulated = board.FriendEntries.Count > 0;
			break;
		}
		
		return isPopulated;
	}

	/// <summary>
	/// The board is added before the requests go out, so a repeat call while they are in flight
	/// returns early and sends no duplicate requests.
	/// </summary>
	public void CreateLeaderboard(string statName, int entryCount) {
		if (this.HasLeaderboard(statName)) {
			return;
		}

		this.Boards.Add(new LeaderBoard(statName));
	
		AccountManager.Instance.GetLeaderBoard(statName, entryCount, null);
		AccountManager.Instance.GetLeaderboardAroundUser(statName, entryCount, null);
		AccountManager.Instance.GetFriendsLeaderboard(statName, entryCount, null);
	}

	/// <summary>
	/// No HasLeaderboard check here; an unknown stat gives a null board and throws.
	/// </summary>
	public void ClearList(string stat, BoardType type) {
		
		var board = this.GetLeaderboard(stat);
		
		switch ( type ) {
			
		case BoardType.Top:
			board.Entries.Clear();
			break;
		case BoardType.AroundUser:
			board.UserEntries.Clear();
			break;
		case BoardType.Friends:
			board.FriendEntries.Clear();
			break;
		}
	}

	public List<LeaderboardEntry> GetLeaderboardType(string stat, BoardType type) {

		if (!this.HasLeaderboard(stat)) {
			return null;
		}
		
		var board = this.GetLeaderboard(stat);
		
		switch ( type ) {
			
		case BoardType.Top:
			return board.Entries;
		case BoardType.AroundUser:
			return board.UserEntries;
		case BoardType.Friends:
			return board.FriendEntries;
		}

		return null;
	}

	/// <summary>
	/// Entries are only added, never de-duplicated; call ClearList first when a board type is
	/// refilled.
	/// </summary>
	public void AddEntry(string stat, BoardType type, int pos, string name, string playfabId, int value) {

		var entry = new LeaderboardEntry();
		entry.Position = pos;
		entry.DisplayName = name;
		entry.PlayfabId = playfabId;
		entry.Value = value;

		// playfabId must not be null or the Equals call throws.
		if (playfabId.Equals(PlayFabAccountManager.Instance.playFabId)) {
			entry.IsPlayer = true;
		}

		if (GameFriendsData.Instance.IsAFriend(entry.PlayfabId)) {
			entry.IsFriend = true;
		}

		// The board must already exist through CreateLeaderboard; otherwise board is null and the
		// Add throws.
		var board = this.GetLeaderboard(stat);

		switch (type) {

		case BoardType.Top:
			board.Entries.Add(entry);
			break;
		case BoardType.AroundUser:
			board.UserEntries.Add(entry);
			break;
		case BoardType.Friends:
			board.FriendEntries.Add(entry);
			break;
		}
	}

	/// <summary>
	/// Returns null when no board matches, so public callers check HasLeaderboard first.
	/// </summary>
	private LeaderBoard GetLeaderboard(string statName) {

		foreach(var board in Boards) {

			if (board.StatName.Equals(statName)) {
				return board;
			}
		}

		return null;
	}
}
