/*
 * Keeps the PlayFab catalog most recently supplied to ServerUpdateCatalogData. From it, it builds
 * the list of item IDs with a non-zero "RM" price and raises one event after each of these steps.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CatalogData : MonoBehaviour
{
    // Singleton handling
    public static CatalogData Instance { get; private set; }

    // Events
    public static event System.Action catalogDataChangedEvent;
    public static event System.Action realMoneyIDsChangedEvent;

    [HideInInspector]
    public List<PlayFab.ClientModels.CatalogItem> CurrentCatalog;

    [HideInInspector]
    public List<string> RealMoneyItemIDs;

    /// <summary>
    /// A static flag set on the first catalog update and never cleared here.
    /// </summary>
    public static bool hasCatalog = false;

    void Awake()
    {
        // First we check if there are any other instances conflicting
        if (Instance == null)
            Instance = this;
        else if (Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        // Comment to turn singleton off
        DontDestroyOnLoad(gameObject);

        CurrentCatalog = new List<PlayFab.ClientModels.CatalogItem>();
        RealMoneyItemIDs = new List<string>();
    }

    /// <summary>
    /// Stores the list passed in, not a copy. catalogDataChangedEvent fires before RealMoneyItemIDs
    /// is rebuilt, so its listeners still see the old IDs. Example: prices RM 0 and RM 99 give one
    /// ID.
    /// </summary>
    public void ServerUpdateCatalogData(List<PlayFab.ClientModels.CatalogItem> catalog)
    {
        hasCatalog = true;

        CurrentCatalog = catalog;
        if (catalogDataChangedEvent != null)
            catalogDataChangedEvent();

        RealMoneyItemIDs.Clear();
        foreach (PlayFab.ClientModels.CatalogItem item in CurrentCatalog)
        {
            if (item.VirtualCurrencyPrices != null && item.VirtualCurrencyPrices.ContainsKey("RM"))
            {
                uint price = item.VirtualCurrencyPrices["RM"];
                if (0 == price)
                    continue;

                RealMoneyItemIDs.Add(item.ItemId);
            }
        }
        if (realMoneyIDsChangedEvent != null)
            realMoneyIDsChangedEvent();
    }

    /// <summary>
    /// Returns null when no item has that ID.
    /// </summary>
    public PlayFab.ClientModels.CatalogItem GetCatalogItem(string id)
    {
        return CurrentCatalog.Find(e => e.ItemId == id);
    }

}
