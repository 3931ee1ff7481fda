/*
 * Builds a loot record from a PlayFab catalog item. The token price comes from its currency map
 * when present, and the name and description keys come from its JSON custom data. It also derives
 * the user-data key that holds the collected total. Every loot record starts locked.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace DataModel
{
	public class LootDataModel 
	{
		public const string kClassName = "loot_class";
		public const string kExtClassName = "loot_class_ext";
		public const string kUserDataIdAppend = "_total";
		
		public string itemId;
		public string itemName;
		public string descriptionKey;
		
		public string userDataCollectedId;
		
		public uint costTokens;
		public uint collectedTokens;
		
		public string nameKey;
		
		public bool locked;
		
		public LootDataModel(CatalogItem item)
		{
			itemName = item.DisplayName;
			itemId = item.ItemId;
			
			Dictionary<string, string> objects = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, string>>(item.CustomData);
			
			// For an item id "x" this gives "x_total".
			userDataCollectedId = itemId + kUserDataIdAppend;
			
			// A missing price map or token price leaves costTokens at its default of 0.
			if(item.VirtualCurrencyPrices != null)
			{
				if(item.VirtualCurrencyPrices.ContainsKey(AccountManager.TokensIdString))
				{
					costTokens = item.VirtualCurrencyPrices[AccountManager.TokensIdString];
				}
			}
			
			nameKey = GetLocaliseKey(objects, "LOCAL_NAME", "[NONE]");
			descriptionKey = GetLocaliseKey(objects, "LOCAL_DESC", "[NONE]");
			
			locked = true;
		}
		
		/// <summary>
		/// Returns the custom-data value for entry, or defaultString when that key is absent.
		/// </summary>
		private string GetLocaliseKey(Dictionary<string, string> objects, string entry, string defaultString)
		{
			if(objects.ContainsKey(entry))
			{
				return objects[entry];
			}
			return defaultString;
		}
	}
}
