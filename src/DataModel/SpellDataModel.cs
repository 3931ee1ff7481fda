/*
 * Builds a spell record from a PlayFab catalog item. The score bonus and the name and description
 * keys come from its JSON custom data, and the gem price comes from its currency map when present.
 * Spells start locked.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace DataModel
{
	public class SpellDataModel 
	{
		public const string kClassName = "spell_class";
		
		public string itemId;
		public string itemName;
		public string descriptionKey;
		
		public uint costGems;
		public uint scoreBonus;
		
		public string nameKey;
		
		public bool locked;
		
		public SpellDataModel(CatalogItem item)
		{
			itemName = item.DisplayName;
			itemId = item.ItemId;
			
			Dictionary<string, string> objects = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, string>>(item.CustomData);
		    // SPELL_BONUS must be present in the custom data; a value that fails to parse leaves
		    // scoreBonus at 0.
		    uint.TryParse(objects["SPELL_BONUS"], out scoreBonus);
			
			if(item.VirtualCurrencyPrices != null)
			{
				if(item.VirtualCurrencyPrices.ContainsKey(AccountManager.GemsIdString))
				{
					costGems = item.VirtualCurrencyPrices[AccountManager.GemsIdString];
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
