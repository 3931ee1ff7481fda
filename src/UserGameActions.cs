/*
 * Keeps per-player counters of named game actions, loaded from account user data as JSON whose
 * "Data" field holds an array of name and count pairs. GetEntry and IncrementEntry create missing
 * entries and mark the set dirty. SaveActions sends the whole list to the server only when it is
 * dirty, then clears the flag. A server data change replaces the local list, discarding unsaved
 * counts.
 */
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using PlayFab.Internal;
using System;
using System.Collections.Generic;
using UnityEngine;

/*
 * An in-game settable state for actions performed by the player
 */
[Serializable]
public class SingleGameActionObject
{
	public String Name;
	public int Count;
}

public class UserGameActionData : IGameData
{

	[HideInInspector]
	public SingleGameActionObject[] GameActionsUserData;

	List<SingleGameActionObject> GameActions = new List<SingleGameActionObject>();
	bool dataChanged = false;

	public enum eActions
	{
		OpenedGemShop,
		OpenedOffer,
		OpenedEmpire,
		OpenedScrolls,
		OpenedLoot,
		OpenedQuests,
		ChangedSpells,
		OpenedLootKeys,
		OpenedKeyShop
	}


	public static UserGameActionData Instance { get; private set; }

	public void Awake()
	{
		if (UserGameActionData.Instance == null) {
			// Store the instance of the script when the game is initialised
			UserGameActionData.Instance = this;
		} else if (UserGameActionData.Instance != this) {
			return;
		}

	}

    public void Start()
    {
		AccountUserData.userGameActionsDataChanged += AccountUserData_userGameActionsDataChanged;
    }

	public void SaveActions()
	{
		if (dataChanged) {
			var SerializeDataObject = new Dictionary<string, SingleGameActionObject[]> ();
			SingleGameActionObject[] actionsUserData = new SingleGameActionObject[GameActions.Count];
			for(int i = 0; i < GameActions.Count; ++i)
			{
				actionsUserData[i] = GameActions[i];
			}
			SerializeDataObject.Add ("Data", actionsUserData);
			string jsonResult = PlayFab.Json.JsonWrapper.SerializeObject(SerializeDataObject, PlayFabUtil.ApiSerializerStrategy);
			if (AccountUserData.Instance != null)
			{
				AccountUserData.Instance.UpdateGameActions(jsonResult);
			}
			dataChanged = false;
		}
	}

	public int GetEntry(String entryName)
	{
		// Reading an unknown name adds it with a count of 0 and marks the data dirty, so even a
		// read can make the next SaveActions write.
		SingleGameActionObject entry = GameActions.Find (e => e.Name.Equals(entryName) );
		if (entry == null) {
			entry = new SingleGameActionObject ();
			entry.Name = entryName;
			entry.Count = 0;
			//also ensures we're adding a new item void
			dataChanged = true;
			GameActions.Add (entry);
		}
		return entry.Count;
	}

	public void IncrementEntry(String entryName)
	{
		// Matching uses string Equals, so it is case-sensitive; a new entry starts at 0, and this
		// call takes it to 1.
		SingleGameActionObject entry = GameActions.Find (e => e.Name.Equals(entryName) );
		if (entry == null) {
			entry = new SingleGameActionObject ();
			entry.Name = entryName;
			//also ensures we're adding a new item void
			dataChanged = true;
			GameActions.Add (entry);
		}

		entry.Count++;
		dataChanged = true;
	}

	void AccountUserData_userGameActionsDataChanged ()
	{
		// The stored JSON must hold a "Data" key, or the indexer throws.
		var SerializeDataObject = JsonWrapper.DeserializeObject<Dictionary<string, SingleGameActionObject[]>>(AccountUserData.Instance.UserDataGameActions);
		GameActionsUserData = SerializeDataObject["Data"];
		UpdateActionsData ();

	}

	void UpdateActionsData()
	{
		// The deserialised objects are added by reference, so increments also change the matching
		// elements of GameActionsUserData.
		GameActions.Clear ();
		foreach (var singleGameActionObject in GameActionsUserData) {
			GameActions.Add(singleGameActionObject);
		}
	}
		
}
