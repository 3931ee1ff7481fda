using System;
using System.Collections.Generic;
using PlayFab.Json;
using PlayFab.ClientModels;

public class PlayerBoostObject
{
    public string Type;
    public int RemainingDays;
    public string localTime;
    public string UtcTime;
    public string expiryTime;
}
/// <summary>
/// Lists boost items from the catalog and runs one expiry timer per owned boost.
/// </summary>
public class BoostsData : IGameData
{
    public static string kShopBoostsDataKey = "ShopBoosts";

    protected List<BoostsShopItemData> boostsShopData;

    [UnityEngine.HideInInspector]
    public int ItemCount;
    [UnityEngine.HideInInspector]
    public PlayerBoostObject[] PlayerBoostData;     // this is the active boosts that we own

    public List<string> ActiveBoosts = new List<string>();    // active boosts with timers

    // Singleton
    public static BoostsData Instance { get; private set; }    // this never changes - it remains static between instances

    //---------------------------------------Awake---------------------------------------------
    // Event is raised when the client has loaded from the title data game configuration
    //-----------------------------------------------------------------------------------------
    public void Awake()
    {
        if(Instance == null)
            Instance = this;
        else if(Instance != this)
            return;

    }
    //---------------------------------------Start---------------------------------------------
    // Event is raised when the client has loaded from the title data game configuration
    //-----------------------------------------------------------------------------------------
    public void Start()
    {
        ItemCount = 0;

        // create the boost data from the catalog data for purchasing items
        if (CatalogData.Instance != null)
        {
            CatalogData.catalogDataChangedEvent += this.CatalogData_calalogDataChangedEvent;
        }
        if (UserReadOnlyTitleData.Instance != null)
        {
            UserReadOnlyTitleData.userReadOnlyTitleDataChangedEvent += UserReadOnlyTitleData_dataChangedEvent;
        }

        boostsShopData = new List<BoostsShopItemData>();
    }

    //--------------------------------------GetExpiryTimespan----------------------------------
    public TimeSpan GetExpiryTimespan(int i001)
    {
        if (i001 < ActiveBoosts.Count)
        {
            return TimedEventManager.Instance.Remaining(ActiveBoosts[i001]);
        }
        else
        {
            // One tick, a negative span, marks an index with no active boost.
            return new TimeSpan(-1);    // negative seconds
        }
    }

    //--------------------------------------GetActiveBoostExpiry ------------------------------
    public float GetActiveBoostExpiry()
    {
        int numBoosts = 0;
        // The 100-second start caps the result: a boost with more time left still reports 100.
        // Boosts with 5 seconds or less are skipped; with none left the result is 0.
        float timeLeft = 100;
        foreach (var entry in ActiveBoosts)
        {
            TimeSpan remaingTime = TimedEventManager.Instance.Remaining(entry);
            if (remaingTime.TotalSeconds> 5.0)
            {
                ++numBoosts;
                if (remaingTime.TotalSeconds < timeLeft)
                {
                    timeLeft = (float)remaingTime.TotalSeconds;
                }
            }
        }
        return (numBoosts > 0) ? timeLeft : 0;
    }

    //--------------------------------------CatalogData_calalogDataChangedEvent----------------------------
    private void CatalogData_calalogDataChangedEvent()
    {
        boostsShopData.Clear();
        foreach (CatalogItem item in CatalogData.Instance.CurrentCatalog)
        {
            // Only catalog items of class "boost_class" are listed.
            if ("boost_class".Equals(item.ItemClass))
            {
                BoostsShopItemData cData = new BoostsShopItemData(item);
                boostsShopData.Add(cData);
            }
        }

        ItemCount = boostsShopData.Count;
    }

    //--------------------------------------GetItemAtIndex----------------------------
    public BoostsShopItemData GetItemAtIndex(int index)
    {
        // Only the upper bound is checked; a negative index fails in the list itself.
        if (index >= boostsShopData.Count) { throw new UnityEngine.UnityException("index out of range: GetItemAtIndex"); }
        return boostsShopData[index];
    }

    private void UserReadOnlyTitleData_dataChangedEvent(Dictionary<string, string> data)
    {
        // set the boosts data from the user profile
        if (data.ContainsKey(kShopBoostsDataKey))
        {
            Dictionary<string, PlayerBoostObject[]> boostData = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, PlayerBoostObject[]>>(data[kShopBoostsDataKey]);
            PlayerBoostData = boostData["Data"];
            // we got the boost data - update timers
            UpdateActiveBoosts();
        }
    }
    public void BoostItemWasPurchased(string data)
    {
        // update the boosts data from the user profile
        Dictionary<string, PlayerBoostObject[]> boostData = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, PlayerBoostObject[]>>(data);
        PlayerBoostData = boostData["Data"];
        // we got the boost data - update timers
        UpdateActiveBoosts();
    }

    //--------------------------------------UpdateActiveBoosts----------------------------
    // call this when we get notified that the read only user data has changed (fired from AccountManager)
    private void UpdateActiveBoosts()
    {
        // remove all existing timers
        foreach (string id in ActiveBoosts)
        {
            if (TimedEventManager.Instance != null)
                TimedEventManager.Instance.RemoveGameTimedEvent(id);
        }
        ActiveBoosts.Clear();

        // Timer ids use the index in PlayerBoostData, so ids are reused whenever the data is
        // reloaded; old timers are removed first.
        for (int i = 0; i < PlayerBoostData.Length; ++i)
        {
            PlayerBoostObject obj = PlayerBoostData[i];
            DateTime dtExpiry;
            if (DateTime.TryParse(obj.expiryTime, out dtExpiry))
            {
                // Expired or unparsable times get no timer, so ActiveBoosts can be shorter than
                // PlayerBoostData and GetExpiryTimespan indexes skip.
                if (dtExpiry > DateTime.Now)
                {
                    // set the timer for this boost
                    AddOneTimestamp(i, obj.expiryTime);
                }
            }
        }
    }

    //--------------------------------------AddOneTimestamp----------------------------
    private void AddOneTimestamp(int index, string expiry)
    {
        string id = "BoostExpiry_" + index.ToString();
        // The closure returns the expiry text; TimedEventManager reads the end time from it.
        Func<string> value = () => { return expiry; };
        TimedGameEvent evt = new TimedGameEvent(TimedEventManager.TimedEventType.EndTime, value);
        if (TimedEventManager.Instance != null)
            TimedEventManager.Instance.AddGameTimedEvent(id, evt);
        ActiveBoosts.Add(id);
    }
}
