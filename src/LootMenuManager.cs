/*
 * Runs the loot collection screen: a table of every loot item, a token counter with an open
 * button, and a rewarded-ad button for earning keys. Opening tokens sends the whole token count to
 * the OpenTokens cloud script. Its response is decoded into per-item results, which are queued as
 * rewards, sent to analytics and marked unlocked locally; the user's read-only data is then
 * fetched again and the table reloaded. The table data source and the loot-changed subscription
 * are set up once, by whichever of Start or MenuIsOpening runs first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Tacticsoft;
using DataModel;
using TMPro;
using PlayFab.ClientModels;

/// <summary>
/// Result for one loot item, decoded from the OpenTokens response. LootId is matched against
/// LootDataModel.itemId.
/// </summary>
[Serializable]
public class LootTokenResultObject
{
    public string LootId;
    public int Count;
    public bool Unlocked;
}

public class LootMenuManager : MenuScreen, ITableViewDataSource
{
    /// <summary>
    /// The first constant is the localisation key for the unlocked-count label; the second is the
    /// response key that holds the loot result JSON.
    /// </summary>
    const string LootUnlockedKey = "[LOOT_UNLOCKED]";
    const string kLootResultKey = "lootResult";

    public TableView tableView;
    public LootCell cellPrefab;
    public float prefabHeight = 70f;
    public TextMeshProUGUI tokenCostText;
    public TextMeshProUGUI tokenCountText;
    public Button openTokensButton;
    public GameObject noTokensObject;
    public CellMenuName curvedName;
    public TextMeshProUGUI LootUnlockedText;
    public RandomJiggleScript ButtonJiggle;
    TokenDataModel tokenData;
    public GameObject TokenShopMenuPrefab;
    public GameObject LootTutorialPrefab;
    public AudioClip MenuMusic;
    public AudioClip KeyRewardSound;

    //Ad
    public Button ViewAdButton;
    public TextMeshProUGUI NextAdTimeText;
    
    /// <summary>
    /// Guards CheckInitialise so the data source and event handler are set up only once, even
    /// though both Start and MenuIsOpening call it.
    /// </summary>
    bool Initialised;

    void Start()
    {
        CheckInitialise();

        // check if we've opened loot yet, and if it's empty, show the popup.
        if (UserGameActionData.Instance.GetEntry(UserGameActionData.eActions.OpenedLoot.ToString()) == 0 && 
            LootData.Instance.LootUnlocked.Count == 0 &&
            !LootData.Instance.HasOpenedLootKeys())
        {
            MenuBaseOpenPopupFromPrefab(LootTutorialPrefab);
        }

        // The counter is incremented after the check, so the tutorial test above sees the count
        // from before this visit.
        UserGameActionData.Instance.IncrementEntry(UserGameActionData.eActions.OpenedLoot.ToString());
    }

    void Instance_lootDataChangedEvent()
    {
        UpdateLootUnlockedText();
    }

    // Update is called once per frame
    void Update()
    {
        string tokenCountString = "x" + TokenData.Instance.Tokens.ToString();
        tokenCountText.text = tokenCountString;

        // With zero or fewer tokens, the open button is hidden and disabled and the no-tokens
        // object is shown instead.
        if (TokenData.Instance.Tokens > 0)
        {
            openTokensButton.gameObject.SetActive(true);
            noTokensObject.SetActive(false);
            openTokensButton.enabled = true;
        }
        else
        {
            openTokensButton.gameObject.SetActive(false);
            noTokensObject.SetActive(true);
            openTokensButton.enabled = false;
        }
        UpdateAdWait();
    }

    void CheckInitialise()
    {
        if (Initialised)
        {
            return;
        }
        Debug.Log("LootMenuManager Start");
        tableView.dataSource = this;
        UpdateLootUnlockedText();
        // Subscribing only here, behind the guard, stops the label from being refreshed once per
        // extra subscription on each loot change.
        LootData.Instance.lootDataChangedEvent += new LootData.LootDataChangedDelegate(Instance_lootDataChangedEvent);

        Initialised = true;
    }

    public override void MenuIsOpening()
    {
        CheckInitialise();
        tableView.ReloadData();
        curvedName.SetDetailsName();
    }
    public override void MenuIsClosing()
    {

    }
    public override void MenuIsShowing()
    {
        tableView.ReloadData();
    }
    public override void MenuIsHiding()
    {

    }

    void OnDisable()
    {
        curvedName.RemoveMenuName();
    }

    void UpdateLootUnlockedText() {
        if (LootUnlockedText == null) {
            return;
        }

        string text = LanguageTextController.Instance.Text(LootUnlockedKey);                
        int unlocked = LootData.Instance.LootUnlocked.Count;
        int total = LootData.Instance.NumLootItems;
        // Produces the localised text followed by the counts; for example, 3 of 20 items unlocked
        // gives "<text>: 3/20".
        LootUnlockedText.text = text + ": " + unlocked.ToString() + "/" + total.ToString();
    }

    public int GetNumberOfRowsForTableView( TableView tableView ) {
        return LootData.Instance.NumLootItems;
	}
	
	public float GetHeightForRowInTableView( TableView tableView, int row ) {
        return prefabHeight;
	}
	
	public TableViewCell GetCellForRowInTableView( TableView tableView, int row ) {
		// Cells are recycled by reuse identifier, and a new one is instantiated from the prefab
		// only when none is free.
		LootCell cell = tableView.GetReusableCell( cellPrefab.reuseIdentifier) as LootCell;
		if( cell == null ) {
			cell = (LootCell)Instantiate( cellPrefab );
		}        

        LootDataModel lootData = LootData.Instance.LootDataAtIndex(row);
		cell.lootData = lootData;
        // lootId receives the row index, not the item's string id.
        cell.lootId = row;

		cell.UpdateFields();
		return cell;
	}
	
	public void CellBeingRemovedFromTableView(TableViewCell tableView)
	{
		// The argument is the cell leaving view, and its LootCell component is notified through
		// RemovingFromView.
		LootCell cell = tableView.GetComponent<LootCell>();       
        cell.RemovingFromView();
	}

    public void PurchaseTokensButtonPressed() {
        
        // The shop opens only when the connection state is exactly True; any other state ignores
        // the press.
        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True) {
            return;
        }

        GameObject newMenu = Instantiate(TokenShopMenuPrefab);
        ShopMenuManager shopManager = newMenu.GetComponent<ShopMenuManager>();
        // The shop instance is switched to its keys page before it is attached and pushed through
        // MenuManager.
        shopManager.ShowKeysMenu();

        MenuManager.Instance.AttachNewMenu(newMenu);
        MenuManager.Instance.PushMenu(newMenu.GetComponent<Animator>());
    }

    public void OpenTokens() {
        // Nothing is sent when there are zero tokens; otherwise the entire current token count
        // goes in one request.
        if (TokenData.Instance.Tokens > 0) {
            OpenTokensObject objectForSending = new OpenTokensObject();
            objectForSending.gameVersion = "1";
            objectForSending.tokenCount = TokenData.Instance.Tokens;

            RewardsController.Instance.OpeningLootKeys(LootRewardsfinished);

            AccountManager.CloudScriptResponseDelegate onDone = delegate(Dictionary<string, string> data, bool result)
            { 
                // When the call fails, nothing is processed, so no rewards are queued and the
                // table is not reloaded.
                if (result) {
                    ProcessOpenTokensResponse(data);
                }
            };
            AccountManager.Instance.RunCloudScript("OpenTokens", objectForSending, onDone);
            // The action counter is incremented as soon as the request is sent, whatever its
            // result.
            UserGameActionData.Instance.IncrementEntry(UserGameActionData.eActions.OpenedLootKeys.ToString());
        }
    }

    /// <summary>
    /// After two seconds, queues six rewards for the items at indices 0, 3, 4, 7, 8 and 9 with
    /// fixed counts, so LootData must hold at least ten items.
    /// </summary>
    IEnumerator DebugLootRewards() {
        yield return new WaitForSeconds(2.0f);
        LootDataModel lootData1 = LootData.Instance.LootDataAtIndex(0);
        RewardsController.Instance.AddLootReward(new LootReward(lootData1, (int)lootData1.collectedTokens, 5, false));

        LootDataModel lootData2 = LootData.Instance.LootDataAtIndex(3);
        RewardsController.Instance.AddLootReward(new LootReward(lootData2, (int)lootData2.collectedTokens, 4, true));
        
        LootDataModel lootData3 = LootData.Instance.LootDataAtIndex(4);
        RewardsController.Instance.AddLootReward(new LootReward(lootData3, (int)lootData3.collectedTokens, 3, true));
        
        LootDataModel lootData4 = LootData.Instance.LootDataAtIndex(7);
        RewardsController.Instance.AddLootReward(new LootReward(lootData4, (int)lootData4.collectedTokens, 5, false));

        LootDataModel lootData5 = LootData.Instance.LootDataAtIndex(8);
        RewardsController.Instance.AddLootReward(new LootReward(lootData5, (int)lootData5.collectedTokens, 2, false));
        
        LootDataModel lootData6 = LootData.Instance.LootDataAtIndex(9);
        RewardsController.Instance.AddLootReward(new LootReward(lootData6, (int)lootData6.collectedTokens, 1, false));
    }

    void LootRewardsfinished() {
    }

    void ProcessOpenTokensResponse(Dictionary<string, string> data) {

        // data must contain the lootResult key, because the Dictionary indexer throws
        // KeyNotFoundException when it is absent. Its value is JSON that maps each result key to a
        // LootTokenResultObject.
        Dictionary<string, LootTokenResultObject> lootResult = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, LootTokenResultObject>>(data[kLootResultKey]);

        Dictionary<string, int> analyticsDictionary = new Dictionary<string, int>();
        Dictionary<string, LootTokenResultObject>.KeyCollection keyCollection = lootResult.Keys;
        foreach(string key in keyCollection)
        {            
            // Entries with a zero count are skipped, and ids with no matching local loot item are
            // dropped, so neither reaches rewards or analytics.
            if (lootResult[key].Count > 0) {
                LootDataModel lootData = GetLootData(lootResult[key].LootId);
                if (lootData != null) {
                    // The map is keyed by itemId, which equals LootId here; a repeated id keeps
                    // only the last count.
                    analyticsDictionary[lootData.itemId] = lootResult[key].Count;
                    RewardsController.Instance.AddLootReward(new LootReward(lootData, (int)lootData.collectedTokens, lootResult[key].Count, lootResult[key].Unlocked));
                    if (lootResult[key].Unlocked == true) {
                        AnalyticsController.Instance.LootItemUnlocked(lootResult[key].LootId);
                        LootData.Instance.LootWasUnlockedInGame(lootResult[key].LootId);
                    }
                }
            }
        }

        AnalyticsController.Instance.LootTokensOpened(analyticsDictionary);

        // The gem part is optional. When present, it is decoded as a currency-change result and
        // queued as a reward with no loot item, carrying the new balance and the change.
        if (data.ContainsKey(GameConfigData.kDrariNorLootKeyGemRewards)) {
            ModifyUserVirtualCurrencyResult result = PlayFab.Json.JsonWrapper.DeserializeObject<ModifyUserVirtualCurrencyResult>(data[GameConfigData.kDrariNorLootKeyGemRewards]);
            RewardsController.Instance.AddLootReward(new LootReward(null, result.Balance, result.BalanceChange));
        }

        // we need to reload this data to bring in new keys/gems
        Action<bool> onDone = delegate(bool result) {
            tableView.ReloadData();
        };
        AccountManager.Instance.GetUserReadOnlyData(onDone);
    }

    /// <summary>
    /// Builds the same itemId-to-count analytics map as ProcessOpenTokensResponse. Here every
    /// LootId with a positive count must match a local item, because the looked-up model is used
    /// directly.
    /// </summary>
    void SendOpenTokensAnalytics(Dictionary<string, LootTokenResultObject> lootResult) {
        Dictionary<string, int> analyticsDictionary = new Dictionary<string, int>();
        Dictionary<string, LootTokenResultObject>.KeyCollection keyCollection = lootResult.Keys;
        foreach(string key in keyCollection)
        {            
            if (lootResult[key].Count > 0) {
                LootDataModel lootData = GetLootData(lootResult[key].LootId);
                analyticsDictionary[lootData.itemId] = lootResult[key].Count;
            }
        }
        AnalyticsController.Instance.LootTokensOpened(analyticsDictionary);
    }

    LootDataModel GetLootData(string id) {
        // Scans every loot item in order and returns the first whose itemId equals id, or null
        // when none does.
        for (int i = 0; i < LootData.Instance.NumLootItems; i++) {
            LootDataModel lootData = LootData.Instance.LootDataAtIndex(i);
            if (lootData.itemId == id) {
                return lootData;
            }
        }
        return null;
    }

    public void EarnKeysPressed()
    {
        if (ConnectionManager.Instance.IsConnected != ConnectionManager.eConnection.True) {
            return;
        }

        if (AdvertisingController.Instance.RewardedVideoIsReady) {
            // Music stops during the ad, and HandleShowResult restarts the menu music for every
            // outcome.
            SoundManager.Instance.StopMusic();
            AdvertisingController.Instance.ShowRewardedVideo(HandleShowResult);
        } else {
            AnalyticsController.Instance.ClaimedWatchAd("NotReady", "None", 0);
        }
    }

    private void HandleShowResult(AdvertisingController.AdResult result)
    {
        SoundManager.Instance.PlayMusic(MenuMusic);
        // Complete and Failed both try to claim the reward, while Skipped does not; the claim
        // still checks the cooldown itself.
        switch (result)
        {
            case AdvertisingController.AdResult.Complete:
                Debug.Log("The ad was successfully shown.");
                ClaimAdvertisingReward();
                AnalyticsController.Instance.ClaimedWatchAd("Complete", "Keys", 10);
                break;
            case AdvertisingController.AdResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                AnalyticsController.Instance.ClaimedWatchAd("Skipped", "None", 0);
                break;
            case AdvertisingController.AdResult.Failed:
                Debug.Log("The ad failed to be shown.");
                ClaimAdvertisingReward();
                AnalyticsController.Instance.ClaimedWatchAd("Failed", "None", 0);
                break;
        }
    }

    public void ClaimAdvertisingReward()
    {
        // Refuses while more than 0.1 s of the keys-ad cooldown remains. The button is only shown
        // below 0.01 s, so a claim is still accepted between those two limits.
        if (TimedEventManager.Instance.Remaining(PostGameData.kKeysAdViewId).TotalSeconds > 0.1)
        {
            return;
        }

        AccountManager.CloudScriptResponseDelegate onDone = delegate(Dictionary<string, string> data, bool result)
        {
            if (result)
            {
                // The sound plays and the virtual currency is fetched again only when the rewards
                // controller holds rewards; player data is refreshed and the overlay hidden on
                // failure too.
                if (RewardsController.Instance.HasRewards)
                {
                    SoundManager.Instance.PlaySound(KeyRewardSound);
                    List<AccountManager.eAccountDataPayload> payloads = new List<AccountManager.eAccountDataPayload>();
                    payloads.Add(AccountManager.eAccountDataPayload.UserVirtualCurrency);
                    AccountManager.Instance.GetCombinedAccountInfo(payloads, null);                    
                }
            }
            GameAccountController.Instance.UpdatePlayerUserData();
            MenuManager.Instance.HidePleaseWait();
        };
        AccountManager.Instance.RunCloudScript("ClaimAdvertisingReward", "Keys", onDone);

        MenuManager.Instance.ShowPleaseWait();
    }

    public void UpdateAdWait()
    {
        TimeSpan timeRemaining = TimedEventManager.Instance.Remaining(PostGameData.kKeysAdViewId);
        bool rewardVideoReady = AdvertisingController.Instance.RewardedVideoIsReady;
        // The button appears only when the cooldown is under 0.01 s and a video is ready.
        // Otherwise it is hidden, and the remaining time is shown only if a video is ready.
        if (timeRemaining.TotalSeconds < 0.01 && rewardVideoReady)
        {
            ViewAdButton.gameObject.SetActive(true);
            ViewAdButton.enabled = true;
            NextAdTimeText.text = TextHelpers.LocalizedText("[READY]");
        }
        else
        {
            ViewAdButton.enabled = false;
            ViewAdButton.gameObject.SetActive(false);
            if (rewardVideoReady) {
                // This branch only runs with at least 0.01 s left. Hours is TimeSpan's 0 to 23
                // component and is not padded, while minutes and seconds are: 1 h 5 min 3 s shows
                // as 1:05:03.
                NextAdTimeText.text = timeRemaining.Hours.ToString() + ":" + GetNumberText(timeRemaining.Minutes) + ":" + GetNumberText(timeRemaining.Seconds);
            } else {
                NextAdTimeText.text = " ";
            }
        }
    }

    string GetNumberText(int number)
    {
        string text = string.Empty;
        // Pads to two digits: 5 becomes 05, and 12 stays 12.
        if (number > 9)
        {
            text = number.ToString();
        }
        else
        {
            text = "0" + number.ToString();
        }
        return text;
    }
}
