/*
 * Turns game actions into deltaDNA GameEvents and records each one through
 * DDNA.Instance.RecordEvent, from a single persistent instance reached via Instance. Most methods
 * read the hero's current level, and often XP, from HeroData.Instance.LevelData at call time, so
 * HeroData must be loaded before they run. Purchases are recorded as transaction events with
 * received and spent Products. Real-money purchases and completed ads are also sent to AppsFlyer
 * outside debug builds. Start passes AppsFlyer setup to AppsFlyerController, while recording
 * events depends on the DDNA SDK having been started, which DeltaDNAController.Start does.
 */
using System.Collections.Generic;
using DeltaDNA;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// High level connection to the deltaDNA Analytics system
/// </summary>
public class AnalyticsController : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to run Awake; callers reach every event method through it.
	/// </summary>
	public static AnalyticsController Instance { get; private set; }

	/// <summary>
	/// Reset to an empty string in Awake; none of the event methods below read it.
	/// </summary>
	public string UserId { get; set; }

	private void Awake()
	{
        // if the singleton hasn't been initialized yet
        if (Instance != null && Instance != this)
		{
			// Another instance already holds the singleton, so this duplicate destroys its whole
			// GameObject and returns before it can overwrite Instance.
			Destroy(gameObject);
			return;
		}
		Instance = this;
		// Keeps the object, and so Instance, alive across scene loads.
		DontDestroyOnLoad(gameObject);
		UserId = string.Empty;
	}

	// Use this for initialization
	private void Start ()
    {
        // Initialise does nothing in debug builds, so AppsFlyer is only configured in release
        // builds.
        AppsFlyerController.Initialise();
	}
	

    //Events not including local playerId
    /// <summary>
    /// Record the dB account Id of the user who has logged in
    /// </summary>
    /// <param name="id"></param>
    public void SetPlayfabUserId(string id)
    {
        // Records only the account id, with no level or XP, so unlike most methods here it does
        // not touch HeroData.
        GameEvent gameEvent = new GameEvent("clientDBaseId")
                                .AddParam("dBaseId", id);
        DDNA.Instance.RecordEvent(gameEvent);
    }

    /// <summary>
    /// The local user has updated their display name
    /// </summary>
    /// <param name="name"></param>
	public void ChangeDisplayName(string name)
    {
        // Uses the generic clientDBaseAction event, where dBitemName says which field changed and
        // dBitemValue carries its new value; PlayerRegistered reuses the same shape.
        GameEvent gameEvent = new GameEvent("clientDBaseAction")
                                .AddParam("dBitemName", "EmpireName")
                                .AddParam("dBitemValue", name)
                                .AddParam("userLevel", HeroData.Instance.LevelData.Level)
                                .AddParam("userXP", HeroData.Instance.LevelData.CurrentXP);
        DDNA.Instance.RecordEvent(gameEvent);
    }

    //Events including local playerId
    public void PlayerRegistered(string uniqueUsername, string email)
    {
        // Sends two separate clientDBaseAction events, one for the username and one for the email,
        // and each reads level and XP from HeroData again.
        GameEvent gameEvent = new GameEvent("clientDBaseAction")
                                .AddParam("dBitemName", "Username")
                                .AddParam("dBitemValue", uniqueUsername)
                                .AddParam("userLevel", HeroData.Instance.LevelData.Level)
                                .AddParam("userXP", HeroData.Instance.LevelData.CurrentXP);
        DDNA.Instance.RecordEvent(gameEvent);

        gameEvent = new GameEvent("clientDBaseAction")
                        .AddParam("dBitemName", "Email")
                        .AddParam("dBitemValue", email)
                        .AddParam("userLevel", HeroData.Instance.LevelData.Level)
                        .AddParam("userXP", HeroData.Instance.LevelData.CurrentXP);
        DDNA.Instance.RecordEvent(gameEvent);

    }

    public void OptionsChanged(string whichOption, int value)
    {
        // Carries only the option name and its integer value, with no level or XP.
        GameEvent gameEvent = new GameEvent("options")
                                .AddParam("action", "Change")
                                .AddParam("option", whichOption)
                                .AddParam("optionValue", value);
        DDNA.Instance.RecordEvent(gameEvent);
    }

    public void ChangedHero(string heroName)
    {
        GameEvent gameEvent = new GameEvent("changeHero")
                                .AddParam("playerHero", heroName)
                                .AddParam("userLevel", HeroData.Instance.LevelData.Level)
                                .AddParam("userXP", HeroData.Instance.LevelData.CurrentXP);
        DDNA.Instance.RecordEvent(gameEvent);
    }

    public void FriendRequest(string friend, string type)
    {
        // Mind the argument order: type fills friendAction and friend fills friendName.
        GameEvent gameEvent = new GameEvent("friendRequest")
                                .AddParam("friendAction", type)
                                .AddParam("friendName", friend)
                                .AddParam("userLevel", HeroData.Instance.LevelData.Level)
                                .AddParam("userXP", HeroData.Instance.LevelData.CurrentXP);
        DDNA.Instance.RecordEvent(gameEvent);
    }

    public void LootItemUnlocked(string itemId)
    {
        // The item id is sent under the itemType parameter, and only the level, not XP, is
        // attached.
        GameEvent gameEvent = new GameEvent("lootItemUnlocked")
                                .AddParam("itemType", itemId)
                                .AddParam("userLevel", HeroData.Instance.LevelData.Level);
        DDNA.Instance.RecordEvent(gameEvent);
    }

    public void LootTokensOpened(Dictionary<string, int> tokenResult)
    {
        // Sums the counts of every token type: for {"A": 2, "B": 3} the received Product gets two
        // items and tokensUsed becomes 5.
        int tokensUsed = 0;
        var products = new Product();
        // A null tokenResult throws here; an empty one yields no items and a spent amount of 0.
        var tokenKeys = tokenResult.Keys;
        foreach(string tokenType in tokenKeys)
        {
            products.AddItem(tokenType, "LootToken", tokenResult[tokenType]);
            tokensUsed += tokenResult[tokenType];
        }

        // Recorded as a TRADE: the opened tokens appear as items received, and their summed count
        // appears as the tokens currency spent.
        GameEvent gameEvent = new GameEvent("openLootTokens")
                                .AddParam("transactionName", "OpenTokens")
                                .AddParam("productID", "lootTokens")
                                .AddParam("transactionType", "TRADE")
                                .AddParam("userLevel", HeroData.Instance.LevelData.Level)
                                .AddParam("productsReceived", products)
                                .AddParam("productsSpent", new Product()
                                    .AddVirtualCurrency(AccountManager.TokensIdString, "GRIND", tokensUsed));
        DDNA.Instance.RecordEvent(gameEvent);
    }

    public void QuestClaimed(string questId, string rewardType, int rewardCount)
    {
        // gameActionClaim is shared with ClaimedFreeGift and ClaimedWatchAd; the action value
        // tells them apart, and actionParam holds the quest id here, "None" for free gifts and the
        // ad result for ads.
        GameEvent gameEvent = new GameEvent("gameActionClaim")
                                .AddParam("action", "ClaimQuest")
                                .AddParam("actionParam", questId)
                                .AddParam("itemName", rewardType)
                                .AddParam("itemAmount", rewardCount)
                                .AddParam("userLevel", HeroData.Instance.LevelData.Level);
        DDNA.Instance.RecordEvent(gameEvent);
    }

    public void ClaimedFreeGift(string rewardType, int rewardCount)
    {
        GameEvent gameEvent = new GameEvent("gameActionClaim")
                                .AddParam("action", "ClaimFreeGift")
                                .AddParam("actionParam", "None")
                                .AddParam("itemName", rewardType)
                                .AddParam("itemAmount", rewardCount)
                                .AddParam("userLevel", HeroData.Instance.LevelData.Level);
        DDNA.Instance.RecordEvent(gameEvent);
    }

    public void ClaimedWatchAd(string adResult, string rewardType, int rewardCount)
    {
        GameEvent gameEvent = new GameEvent("gameActionClaim")
                                .AddParam("action", "WatchedAd")
                                .AddParam("actionParam", adResult)
                                .AddParam("itemName", rewardType)
                                .AddParam("itemAmount", rewardCount)
                                .AddParam("userLevel", HeroData.Instance.LevelData.Level);
        DDNA.Instance.RecordEvent(gameEvent);

        // The deltaDNA event above is recorded for every ad result, but AppsFlyer only hears about
        // ads whose result is exactly "Complete" (ordinal, case-sensitive) in non-debug builds,
        // tagged post_game.
        if (!Debug.isDebugBuild && adResult == "Complete")
        {
            Dictionary<string, string> appsFlyerParams = new Dictionary<string, string>();
            appsFlyerParams.Add("af_content_type","unity_ad");
            appsFlyerParams.Add("af_content_id","post_game");
            AppsFlyer.trackRichEvent ("af_content_view", appsFlyerParams);
        }
    }

    public void InGameAdOffer(string adResult)
    {
        GameEvent gameEvent = new GameEvent("inGameAdOffer")
                                .AddParam("action", "OfferedAd")
                                .AddParam("actionParam", adResult)
                                .AddParam("userLevel", HeroData.Instance.LevelData.Level);
        DDNA.Instance.RecordEvent(gameEvent);

        // Same rule as ClaimedWatchAd but tagged in_game; unlike == there, Equals throws on a null
        // adResult, after the deltaDNA event has already been recorded.
        if (!Debug.isDebugBuild && adResult.Equals("Complete"))
        {
            Dictionary<string, string> appsFlyerParams = new Dictionary<string, string>();
            appsFlyerParams.Add("af_content_type","unity_ad");
            appsFlyerParams.Add("af_content_id","in_game");
            AppsFlyer.trackRichEvent ("af_content_view", appsFlyerParams);
        }
    }

    public void HeroGameStarted(string heroName)
    {
        // Mission name and id are fixed, so every hero game reports as the same mission;
        // HeroGameFinished and HeroGameComplete use the same pair.
        GameEvent gameEvent = new GameEvent("missionStarted")
                                .AddParam("missionName", "base mission")
                                .AddParam("missionID", "1")
                                .AddParam("playerHero", heroName)
                                .AddParam("isTutorial", false)
                                .AddParam("userLevel", HeroData.Instance.LevelData.Level)
                                .AddParam("userXP", HeroData.Instance.LevelData.CurrentXP);
        DDNA.Instance.RecordEvent(gameEvent);
    }

    public void HeroGameFinished(GameFinishedObject finishedObject)
    {
		// monstersKilled merges both kill counters, so 12 base and 3 advanced kills report as 15.
		GameEvent gameEvent = new GameEvent("missionFinished")
                                .AddParam("missionName", "base mission")
                                .AddParam("missionID", "1")
                                .AddParam("playerHero", finishedObject.heroNameUsed)
                                .AddParam("isTutorial", false)
                                .AddParam("monstersKilled", finishedObject.baseMonstersKilled + finishedObject.advancedMonstersKilled)
                                .AddParam("dragonsKilled", finishedObject.dragonsKilled)
                                .AddParam("heroStrength", finishedObject.heroStrength)
                                .AddParam("gameScore", finishedObject.gameScore)
                                .AddParam("finalScore", finishedObject.finalScore)
                                .AddParam("numMaxTowers", finishedObject.numMaxTowers)
                                .AddParam("biggestVillage", finishedObject.biggestVillage)
                                .AddParam("bonusGems", finishedObject.bonusGems)
                                .AddParam("bonusTokens", finishedObject.bonusTokens)
                                .AddParam("userLevel", HeroData.Instance.LevelData.Level)
                                .AddParam("userXP", HeroData.Instance.LevelData.CurrentXP);
        DDNA.Instance.RecordEvent(gameEvent);
    }

    public void HeroGameComplete(DrariNorRewardsData rewards, DrariNorServerStatsResults serverStats)
    {
        // Stays empty when rewards is null, so the event is still recorded with an empty
        // rewardProducts; serverStats has no null check and must be set.
        var products = new Product();
        if (rewards != null)
        {
            // Gems are tagged PREMIUM and tokens GRIND, matching the purchase events below.
            products.AddVirtualCurrency(AccountManager.GemsIdString, "PREMIUM", rewards.GemRewards);
            products.AddVirtualCurrency(AccountManager.TokensIdString, "GRIND", rewards.TokenRewards);

            //add quests completed
            if (rewards.QuestsCompleted != null)
            {
                foreach (string questDisplayName in rewards.QuestsCompleted)
                {
                    // Each completed quest becomes one item of count 1; a repeated name adds
                    // another entry.
                    products.AddItem(questDisplayName, "QuestCompletion", 1);
                }
            }
        }

        // The reward parameter is itself a Product holding rewardName and the rewardProducts
        // gathered above.
        GameEvent gameEvent = new GameEvent("missionCompleted")
                                .AddParam("missionName", "base mission")
                                .AddParam("missionID", "1")
                                .AddParam("isTutorial", false)
                                .AddParam("xpGained", serverStats.GainedXP)
                                .AddParam("serverScore", serverStats.CalculatedScore)
                                .AddParam("userLevel", HeroData.Instance.LevelData.Level)
                                .AddParam("reward", new Product()
                                    .AddParam("rewardName", "GameRewards")
                                    .AddParam("rewardProducts", products));
        // newLevel is appended after construction and only when rewards exists, so the event lacks
        // it whenever rewards was null.
        if (rewards != null)
            gameEvent.AddParam("newLevel", rewards.NewLevel);
        DDNA.Instance.RecordEvent(gameEvent);
    }

    public void PurchaseItemsWithPremiumCurrency(string itemId, string itemType)
    {
        // Assumes the item is in the catalog and has a price in the gems currency; the dictionary
        // lookup below throws if that price is missing.
        CatalogItem itemPurchased = CatalogData.Instance.GetCatalogItem(itemId);
        int premiumCost = (int)itemPurchased.VirtualCurrencyPrices[AccountManager.GemsIdString];

        GameEvent gameEvent = new GameEvent("transaction")
                                .AddParam("transactionName", "IAP - " + itemPurchased.Description)
                                .AddParam("productID", itemId)
                                .AddParam("transactionType", "PURCHASE")
                                .AddParam("productsReceived", new Product()
                                    .AddItem(itemPurchased.DisplayName, itemType, 1))
                                .AddParam("productsSpent", new Product()
                                    .AddVirtualCurrency(AccountManager.GemsIdString, "PREMIUM", premiumCost));
        DDNA.Instance.RecordEvent(gameEvent);
    }

    public void PurchaseCurrencyWithPremiumCurrency(string itemId)
    {
        var itemPurchased = CatalogData.Instance.GetCatalogItem(itemId);
        // Reads the tokens bundled with the item and its gem price; both entries must exist, or
        // the lookups throw.
        int currencyBought = (int)itemPurchased.Bundle.BundledVirtualCurrencies[AccountManager.TokensIdString];
        int premiumCost = (int)itemPurchased.VirtualCurrencyPrices[AccountManager.GemsIdString];

        GameEvent gameEvent = new GameEvent("transaction")
                                .AddParam("transactionName", "IAP - " + itemPurchased.Description)
                                .AddParam("productID", itemId)
                                .AddParam("transactionType", "PURCHASE")
                                .AddParam("productsReceived", new Product()
                                    .AddVirtualCurrency(AccountManager.TokensIdString, "GRIND", currencyBought))
                                .AddParam("productsSpent", new Product()
                                    .AddVirtualCurrency(AccountManager.GemsIdString, "PREMIUM", premiumCost));
        DDNA.Instance.RecordEvent(gameEvent);
    }

    public void PurchasePremiumCurrencyWithRealCurrency(string itemId, string currencyCode, int costReal)
    {
        // In debug builds the purchase is reported to neither deltaDNA nor AppsFlyer.
        if (Debug.isDebugBuild)
            return;

        CatalogItem itemPurchased = CatalogData.Instance.GetCatalogItem(itemId);

        Product productsReceived = new Product();
        //try and parse the bundle to add virtual currency received
        if (itemPurchased.Bundle != null && itemPurchased.Bundle.BundledVirtualCurrencies != null)
        {
            // Reused for both currencies; each is added only if its key is present, so a bundle of
            // 100 gems and 50 tokens yields two entries and a bundle with neither yields none.
            int currencyBought = 0;

            if (itemPurchased.Bundle.BundledVirtualCurrencies.ContainsKey(AccountManager.GemsIdString))
            {
                currencyBought = (int)itemPurchased.Bundle.BundledVirtualCurrencies[AccountManager.GemsIdString];
                // Received currencies are named with the literal "Gems" and "Keys" here, not with
                // the id strings the other purchase methods use.
                productsReceived.AddVirtualCurrency("Gems", "PREMIUM", currencyBought);
            }

            if (itemPurchased.Bundle.BundledVirtualCurrencies.ContainsKey(AccountManager.TokensIdString))
            {
                currencyBought = (int)itemPurchased.Bundle.BundledVirtualCurrencies[AccountManager.TokensIdString];
                productsReceived.AddVirtualCurrency("Keys", "GRIND", currencyBought);
            }
        }

        // productsSpent records real money through SetRealCurrency, with costReal passed on
        // unchanged.
        GameEvent gameEvent = new GameEvent("transaction")
                                .AddParam("transactionName", "IAP - " + itemPurchased.Description)
                                .AddParam("productID", itemId)
                                .AddParam("transactionType", "PURCHASE")
                                .AddParam("productsReceived", productsReceived)
                                .AddParam("productsSpent", new Product()
                                    .SetRealCurrency(currencyCode, costReal));
        DDNA.Instance.RecordEvent(gameEvent);

        Dictionary<string, string> appsFlyerParams = new Dictionary<string, string>();
        // costReal is in hundredths of the currency unit, so 499 becomes 4.99; ToString formats it
        // with the current culture.
        float costInUnits = (float)costReal / 100.0f;
        appsFlyerParams.Add("af_revenue", costInUnits.ToString());
        appsFlyerParams.Add("af_content_type",itemPurchased.ItemClass);
        appsFlyerParams.Add("af_content_id",itemPurchased.ItemId);
        appsFlyerParams.Add("af_currency",currencyCode);

        // af_purchase carries the revenue, the catalog item's class and id, and the currency code.
        AppsFlyer.trackRichEvent ("af_purchase", appsFlyerParams);
    }

    public void PurchaseItemWithRealCurrency(string itemId, string itemType, string currencyCode, int costReal)
    {
        if (Debug.isDebugBuild)
            return;

        // The bought item is recorded as one unit of itemType, named by its catalog DisplayName.
        CatalogItem itemPurchased = CatalogData.Instance.GetCatalogItem(itemId);

        GameEvent gameEvent = new GameEvent("transaction")
                                .AddParam("transactionName", "IAP - " + itemPurchased.Description)
                                .AddParam("productID", itemId)
                                .AddParam("transactionType", "PURCHASE")
                                .AddParam("productsReceived", new Product()
                                    .AddItem(itemPurchased.DisplayName, itemType, 1))
                                .AddParam("productsSpent", new Product()
                                    .SetRealCurrency(currencyCode, costReal));
		DDNA.Instance.RecordEvent(gameEvent);

        // Builds the same AppsFlyer report as PurchasePremiumCurrencyWithRealCurrency.
        Dictionary<string, string> appsFlyerParams = new Dictionary<string, string>();

        //divide fraction costs into units
        float costInUnits = (float)costReal / 100.0f;
        appsFlyerParams.Add("af_revenue", costInUnits.ToString());
        appsFlyerParams.Add("af_content_type",itemPurchased.ItemClass);
        appsFlyerParams.Add("af_content_id",itemPurchased.ItemId);
        appsFlyerParams.Add("af_currency",currencyCode);

        AppsFlyer.trackRichEvent ("af_purchase", appsFlyerParams);
    }

    public void MenuOpened(string menuName)
    {
        // MenuOpened and MenuClosed differ only in UIAction, so an open and its close share the
        // same UIName.
        GameEvent gameEvent = new GameEvent("uiInteraction")
                                .AddParam("UIAction", "MenuOpen")
                                .AddParam("UIName", menuName)
                                .AddParam("UIType", "MenuNavigate")
                                .AddParam("userLevel", HeroData.Instance.LevelData.Level)
                                .AddParam("userXP", HeroData.Instance.LevelData.CurrentXP);
        DDNA.Instance.RecordEvent(gameEvent);
    }

    public void MenuClosed(string menuName)
    {
        GameEvent gameEvent = new GameEvent("uiInteraction")
                                .AddParam("UIAction", "MenuClose")
                                .AddParam("UIName", menuName)
                                .AddParam("UIType", "MenuNavigate")
                                .AddParam("userLevel", HeroData.Instance.LevelData.Level)
                                .AddParam("userXP", HeroData.Instance.LevelData.CurrentXP);
        DDNA.Instance.RecordEvent(gameEvent);
    }

	public void TestMissionStarted()
	{
		// Fixed test event with no mission id or hero, unlike HeroGameStarted.
		GameEvent gameEvent = new GameEvent("missionStarted")
								.AddParam("missionName", "base mission")
								.AddParam("isTutorial", false)
                                .AddParam("userLevel", HeroData.Instance.LevelData.Level)
                                .AddParam("userXP", HeroData.Instance.LevelData.CurrentXP);
		DDNA.Instance.RecordEvent(gameEvent);
	}

    public void TestMissionCompleted()
    {
		// Records a fixed demo reward of 100 Gold and one Sharp Sword, with the reward wrapped in
		// Params rather than the Product that HeroGameComplete uses.
		GameEvent gameEvent = new GameEvent("missionCompleted")
								.AddParam("missionName", "mission 1")
								.AddParam("isTutorial", false)
								.AddParam("reward", new Params()
									.AddParam("rewardName", "demo_reward")
									.AddParam("rewardProducts", new Product()
										.AddVirtualCurrency("Gold", "GRIND", 100)
										.AddItem("Sharp Sword", "Weapon", 1)));
		DDNA.Instance.RecordEvent(gameEvent);
	}
}
