/*
 * Builds a subscription shop entry from a PlayFab catalog item. Optional gem and real-money prices
 * come from its currency map. The sale flag, name and description keys, reward type, reward days
 * and reward count come from its JSON custom data.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

public class SubscriptionsShopItemData
{
	public const string kClassName = "boostsub_class";
	
	public string itemId;
	public string itemName;
	public string description;
	public string itemClass;
	
	public string nameKey;
	public string descKey;
	
	public uint costReal;
	public uint costGems;
	
	public uint rewardDays;
	public uint rewardCount;
	
	public string rewardType;
	
	public bool onSale;
	
	public SubscriptionsShopItemData(CatalogItem item)
	{
		description = item.Description;
		itemName = item.DisplayName;
		itemId = item.ItemId;
		itemClass = item.ItemClass;
		
		// VirtualCurrencyPrices must be non-null here; a missing currency leaves that price at 0.
		if(item.VirtualCurrencyPrices.ContainsKey(AccountManager.GemsIdString))
		{
			costGems = item.VirtualCurrencyPrices[AccountManager.GemsIdString];
		}
		if(item.VirtualCurrencyPrices.ContainsKey("RM"))
		{
			costReal = item.VirtualCurrencyPrices["RM"];
		}
		
		Dictionary<string, string> objects = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, string>>(item.CustomData);
		
		// The sale flag is optional; when it is absent or fails to parse, onSale stays false.
		if(objects.ContainsKey("SaleItem"))
		{
			bool.TryParse(objects["SaleItem"], out onSale);
		}
		
		nameKey = GetLocaliseKey(objects, "LOCAL_NAME", "[NONE]");
		descKey = GetLocaliseKey(objects, "LOCAL_DESC", "[NONE]");
		
		// REWARD_TYPE, BOOST_DAYS and REWARD_COUNT are indexed directly and must exist; numbers
		// that fail to parse leave 0.
		rewardType = objects["REWARD_TYPE"];
		rewardDays = 0u;
		rewardCount = 0u;
	    uint.TryParse(objects["BOOST_DAYS"], out rewardDays);
		uint.TryParse(objects["REWARD_COUNT"], out rewardCount);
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
