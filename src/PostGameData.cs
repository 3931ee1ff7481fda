using UnityEngine;
using System;
using System.Collections.Generic;

/// Handles all events that can happen after an ad was shown ( gems and keys ) or after a gift received.
public class PostGameData : IGameData {

	/// <summary>
	/// These static fields are not readonly, and the ids are the keys the timed events are
	/// registered under in TimedEventManager.
	/// </summary>
	public static string kFreeGiftId = "FreeGift";

	public static string kGemsAdViewId = "GemsAdView";

	public static string kKeysAdViewId = "KeysAdView";
	
	/// Variables below are stored in the title data ( genenic timedevent data is part of the quest class in json title data )
	private Dictionary<string, string>			TimestampData;

	/// Set up instance
	public static PostGameData Instance { get; private set; }
	
	public void Awake() {
		
		/// Setup instance
		if (Instance == null) {
			Instance = this;
		}
		else if (Instance != this) {
			return;
		}
	}

	public void Start() {

		// Created in Start, so a data change that arrives before Start runs would be overwritten
		// by this empty dictionary.
		this.TimestampData = new Dictionary<string, string>();

		/// Listen to the user read only data for a time stamp when these events are available
		UserReadOnlyTitleData.userReadOnlyTitleDataChangedEvent += UserReadOnlyTitleData_userReadOnlyTitleDataChangedEvent;

		InitialiseFreeGiftEvent();
		InitialiseAdViewEvent();
		InitialiseKeyAdViewEvent();
	}

	private void UserReadOnlyTitleData_userReadOnlyTitleDataChangedEvent (Dictionary<string, string> data) {
		if (data.ContainsKey("TimestampedData")) {
			
			/// Get the timestamps from playfab
			Dictionary<string, string> timestampData = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, string>>(data["TimestampedData"]);
			
			// The whole dictionary is replaced, so a key missing from the new data makes its event
			// read an empty timestamp.
			this.TimestampData = timestampData;
		}	
	}

	private void Update() {
	}

	private void InitialiseFreeGiftEvent() {
		
		/// Set up a timeevent for the free gift
		var getTimestamp = new Func<string>(( ) =>
		                                {
			return this.TimestampData.ContainsKey("FreeGiftTimestamp")  ? this.TimestampData["FreeGiftTimestamp"] : string.Empty;
		});
		
		/// Create the event
		var activeMonsterTimedEvent = new TimedGameEvent(TimedEventManager.TimedEventType.EndTime, getTimestamp);
		
		/// Store the event in the timed event manager
		TimedEventManager.Instance.AddGameTimedEvent(PostGameData.kFreeGiftId, activeMonsterTimedEvent);

	}

	private void InitialiseAdViewEvent() {
		
		/// Set up a timeevent for the gems ad view
		var getTimestamp = new Func<string>(( ) =>
		                                    {
			return this.TimestampData.ContainsKey("GemsAdTimestamp")  ? this.TimestampData["GemsAdTimestamp"] : string.Empty;
		});
		
		/// Create the event
		var activeMonsterTimedEvent = new TimedGameEvent(TimedEventManager.TimedEventType.EndTime, getTimestamp);
		
		/// Store the event in the timed event manager
		TimedEventManager.Instance.AddGameTimedEvent(PostGameData.kGemsAdViewId, activeMonsterTimedEvent);
	}

	private void InitialiseKeyAdViewEvent() {
		
		/// Set up a timeevent for the keys ad view
		var getTimestamp = new Func<string>(( ) =>
		                                    {
			return this.TimestampData.ContainsKey("KeysAdTimestamp")  ? this.TimestampData["KeysAdTimestamp"] : string.Empty;
		});
		
		/// Create the event
		var activeMonsterTimedEvent = new TimedGameEvent(TimedEventManager.TimedEventType.EndTime, getTimestamp);
		
		/// Store the event in the timed event manager
		TimedEventManager.Instance.AddGameTimedEvent(PostGameData.kKeysAdViewId, activeMonsterTimedEvent);
	}
}
