/*
 * Lists the boost subscription items ("boostsub_class") from the catalog for the shop, and queues
 * subscription reward entries parsed from JSON. AddSubscriptionRewardInfo replaces the queue, and
 * GetSubscription takes entries from its front one at a time.
 */
using DataModel;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SubscriptionRewardData
{
	public String Type;
	public int Count;
	public int RemainingDays;
}

public class SubscriptionsData : IGameData {

	protected List<SubscriptionsShopItemData> subscriptionsShopData;		// curreent boost subscriptions list for boosts shop
	[HideInInspector]
	public List<SubscriptionRewardData> SubscriptionRewards = new List<SubscriptionRewardData>();
	[HideInInspector]
	public int ItemCount;

    public static SubscriptionsData Instance { get; private set; }

	public void Awake()
	{
		if (Instance == null) {
			// Store the instance of the script when the game is initialised
			Instance = this;
		} else if (Instance != this) {
			return;
		}
	}

    public void Start()
    {
		ItemCount = 0;
        if(CatalogData.Instance != null)
        {
            CatalogData.catalogDataChangedEvent += CatalogData_calalogDataChangedEvent;
        }

		// The catalog handler and GetItemAtIndex both use this list, so neither works before Start
		// has run.
		subscriptionsShopData = new List<SubscriptionsShopItemData>();

    }

	public SubscriptionRewardData GetSubscription()
	{
		// Callers must check that SubscriptionRewards is non-empty first, because indexing an
		// empty list throws.
		SubscriptionRewardData subscription = SubscriptionRewards [0];
		SubscriptionRewards.RemoveAt (0);
		return subscription;
	}

	public void AddSubscriptionRewardInfo(String jsonRewards)
	{
		SubscriptionRewards.Clear ();
		SubscriptionRewardData[] rewards = JsonWrapper.DeserializeObject<SubscriptionRewardData[]> (jsonRewards);
		foreach (SubscriptionRewardData reward in rewards) {
			SubscriptionRewards.Add(reward);
		}
	}

    void CatalogData_calalogDataChangedEvent()
    {
		subscriptionsShopData.Clear();
		foreach (PlayFab.ClientModels.CatalogItem entry in CatalogData.Instance.CurrentCatalog)
		{
			if("boostsub_class".Equals(entry.ItemClass))
			{
				SubscriptionsShopItemData gemData = new SubscriptionsShopItemData(entry);
				subscriptionsShopData.Add(gemData);
			}
		}
		// ItemCount mirrors the list size after each rebuild, so callers can bound GetItemAtIndex
		// with it.
		ItemCount = subscriptionsShopData.Count;
    }


	public SubscriptionsShopItemData GetItemAtIndex( int index )
    {
		if (index >= subscriptionsShopData.Count)
		{
			throw new UnityException("index out of range: GetItemAtIndex");
		}

		return subscriptionsShopData[index];
    }

}
