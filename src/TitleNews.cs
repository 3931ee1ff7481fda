/*
 * Filters title news items into a map by news id and tracks which ones have been viewed. Only
 * "simple" items that pass their check are kept. Viewed ids load from user title data under
 * "NewsItemsViewed". Marking an item viewed prunes viewed entries whose id is no longer in the
 * news map, then writes the whole list back to server user data. GetGameNewsId returns the first
 * unviewed id in the map's enumeration order.
 */
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using PlayFab.Internal;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GameNewsDataObject
{
	public String type;
	public String checkType;
	public String checkValue;
	public String bodyEN;
	public String bodyFR;
	public String bodyIT;
	public String bodyGE;
	public String bodySP;
	public String newsRewardId;
	public String rewardId;
	public int rewardCount;
}

[Serializable]
public class SingleNewsViewedObject
{
	public String Id;
	public bool Viewed;
	public System.DateTime Timestamp;
}

public class TitleNewsData : IGameData {

	const string kNewsViewedData = "NewsItemsViewed";

	Dictionary<String,GameNewsDataObject> NewsItems = new Dictionary<String, GameNewsDataObject>();
	List<SingleNewsViewedObject> ViewedList = new List<SingleNewsViewedObject>();

	public static TitleNewsData Instance { get; private set; }
	public void Awake()
	{
		if (TitleNewsData.Instance == null) {
			TitleNewsData.Instance = this;
		}
	}

    public void Start()
    {
		UserTitleData.userTitleDataChangedEvent += UserTitleData_userTitleDataChangedEvent;
    }

	public void DidViewNewsItem(String newsId)
	{
		if (HasViewed (newsId)) {
			return;
		}
		SingleNewsViewedObject item = new SingleNewsViewedObject ();
		item.Id = newsId;
		item.Viewed = true;
		item.Timestamp = System.DateTime.Now;
		ViewedList.Add (item);
		bool doneDeletions = false;

		//remove out dated entries
		while (!doneDeletions) {
			// Each pass removes at most one stale entry and restarts the scan, since setting i to
			// Count ends the for loop. This repeats until a full pass removes nothing. For
			// example, with ids A, B and C where only B is in NewsItems, the passes remove A, then
			// C, and then a clean pass stops. The item just added is itself removed if its id is
			// not a loaded news item.
			doneDeletions = true;
			for(int i = 0; i < ViewedList.Count; ++i)
			{
				SingleNewsViewedObject viewedNews = ViewedList[i];
				if(!NewsItems.ContainsKey(viewedNews.Id))
				{
					ViewedList.Remove(viewedNews);
					doneDeletions = false;
					i = ViewedList.Count;
				}
			}
		}

		var SerializeDataObject = new Dictionary<string, SingleNewsViewedObject[]> ();
		SingleNewsViewedObject[] newsArray = ViewedList.ToArray ();
		SerializeDataObject.Add ("Data", newsArray);
		string jsonResult = PlayFab.Json.JsonWrapper.SerializeObject(SerializeDataObject, PlayFabUtil.ApiSerializerStrategy);
		if (AccountUserData.Instance != null)
		{
			AccountUserData.Instance.UpdateServerUserData(kNewsViewedData, jsonResult);
		}
	}

	public String GetGameNewsId()
	{
		// Returns an empty string when every item has been viewed or none is loaded.
		String newsKey = String.Empty;
		//lookup first non-viewed one
		System.DateTime bestTimestamp = DateTime.Now;
		foreach (String Id in NewsItems.Keys) {
			if(!HasViewed(Id))
			{
				return Id;
			}
		}
		return newsKey;

	}

	public GameNewsDataObject GetGameNewsObject(String id)
	{
		if (NewsItems.ContainsKey (id)) {
			return NewsItems [id];
		}
		return null;
	}

	bool HasViewed(String id)
	{
		foreach (SingleNewsViewedObject newsObject in ViewedList) {
			if(newsObject.Id == id)
			{
				return true;
			}
		}
		return false;
	}

	void UserTitleData_userTitleDataChangedEvent(Dictionary<string,string> data)
	{
		// Timestamps are not restored on load, so reloaded entries keep the default DateTime, and
		// duplicate ids in the stored data are kept once.
		ViewedList.Clear ();
		if (data.ContainsKey(kNewsViewedData))
		{
			var SerializeDataObject = JsonWrapper.DeserializeObject<Dictionary<string, SingleNewsViewedObject[]>>(data[kNewsViewedData]);
			SingleNewsViewedObject[] newsList = SerializeDataObject["Data"];
			for (int i = 0; i < newsList.Length; ++i)
			{
				String newsId = newsList[i].Id;
				if(!HasViewed(newsId))
				{
					SingleNewsViewedObject item = new SingleNewsViewedObject ();
					item.Id = newsId;
					item.Viewed = true;
					ViewedList.Add (item);
				}
			}
		}
	}

	public void AddNewsItem(TitleNewsItem item)
	{

		GameNewsDataObject newsObject = JsonWrapper.DeserializeObject<GameNewsDataObject> (item.Body);
		if ( newsObject.type != "simple")
		{
			return;
		}
		// A null or empty checkType passes, while an unknown checkType fails and the item is
		// dropped.
		if (newsObject.checkType != null && newsObject.checkType != string.Empty) {
			bool checkOk = false;
			switch (newsObject.checkType) {
			case "none":
				checkOk = true;
				break;
			case "created":
				checkOk = CheckCreated (newsObject.checkValue);
				break;
			}
			if(!checkOk)
			{
				return;
			}
		}

		if (NewsItems.ContainsKey (item.NewsId)) {
			NewsItems [item.NewsId] = newsObject;
		} else {
			NewsItems.Add(item.NewsId, newsObject);
		}
	}

	bool CheckCreated(String dtString)
	{
		//pasre out a date/time from the string
		DateTime dt = System.DateTime.Now;

		// Unparseable strings fail. Otherwise the check passes only when the account was created
		// at or before the given time; a value one day before creation fails.
		if (!System.DateTime.TryParse (dtString, out dt)) {
			//bad item
			return false;
		}

		//check local data created time
		if (dt.CompareTo (AccountData.Instance.Created) == -1) {
			//Actual user Created is earlier than the time specified
			return false;
		}
		return true;
	}
}
