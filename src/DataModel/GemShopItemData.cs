/*
 * Builds a gem-pack shop entry from a PlayFab catalog item. The bundled gem amount and the "RM"
 * price come from the item's currency maps. The bonus, the sale flag and the name key come from
 * the item's JSON custom data.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace DataModel
{
	public class GemShopItemData 
	{
		public const string kClassName = "currency_pack";
		public const string kOfferPackClassName = "offer_pack";
		
		public string itemId;
		public string itemName;
		public string description;
		public string itemClass;
		
		public uint costReal;
		public uint valueGems;
		public uint bonusAmount;
		public bool onSale;
		
		public bool bestValue;
		public bool mostPopular;
		
		public string nameKey;
		
		public GemShopItemData(CatalogItem item)
		{
			description = item.Description;
			itemName = item.DisplayName;
			itemId = item.ItemId;
			itemClass = item.ItemClass;
			
			// Both lookups index directly, so the item must bundle gems and carry an "RM" price,
			// or the constructor throws.
			valueGems = item.Bundle.BundledVirtualCurrencies[AccountManager.GemsIdString];
			costReal = item.VirtualCurrencyPrices["RM"];
			
			bonusAmount = 0;
			onSale = false;
			
			// CustomData must be a flat JSON object of string values that contains Bonus and
			// SaleItem; a value that fails to parse leaves 0 or false.
			Dictionary<string, string> objects = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, string>>(item.CustomData);
		    uint.TryParse(objects["Bonus"], out bonusAmount);
		    bool.TryParse(objects["SaleItem"], out onSale);
			
			nameKey = GetLocaliseKey(objects, "LOCAL_NAME", "[NONE]");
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
