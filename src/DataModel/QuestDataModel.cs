/*
 * Builds a quest record from a PlayFab catalog item plus a string array that describes it. The
 * array decides whether the quest is progressive and, if so, its type and level. Target count,
 * quest type and single-game flag come from the JSON custom data, and the gem reward comes from
 * the item's bundle. Completion state always starts cleared.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace DataModel
{
	public class QuestDataModel
	{
		public const string kClassName = "quest_class";
		public const string kDailyName = "daily";
		public const string kProgresiveName = "progressive";
		
		public const string kUserDataIdAppend = "_user";
		
		public const string kQuestTypeTagName = "QuestType";
		public const string kQuestTargetTagName = "QuestTarget";
		public const string kSingleGameTagName = "SingleGame";
		
		public string itemId;
		public string name;
		public string description;
		public string questType;
		public uint numberTarget;
		public bool singleGame;
		
		public string userDataCompletedId;
		
		public uint numberCompleted;
		public uint gemsReward;
		
		public bool completed;
		public bool claimed;
		
		public bool isProgrssive;
		public string progressiveType;
		public int progressiveLevel;
		
		/// <summary>
		/// itemArray needs at least two entries, and four when the second is "progressive"; for
		/// example, element 1 "progressive" and element 3 "3" give isProgrssive true and
		/// progressiveLevel 3.
		/// </summary>
		public QuestDataModel(CatalogItem item, string[] itemArray)
		{
			description = item.Description;
			name = item.DisplayName;
			itemId = item.ItemId;
			
			isProgrssive = false;
			if(IsProgressiveQuest(itemArray[1]))
			{
				isProgrssive = true;
				progressiveType = itemArray[2];
				int.TryParse(itemArray[3], out progressiveLevel);
			}
			
			// QuestTarget, QuestType and SingleGame must all be present in the custom data;
			// singleGame is true only for the exact string "1".
			Dictionary<string, string> objects = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, string>>(item.CustomData);
		    uint.TryParse(objects[kQuestTargetTagName],  out numberTarget);
		    questType = objects[kQuestTypeTagName];
		    singleGame = objects[kSingleGameTagName].Equals("1");
		    
			userDataCompletedId = itemId + kUserDataIdAppend;
			
			completed = false;
			claimed = false;
			numberCompleted = 0;
			// The item must bundle gems, since this lookup indexes directly and throws otherwise.
			gemsReward = item.Bundle.BundledVirtualCurrencies[AccountManager.GemsIdString];
		}
		
		/// <summary>
		/// These static tests classify catalog strings; each one is an exact, case-sensitive
		/// comparison against its constant.
		/// </summary>
		public static bool IsQuestItem(string itemString)
		{
			return itemString.Equals(kClassName);
		}
		
		public static bool IsDailyQuest(string itemString)
		{
			return itemString.Equals(kDailyName);
		}
		
		public static bool IsProgressiveQuest(string itemString)
		{
			return itemString.Equals(kProgresiveName);
		}
	}
}
