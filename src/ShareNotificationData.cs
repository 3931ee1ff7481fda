/*
 * Tracks which item strings have already had a sharing notification shown. The list is loaded from
 * user title data under "SharingNotify", and the whole list is written back to server user data
 * whenever a new item is added. The stored JSON is an object whose "Data" field holds a string
 * array.
 */
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using PlayFab.Internal;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShareNotificationData : IGameData {

	const string kShareNotifyDataKey = "SharingNotify";
	List<string> ShownList = new List<string>();

	public static ShareNotificationData Instance { get; private set; }
	public void Awake()
	{
		if (ShareNotificationData.Instance == null) {
			ShareNotificationData.Instance = this;
		}
	}

   
    public void Start()
    {
		UserTitleData.userTitleDataChangedEvent += UserTitleData_userTitleDataChangedEvent;
    }

	private void UserTitleData_userTitleDataChangedEvent(Dictionary<string,string> data)
	{
		// The list is cleared first, so each load replaces it, and data without the key leaves it
		// empty.
		ShownList.Clear ();
		if (data.ContainsKey(kShareNotifyDataKey))
		{
			var SerializeDataObject = JsonWrapper.DeserializeObject<Dictionary<string, string[]>>(data[kShareNotifyDataKey]);
			string[] ShownItems = SerializeDataObject["Data"];
			for (int i = 0; i < ShownItems.Length; ++i)
			{
				ShownList.Add (ShownItems [i]);
			}
		}
	}
	public bool ContainsItem(String item)
	{
		String found = ShownList.Find (e => e == item);
		return found != null;
	}
	public void AddItem(String item)
	{
		// Duplicates are ignored and trigger no save.
		if (ContainsItem (item)) {
			return;
		}
		ShownList.Add (item);
		SaveData ();
	}

	void SaveData()
	{
		var SerializeDataObject = new Dictionary<string, string[]> ();
		String[] StringList = ShownList.ToArray ();
		SerializeDataObject.Add ("Data", StringList);
		string jsonResult = PlayFab.Json.JsonWrapper.SerializeObject(SerializeDataObject, PlayFabUtil.ApiSerializerStrategy);
		if (AccountUserData.Instance != null)
		{
			AccountUserData.Instance.UpdateServerUserData(kShareNotifyDataKey, jsonResult);
		}
	}
}
