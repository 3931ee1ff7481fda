/*
 * Turns a PlayFab hero catalog item into a hero record. Prices and bundled gems and tokens come
 * from the item's currency maps when present. Localisation keys, unlock level, order and status
 * come from its JSON custom data, and level comes from parsing the item id. The constructor ends
 * by calling UpdateAvailable, which reads HeroData for the player's level, so HeroData.Instance
 * must be ready before any hero is built. Score is filled in later from an inventory instance.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace DataModel{
	public class HeroDataModel
	{
		public const string kClassName = "hero_class";
		public const string kExtClassName = "hero_class_ext";
		public const string kVersion2ClassName = "hero_class_ver2";
		
		public const string kScoreCustomId = "hero_score";
		
		public string itemId;
		public string itemName;
		
		public uint costReal;
		public uint costVirtual;
		
		public int level;
		public uint score;
		public uint score_bonus;
		public uint order;
		public string status;
		
		public bool locked;
		
		public uint packagedGems;
		public uint packagedKeys;
		
		public string nameKey;
		public string descriptionKey;
		public string abilityNameKey;
		public string abilityDescriptionKey;
		
		public uint availableLevel;
		public bool  available;
		public bool  unavailable;
		public bool	 comingSoon;
		public bool  onSale;
		
		public HeroDataModel(CatalogItem item)
		{
			itemName = item.DisplayName;
			itemId = item.ItemId;
			
			level = GetLevelFromId(itemId);
			
			costReal = 0;
			costVirtual = 0;
			
			packagedGems = 0;
			packagedKeys = 0;
			
			// Each price stays 0 when the map or that currency key is missing, so a hero can end
			// up with neither price set.
			if(item.VirtualCurrencyPrices != null)
			{
				if(item.VirtualCurrencyPrices.ContainsKey(AccountManager.GemsIdString))
				{
					costVirtual = item.VirtualCurrencyPrices[AccountManager.GemsIdString];
				}
				if(item.VirtualCurrencyPrices.ContainsKey("RM"))
				{
					costReal = item.VirtualCurrencyPrices["RM"];
				}
			}
			if(item.Bundle != null)
			{
				Dictionary<string, uint> bundleDict = item.Bundle.BundledVirtualCurrencies;
				if(bundleDict != null)
				{
					if(bundleDict.ContainsKey(AccountManager.GemsIdString))
					{
						packagedGems = bundleDict[AccountManager.GemsIdString];
					}
					
					if(bundleDict.ContainsKey(AccountManager.TokensIdString))
					{
						packagedKeys = bundleDict[AccountManager.TokensIdString];
					}
				}
			}
			
			// Unlike the other keys, HERO_BONUS and LEVEL_UNLOCK are indexed directly and must
			// exist in the custom data; a value that fails to parse leaves 0.
			Dictionary<string, string> objects = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, string>>(item.CustomData);
		    uint.TryParse(objects["HERO_BONUS"], out score_bonus);
		    
			nameKey = GetLocaliseKey(objects, "LOCAL_NAME", "[NONE]");
			descriptionKey = GetLocaliseKey(objects, "LOCAL_DESC", "[NONE]");
			abilityNameKey = GetLocaliseKey(objects, "LOCAL_ABILITY", "[NONE]");
			abilityDescriptionKey = GetLocaliseKey(objects, "LOCAL_ABILITY_DESC", "[NONE]");
			
			uint.TryParse(objects["LEVEL_UNLOCK"], out availableLevel);
			
			// The sale flag is read only for heroes with a real-money price; otherwise onSale
			// keeps its default of false.
			if(costReal > 0 && objects.ContainsKey("SaleItem"))
			{
				bool.TryParse(objects["SaleItem"], out onSale);
			}
			
			if(objects.ContainsKey("ORDER"))
			{
				uint.TryParse(objects["ORDER"], out order);
			}
			if(objects.ContainsKey("STATUS"))
			{
				status = objects["STATUS"];
			}
			else
			{
				status = "available";	//default
			}
			
			available = true;
			if(status == "unavailable")
			{
				unavailable = true;
			}
			
			locked = true;
			
			UpdateAvailable();
		}
		
		/// <summary>
		/// Recomputes available. It stays true unless HeroData says the level lock still applies to
		/// this hero and the player's level is below availableLevel; for example, availableLevel 5
		/// with player level 3 gives false.
		/// </summary>
		public void UpdateAvailable()
		{
			available = true;
			// is this hero object still modified by the level unlock?
			bool applyLock = HeroData.Instance.CheckLevelLock(itemId);
			if(!applyLock)
			{
				return;
			}
			
			if(HeroData.Instance.LevelData.Level < availableLevel)
			{
				available = false;
			}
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
		
		/// <summary>
		/// Copies the stored hero score from the inventory instance's custom data. Convert.ToUInt32
		/// throws if the value is not a whole number in uint range, and score is left untouched
		/// when the key is absent.
		/// </summary>
		public void UpdateFromAccountInventoryInstance(PlayFab.ClientModels.ItemInstance item)
		{
			if(item.CustomData.ContainsKey(kScoreCustomId))
			{
				score = System.Convert.ToUInt32(item.CustomData[kScoreCustomId]);
			}
		}
		
		public void PushToWeb()
		{
		}
		
		/// <summary>
		/// Returns the whole id parsed as an integer, or 0 when it is not one: "12" gives 12, while
		/// "hero_12" gives 0.
		/// </summary>
		public static int GetLevelFromId(string heroId)
		{
			int idLength = heroId.Length;
			int level = 0;
			if(int.TryParse(heroId, out level))
			{
			}
			return level;
		}
	}
}
