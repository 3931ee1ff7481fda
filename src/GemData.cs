/*
 * Keeps the gem shop's catalog entries and the gem balance shown to the player. Catalog changes
 * rebuild two lists, currency packs and offer packs, and reapply best-value and most-popular flags
 * named in a title data entry; title data changes reload those tags and reapply them. The shown
 * balance is the account's gem currency unless a daily login or subscription reward count is
 * pending, in which case that reward's balance minus its count is shown. gemShopDataChangedEvent
 * fires after a catalog rebuild, and gemCurrencyChangedEvent fires after any change that can alter
 * the shown balance.
 */
using System.Collections.Generic;
using PlayFab;
using PlayFab.Json;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// Item ids of the shop items to flag; "none" is what both hold when no tags were loaded.
/// </summary>
public class GemShopExtraTags
{
    public string BestValue;
    public string MostPopular;
}

public class GemData : IGameData
{
    public static GemData Instance {get; private set;}
    
    public event System.Action gemShopDataChangedEvent;
    public event System.Action gemCurrencyChangedEvent;
    
    public static string kExtraTagsKey = "GemShopExtraTags";
    
    /// <summary>
    /// Currency packs from the catalog; the list is created in Awake, so the counts and getters
    /// need Awake to have run first.
    /// </summary>
    protected List<DataModel.GemShopItemData> gemShopData;
    /// <summary>
    /// Offer packs; only the first one is exposed, through GetGemShopOfferData.
    /// </summary>
    protected List<DataModel.GemShopItemData> shopOfferData;
    
    /// <summary>
    /// Last gem amount seen in an account currency update.
    /// </summary>
    private int gems = 0;

    /// <summary>
    /// Pending login reward count and the balance it was set with; a count above 0 takes over the
    /// shown balance.
    /// </summary>
    private int DailyLoginCount = 0;
    private int DailyLoginBalance = 0;

    private int DailySubscriptionCount = 0;
    private int DailySubscriptionBalance = 0;

    private GemShopExtraTags ExtraTags = new GemShopExtraTags();

    public int NumGemShopItems
    {
        get
        {
            return gemShopData.Count;
        }
    }
    
    public int NumOfferItems
    {
        get
        {
            return shopOfferData.Count;
        }
    }
    
    public int Gems
    {
        get
        {
            // Computed on each read from the fields below, never stored.
            return CalculateViewedCurrency();
        }
    }
    
    public void Awake()
    {
        if (Instance == null)
            Instance = this;
        else if(Instance != this)
            return;

        gemShopData = new List<DataModel.GemShopItemData>();
        shopOfferData = new List<DataModel.GemShopItemData>();
        ExtraTags.BestValue = "none";
        ExtraTags.MostPopular = "none";
    }
    
    public void Start()
    {
        if (CatalogData.Instance != null)
        {
            CatalogData.catalogDataChangedEvent += CatalogData_calalogDataChangedEvent;
        }
        
        if (TitleData.Instance != null)
        {
            TitleData.titleDataChangedEvent += TitleData_titleDataChangedEvent;
        }
        
        if (AccountManager.Instance != null)
        {
            AccountManager.Instance.updatedAccountCurrency += Instance_updatedAccountCurrency;
        }
    }

    public void ClaimDailyLoginReward(int count)
    {
        // Lowers the pending count; once it reaches 0 or below, the shown balance falls back to
        // the subscription or account value.
        DailyLoginCount -= count;

        if (gemCurrencyChangedEvent != null)
        {
            gemCurrencyChangedEvent();
        }
    }

    public void SetDailyLoginReward(int count, int balance)
    {
        DailyLoginCount = count;
        DailyLoginBalance = balance;

        if (gemCurrencyChangedEvent != null)
        {
            gemCurrencyChangedEvent();
        }
    }

    public void ClaimSubscriptionReward(int count)
    {
        DailySubscriptionCount -= count;

        if (gemCurrencyChangedEvent != null)
        {
            gemCurrencyChangedEvent();
        }
    }

    public void SetSubscriptionReward(int count, int balance)
    {
        DailySubscriptionCount = count;
        DailySubscriptionBalance = balance;

        if (gemCurrencyChangedEvent != null)
        {
            gemCurrencyChangedEvent();
        }
    }

    /// <summary>
    /// Login rewards win over subscription rewards. With gems 100, login count 5 and balance 120,
    /// the shown value is 115. With no login count, subscription count 2 and balance 50 give 48.
    /// With both counts at 0, it is 100.
    /// </summary>
    private int CalculateViewedCurrency()
    {
        int viewed = gems;

        if (DailyLoginCount > 0)
        {
            viewed = DailyLoginBalance - DailyLoginCount;
        }
        else if (DailySubscriptionCount > 0)
        {
            viewed = DailySubscriptionBalance - DailySubscriptionCount;
        }

        return viewed;
    }

    void TitleData_titleDataChangedEvent()
    {
        string extraTagsJson = TitleData.Instance.GetValueAsString(kExtraTagsKey, string.Empty);
        // An empty entry, or JSON that parses to null, takes the fallback, which resets both tags
        // to "none" so tags from an earlier load are not kept.
        GemShopExtraTags parsedTags = string.IsNullOrEmpty(extraTagsJson) ? null : JsonWrapper.DeserializeObject<GemShopExtraTags>(extraTagsJson);
        ExtraTags = parsedTags ?? new GemShopExtraTags { BestValue = "none", MostPopular = "none" };
        CheckUpdateGemShopExtraTags();
    }

    void CatalogData_calalogDataChangedEvent()
    {
        gemShopData.Clear();
        shopOfferData.Clear();
        
        foreach (CatalogItem catalogItem in CatalogData.Instance.CurrentCatalog)
        {
            // Both checks run for every item, but an item has one ItemClass, so it lands in at
            // most one list; other classes are ignored.
            if ("currency_pack".Equals(catalogItem.ItemClass))
            {
                DataModel.GemShopItemData sourceData = new DataModel.GemShopItemData(catalogItem); 
                gemShopData.Add(sourceData);
            }
            
            if ("offer_pack".Equals(catalogItem.ItemClass))
            {
                DataModel.GemShopItemData sourceData = new DataModel.GemShopItemData(catalogItem); 
                shopOfferData.Add(sourceData);
            }
        }

        // Tags are reapplied because the rebuilt list holds newly created item objects.
        CheckUpdateGemShopExtraTags();
        
        if (gemShopDataChangedEvent != null)
        {
            gemShopDataChangedEvent();
        }
    }       

    void Instance_updatedAccountCurrency(Dictionary<string, int> accountCurrency)
    {
        // Only a changed gem amount updates the field and raises the event; updates without the
        // gem key are ignored.
        if (accountCurrency.ContainsKey(AccountManager.GemsIdString) && gems != accountCurrency[AccountManager.GemsIdString])
        {
            gems = accountCurrency[AccountManager.GemsIdString];
            
            if (gemCurrencyChangedEvent != null)
            {
                gemCurrencyChangedEvent();
            }
        }
    }

    public DataModel.GemShopItemData GetGemShopDataAtIndex(int index)
    {
        // Unlike the other getters in these files, a high index throws here rather than returning
        // null.
        if (index >= gemShopData.Count)
            throw new UnityException("index out of range: GetGemShopDataAtIndex");

        return gemShopData[index];
    }
    
    public DataModel.GemShopItemData GetGemShopOfferData()
    {
        // Null when the catalog held no offer pack.
        if (shopOfferData.Count == 0)
            return null;
        
        return shopOfferData[0];
    }

    // this function sets bool flags on the shop data that indicate the 
    // best value and most popular shop items, as defined by the backend title data
    private void CheckUpdateGemShopExtraTags()
    {
        // check extra tags to see if our shop items need special icon highlights
        foreach (DataModel.GemShopItemData gsid in gemShopData)
        {
            // Flags are reset first so an item that lost a tag is cleared; one item holds both
            // flags if both tags name it.
            gsid.bestValue = false;
            gsid.mostPopular = false;

            if (gsid.itemId == ExtraTags.BestValue)
            {
                gsid.bestValue = true;
            }

            if (gsid.itemId == ExtraTags.MostPopular)
            {
                gsid.mostPopular = true;
            }
        }
    }
}
