/*
 * Keeps per-player done flags for named notifications, loaded from account user data as JSON whose
 * "Data" field holds an array of name and done pairs. GetEntry and SetEntry create missing entries
 * and mark the set dirty. SaveNotifications sends the whole list to the server only when it is
 * dirty, then clears the flag. A server data change replaces the local list, discarding unsaved
 * flags.
 */
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using PlayFab.Internal;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SingleNotificationObject
{
	public String Name;
	public bool Done;
}

public class UserNotificationData : IGameData {

	[HideInInspector]
	public SingleNotificationObject[] GameNotificationsUserData;

	List<SingleNotificationObject> GameNotifications = new List<SingleNotificationObject>();
	bool dataChanged = false;


	public static UserNotificationData Instance { get; private set; }

	public void Awake()
	{
		if (UserNotificationData.Instance == null) {
			// Store the instance of the script when the game is initialised
			UserNotificationData.Instance = this;
		} else if (UserNotificationData.Instance != this) {
			return;
		}

	}

    public void Start()
    {
		AccountUserData.userGameNotificationsDataChanged += AccountUserData_userGameNotificationsDataChanged;
    }

	public void SaveNotifications()
	{
		if (dataChanged) {
			var SerializeDataObject = new Dictionary<string, SingleNotificationObject[]> ();
			SingleNotificationObject[] actionsUserData = new SingleNotificationObject[GameNotifications.Count];
			for(int i = 0; i < GameNotifications.Count; ++i)
			{
				actionsUserData[i] = GameNotifications[i];
			}
			SerializeDataObject.Add ("Data", actionsUserData);
			string jsonResult = PlayFab.Json.JsonWrapper.SerializeObject(SerializeDataObject, PlayFabUtil.ApiSerializerStrategy);
			if (AccountUserData.Instance != null)
			{
				AccountUserData.Instance.UpdateGameNotification(jsonResult);
			}
			dataChanged = false;
		}
	}

	public bool GetEntry(String entryName)
	{
		// An unknown name is added as not done and marks the data dirty, so a read alone can
		// trigger the next save.
		SingleNotificationObject entry = GameNotifications.Find (e => e.Name.Equals(entryName) );
		if (entry == null) {
			entry = new SingleNotificationObject ();
			entry.Name = entryName;
			entry.Done = false;
			//also ensures we're adding a new item void
			dataChanged = true;
			GameNotifications.Add (entry);
		}
		return entry.Done;
	}

	public void SetEntry(String entryName, bool status)
	{
		SingleNotificationObject entry = GameNotifications.Find (e => e.Name.Equals(entryName) );
		if (entry == null) {
			entry = new SingleNotificationObject ();
			entry.Name = entryName;
			//also ensures we're adding a new item void
			dataChanged = true;
			GameNotifications.Add (entry);
		}
		// Setting an existing entry to its current value leaves the dirty flag alone, so repeated
		// identical calls cause no write.
		if (entry.Done != status) {
			dataChanged = true;
		}
		entry.Done = status;
	}



	void AccountUserData_userGameNotificationsDataChanged ()
	{
		// The stored JSON needs a "Data" key, and UpdateNotificationsData adds its objects to the
		// local list by reference.
		var SerializeDataObject = JsonWrapper.DeserializeObject<Dictionary<string, SingleNotificationObject[]>>(AccountUserData.Instance.UserDataGameNotifications);
		GameNotificationsUserData = SerializeDataObject["Data"];
		UpdateNotificationsData ();

	}

	void UpdateNotificationsData()
	{
		GameNotifications.Clear ();
		foreach (var singleNotificationObject in GameNotificationsUserData) {
			GameNotifications.Add(singleNotificationObject);
		}
	}



}
