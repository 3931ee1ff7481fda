/*
 * Builds a shop entry for a boost from a PlayFab catalog item. It copies the display fields, reads
 * the gem and "RM" prices, and pulls localisation keys, boost type, sale flag and duration out of
 * the item's CustomData JSON.
 */
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BoostsShopItemData
{
	public const string kClassName = "boost_class";
	public String itemId;
	public String itemName;
	public String description;
	public String itemClass;
	public String nameKey;
	public String descKey;
	public uint costReal;
	public uint costGems;
	public uint timeDays;

	public String boostType;
	public bool onSale;
	

	
    public BoostsShopItemData(PlayFab.ClientModels.CatalogItem item)
    {
        description = item.Description;
        itemName = item.DisplayName;
        itemId = item.ItemId;
		itemClass = item.ItemClass;

		if (item.VirtualCurrencyPrices.ContainsKey (AccountManager.GemsIdString)) {
			costGems = item.VirtualCurrencyPrices[AccountManager.GemsIdString];
		}
		if (item.VirtualCurrencyPrices.ContainsKey ("RM")) {
			costReal = item.VirtualCurrencyPrices ["RM"];
		}
		// CustomData must deserialise to a flat string-to-string map. BOOST_TYPE and BOOST_DAYS
		// are read with the indexer, so a missing key throws KeyNotFoundException, while
		// LOCAL_NAME, LOCAL_DESC and SaleItem are optional.
		Dictionary<String, String> metaData = JsonWrapper.DeserializeObject<Dictionary<String, String>>(item.CustomData);
		nameKey = GetLocaliseKey (metaData, "LOCAL_NAME", "[NONE]");
		descKey = GetLocaliseKey (metaData, "LOCAL_DESC", "[NONE]");
		boostType = metaData ["BOOST_TYPE"];
		if (metaData.ContainsKey ("SaleItem"))
		{
			bool.TryParse(metaData ["SaleItem"], out onSale);
		}
		timeDays = 0;
		// TryParse writes 0 on failure, so "7" gives 7 days and "seven" gives 0.
		uint.TryParse (metaData ["BOOST_DAYS"], out timeDays);
    }

	private String GetLocaliseKey(Dictionary<String,String> objects, String entry, String defaultString)
	{
		if (objects.ContainsKey (entry)) {
			return objects [entry];
		}
		return defaultString;
	}
}
