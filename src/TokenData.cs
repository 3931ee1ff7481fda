/*
 * Tracks the token shop packs from the catalog, sorted by token value, and the player's current
 * token balance. The balance comes from account currency updates, which raise
 * tokenCurrencyChangedEvent only when the value differs. It also comes from the "OpenTokens" cloud
 * script response, which sets the balance without raising the event.
 */
using DataModel;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public class TokenData : IGameData {

	protected List<TokenDataModel> tokenData;	

    public static TokenData Instance { get; private set; }
	
	public int NumTokenShopItems {
		get { return tokenData.Count; }
	}

	public int Tokens
	{
		get;
		private set;
	}

    public delegate void TokenDataChangedDelegate();
    public event TokenDataChangedDelegate tokenDataChangedEvent;

    public delegate void TokenCurrencyChangedDelegate();
    public event TokenCurrencyChangedDelegate tokenCurrencyChangedEvent;

	public void Awake()
	{
		if (Instance == null) {
			// Store the instance of the script when the game is initialised
			Instance = this;
		} else if (Instance != this) {
			return;
		}
		tokenData = new List<TokenDataModel>();
	}

    public void Start()
    {
        if(CatalogData.Instance != null)
        {
            CatalogData.catalogDataChangedEvent += CatalogData_calalogDataChangedEvent;
        }
		if (AccountManager.Instance != null) 
		{
			AccountManager.Instance.updatedAccountCurrency += Instance_updatedAccountCurrency;
			AccountManager.Instance.AddCloudScriptResponseCallBack("OpenTokens", Instance_openTokensResponse);
		}

    }

    void CatalogData_calalogDataChangedEvent()
    {
		tokenData.Clear();
		foreach (PlayFab.ClientModels.CatalogItem entry in CatalogData.Instance.CurrentCatalog)
		{
			if("token_pack".Equals(entry.ItemClass))
			{
				TokenDataModel tokenEntry = new TokenDataModel(entry);
				tokenData.Add(tokenEntry);
			}
		}
        
		// Sorts ascending by token value; e.g. packs of 100, 20 and 50 end up as 20, 50, 100.
		tokenData.Sort(delegate(TokenDataModel x, TokenDataModel y) {
			return x.valueTokens.CompareTo(y.valueTokens);
		});

        if (tokenDataChangedEvent != null)
        {
            tokenDataChangedEvent();
        }
    }

	void Instance_openTokensResponse (Dictionary<string, string> data, bool result)
	{
		// Tokens changes only when the call succeeded and NewTokenCount parses as an integer;
		// otherwise the balance is left as it is.
		if (result) {
			int newGenTokens = 0;
			if (KeyValueDataHelpers.ResultsToInt32 (data, "NewTokenCount", out newGenTokens)) {
				Tokens = newGenTokens;
			}
		}
	}

	void Instance_updatedAccountCurrency (Dictionary<string, int> accountCurrency)
	{
		// Indexes by TokensIdString directly, so the currency map must contain that key or a
		// KeyNotFoundException is thrown.
		if(Tokens != accountCurrency [AccountManager.TokensIdString])
		{
			Tokens = accountCurrency[AccountManager.TokensIdString];
			if (tokenCurrencyChangedEvent != null)
			{
				tokenCurrencyChangedEvent();
			}
		}

	}

	public TokenDataModel TokenDataAtIndex( int index )
    {
		// Indices at or past the pack count throw UnityException.
		if (index >= tokenData.Count)
		{
			throw new UnityException("index out of range: TokenDataAtIndex");
		}
		if (tokenData.Count > index) {
			return tokenData [index];
		}
		//oops
		return null;
    }
}
