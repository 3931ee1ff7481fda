using UnityEngine;
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

/// Each user has an id, and a timestamp that the id got changed. Generic because ids can be any general id that is not bound to a particular game type
[System.Serializable]
public class PlayerGameStamp {
	/// <summary>
	/// Serialised to and from the "GameTimestamps" user data as {"Data": [ ... ]}.
	/// </summary>
	public string Id;
	public DateTime Timestamp;
}

/// Player specific data contains any data that needs to be stored on the account datadictionary.
/// Data must be stored as a string, with playfab JsonSerially
/// Every time any of this data needs to be updated, the json needs to be exported, and sent - there is no partial updates of account data
/// This class handles account data that is specific for user only
public class PlayerDataGameTimestamps : IGameData {

	/// Timestamps for the each game that has a timedevent.
	private const string kGameTimestampsData = "GameTimestamps";

	private List<PlayerGameStamp> GameTimestampList = new List<PlayerGameStamp>();

	/// Set up instance 
	public static PlayerDataGameTimestamps Instance { get; private set; }
	
	/// <summary>
	/// A second instance is left in place but not made Instance, so it gets no calls through
	/// Instance.
	/// </summary>
	public void Awake() {
		
		/// Setup instance, this will NOT be added to the gamedata cache
		if (Instance == null) {
			Instance = this;
		}
	}

	public void Start() {

		UserTitleData.userTitleDataChangedEvent += UserTitleData_userTitleDataChangedEvent;
	}

	private void UserTitleData_userTitleDataChangedEvent (Dictionary<string, string> data)
	{
		// Server values overwrite local timestamps with the same id; ids only held locally are
		// kept.
		if (data.ContainsKey(kGameTimestampsData)) {
			
			/// Get the json and parse it into the data object
			var TimestampObject = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, PlayerGameStamp[]>>( data[ kGameTimestampsData  ] );
			var timestampList = TimestampObject["Data"];
			
			/// foreach timestamp, parse into the current list, and set the correct values
			for	(var i = 0; i < timestampList.Length; i++) {

				/// Get the current id from the data
				var id = timestampList[i].Id;

				var stamp = this.GameTimestampList.Find( e => e.Id == id);

				if ( stamp == null ) {
					/// New stamp, added to the list. Just let it be default with no timestamp, until we check it when requested, to see if we should trigger. 
					stamp = new PlayerGameStamp();
					stamp.Id = id;
					
					this.GameTimestampList.Add(stamp);
				}
				
				stamp.Timestamp = timestampList[i].Timestamp;
			}
		}
	}

	public bool ContainsKey(string id) {

		var stamp = this.GameTimestampList.Find(e => e.Id == id);
		return !(stamp == null);
	}

	public DateTime GetTimestamp(string id) {

		var stamp = this.GameTimestampList.Find( e => e.Id == id );

		// An unknown id reads as the current local time, not as a missing value; use ContainsKey
		// to tell them apart.
		if ( stamp == null ) {
			return DateTime.Now;
		}
	
		return stamp.Timestamp;
	}

	public void SetTimestamp(string id, DateTime timestamp) {

		var needsSave = false;

		/// Find the game time stamp, and set the new timestamp. Will create if not exists
		var stamp = this.GameTimestampList.Find( e => e.Id == id );

		if ( stamp == null ) {

			stamp = new PlayerGameStamp();
			stamp.Id = id;
			this.GameTimestampList.Add( stamp );
			needsSave = true;

		}

		/// We need to save if the times are different
		if (stamp.Timestamp != timestamp) {
			needsSave = true;
		}

		stamp.Timestamp = timestamp;
			
		/// If anything has has changed, save.
		if (needsSave) {
			SaveData();
		}
	}

	/// Save the timestamp for the users gamestamp data
	private void SaveData() {

		var s = new Dictionary<string, PlayerGameStamp[]>();

		var timestampList = GameTimestampList.ToArray();

		s.Add("Data", timestampList);

		var jsonTimestampList = PlayFab.Json.JsonWrapper.SerializeObject(s, PlayFab.Internal.PlayFabUtil.ApiSerializerStrategy);
		
		/// Send to the server
		if (AccountUserData.Instance != null)
			AccountUserData.Instance.UpdateServerUserData(kGameTimestampsData, jsonTimestampList);

	}
}
