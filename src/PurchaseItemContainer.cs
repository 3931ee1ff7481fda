using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// Keep a record of the purchasable items we're aware of and the inventory items we currently own
/// </summary>
public class PurchaseItemContainer : MonoBehaviour
{
    [HideInInspector] public List<string> PurchaseItemIds = new List<string>();
    [HideInInspector] public List<string> PurchasedInventoryIds = new List<string>();
    
    public static PurchaseItemContainer Instance { get; private set; }

    /// <summary>
    /// A duplicate destroys itself and returns. Only the first instance is marked to survive scene
    /// loads.
    /// </summary>
    private void Awake()
    {
        // if the singleton hasn't been initialized yet
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        // The subscription happens only if CatalogData exists at Start. Otherwise PurchaseItemIds
        // is never filled.
        if (CatalogData.Instance != null)
        {
            CatalogData.catalogDataChangedEvent += CatalogData_calalogDataChangedEvent;
        }
    }

    /// <summary>
    /// Notify new purchased item
    /// </summary>
    public void AddNewPurchase(string itemId)
    {
        // Both adding paths check Contains first, so PurchasedInventoryIds never holds duplicates.
        // Remove therefore clears the id completely.
        if (!PurchasedInventoryIds.Contains(itemId))
        {
            PurchasedInventoryIds.Add(itemId);
        }
    }

    /// <summary>
    /// Notify new list of stored items
    /// </summary>
    public void AddStoredPurchases(List<string> itemIds){
        // A null list is ignored.
        if (itemIds == null)
            return;

        foreach (string itemId in itemIds)
        {
            if (!PurchasedInventoryIds.Contains(itemId))
            {
                PurchasedInventoryIds.Add(itemId);
            }
        }
    }

    //remove item from purchased container
    public void PurchaseConsumed(string itemId)
    {
        if (PurchasedInventoryIds.Contains(itemId))
        {
            PurchasedInventoryIds.Remove(itemId);
        }
    }

    //event from central catalog to update purchase item ids
    private void CatalogData_calalogDataChangedEvent()
    {
        // The list is rebuilt from scratch on every catalog change, so items dropped from the
        // catalog disappear.
        PurchaseItemIds.Clear();
        foreach (CatalogItem item in CatalogData.Instance.CurrentCatalog)
	    {
	        // Only items with a non-zero "RM" price count as purchasable. Items with no price
	        // dictionary are skipped.
	        if (item.VirtualCurrencyPrices != null && item.VirtualCurrencyPrices.ContainsKey("RM") && item.VirtualCurrencyPrices["RM"] != 0)
	        {
	            PurchaseItemIds.Add(item.ItemId);
	        }
	    }
    }
}
