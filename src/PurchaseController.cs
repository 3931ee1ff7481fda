/*
 * Defines a store-independent purchase interface: each virtual method in the base class only logs,
 * returns a default (null, "none" or false), or both, so a subclass must override them to reach a
 * store. Results reach listeners through the public events, which subclasses fire through the
 * protected Raise helpers. PurchaseVerifyData bundles receipt details, and each of its
 * constructors fills unset fields with empty strings or zero, so none is null.
 */
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;

//very simple data wrapper for purchase data from stores
public class PurchaseVerifyData
{
    public PurchaseVerifyData()
    {
        signature = string.Empty;
        originalJson = string.Empty;
        currencyCode = string.Empty;
        purchasePrice = 0;
    }

    /// <summary>
    /// For receipts that come with a signature: the signature and raw JSON, with no currency or
    /// price.
    /// </summary>
    public PurchaseVerifyData(string sig, string json)
    {
        signature = sig;
        originalJson = json;
        currencyCode = string.Empty;
        purchasePrice = 0;
    }

    /// <summary>
    /// For receipts without a signature, carrying the price and its currency code.
    /// </summary>
    public PurchaseVerifyData(string json, string currency, int price)
    {
        signature = string.Empty;
        originalJson = json;
        currencyCode = currency;
        purchasePrice = price;
    }

    public string signature { get; set; }
    public string originalJson { get; set; }
    public string currencyCode { get; set; }
    public int purchasePrice { get; set; }
}

//This class contains basic methods to make Unity Store IAP calls

public class PurchaseController : MonoBehaviour
{
    [HideInInspector] public List<string> purchaseIdList = new List<string>();
    [HideInInspector] public List<string> RestoredDurables = new List<string>();

    public event Action<bool, string> billingSupportedResultEvent;
    public event Action<bool, string> purchaseItemResultEvent;
    /// <summary>
    /// Unlike purchaseItemResultEvent, this one carries the store Product rather than an id string.
    /// </summary>
    public event Action<bool, Product> purchaseProductResultEvent;
    public event Action<bool, string> consumeItemResultEvent;
    public event Action<bool, List<string>> queryInventoryResultEvent;
    public event Action<bool> restoreResultEvent;

    //initialise any relevant data, eg. setting public keys
    public virtual void Initialise()
    {
        Debug.Log("Base: Initialise");
    }

	public virtual PurchaseVerifyData GetPurchaseVerifyData(string itemId)
    {
        Debug.Log("Base: GetPurchaseVerifyData");
        // The base returns null for every id, so callers must handle null.
        return null;
    }

    public virtual PurchaseVerifyData GetPurchaseVerifyData(Product product)
    {
        Debug.Log("Base: GetPurchaseVerifyData");
        return null;
    }

    public virtual string GetPriceString(string id)
    {
        Debug.Log("Base: GetPriceString");
        // "none" stands in for a price whenever no subclass overrides this.
        return "none";
    }

    //check what 'non-durable' items we already own
    public virtual void QueryInventory()
    {
        Debug.Log("Base: Query Inventory");
    }

    //carry out a purchase of an item
    public virtual void PurchaseItem(string itemId)
    {
        Debug.Log("Base: Clicked to purchase " + itemId);
    }

    //consume 'non-durable' item
    public virtual void ConsumeItem(string signature)
    {
        Debug.Log("Base: Consume Item");
    }

    public virtual void ConsumeItem(Product product)
    {
        Debug.Log("Base: Consume Item");
    }

    public virtual void RestorePurchases()
    {
        Debug.Log("Base: Restore Purchases");
    }

    public virtual void ClearTransactionLog()
    {
        Debug.Log("Base: Restore Purchases");
    }

    public virtual bool StoreContainsItem(string id)
    {
        // The base reports every id as missing from the store.
        return false;
    }

    protected void RaiseBillingSupportedResultEvent(bool result, string resultString)
    {
        // The null check lets a result be raised when nothing has subscribed; invoking a null
        // event would throw NullReferenceException.
        if(billingSupportedResultEvent != null)
            billingSupportedResultEvent(result, resultString);
    }

    protected void RaisePurchaseItemResultEvent(bool result, string resultString)
    {
        if(purchaseItemResultEvent != null)
            purchaseItemResultEvent(result, resultString);
    }

    protected void RaisePurchaseProductResultEvent(bool result, Product product)
    {
        if(purchaseProductResultEvent != null)
            purchaseProductResultEvent(result, product);
    }

    protected void RaiseConsumeItemResultEvent(bool result, string resultString)
    {
        if(consumeItemResultEvent != null)
            consumeItemResultEvent(result, resultString);
    }

    protected void RaiseQueryInventoryResultEvent(bool result, List<string> idList)
    {
        if(queryInventoryResultEvent != null)
            queryInventoryResultEvent(result, idList);
    }

    protected void RaiseRestoreResultEvent(bool result)
    {
        if(restoreResultEvent != null)
            restoreResultEvent(result);
    }
}
