/*
 * Builds a token-pack record from a PlayFab catalog item: the token amount comes from its bundle,
 * and the optional gem and real-money prices from its price map.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

namespace DataModel
{
	public class TokenDataModel
	{
		public const string kClassName = "token_pack";
		
		public string itemId;
		public string itemName;
		public string description;
		
		public uint costGems;
		public uint costRealMoney;
		public uint valueTokens;
		
		public TokenDataModel(CatalogItem item)
		{
			description = item.Description;
			itemName = item.DisplayName;
			itemId = item.ItemId;
			
			// The bundle must contain tokens and VirtualCurrencyPrices must be non-null; a missing
			// price leaves that cost at 0.
			valueTokens = item.Bundle.BundledVirtualCurrencies[AccountManager.TokensIdString];
			
			if (item.VirtualCurrencyPrices.ContainsKey(AccountManager.GemsIdString)) 
			{
				costGems = item.VirtualCurrencyPrices[AccountManager.GemsIdString];
			}
			if(item.VirtualCurrencyPrices.ContainsKey("RM"))
			{
				costRealMoney = item.VirtualCurrencyPrices["RM"];
			}
		}
	}
}
