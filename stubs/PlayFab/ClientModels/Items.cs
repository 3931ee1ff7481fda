// Stand-in for the PlayFab SDK's PlayFab.ClientModels: catalog, inventory, purchase and receipt
// requests and results the game sends and reads.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    /// <summary>
    /// Has fewer fields than the SDK's CatalogItem, which also carries others such as ItemImageUrl,
    /// IsStackable and IsTradable, so game code that reads those fields will not compile against
    /// this stub.
    /// </summary>
    public class CatalogItem
    {
        public string ItemId;
        public string ItemClass;
        public string CatalogVersion;
        public string DisplayName;
        public string Description;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public Dictionary<string, uint> RealCurrencyPrices;
        public List<string> Tags;
        public string CustomData;
        public CatalogItemConsumableInfo Consumable;
        public CatalogItemBundleInfo Bundle;
    }

    public class CatalogItemConsumableInfo
    {
        public uint? UsageCount;
    }

    public class CatalogItemBundleInfo
    {
        public List<string> BundledItems;
        public Dictionary<string, uint> BundledVirtualCurrencies;
    }

    public class ItemInstance
    {
        public string ItemId;
        public string ItemInstanceId;
        public string ItemClass;
        public string CatalogVersion;
        public string DisplayName;
        public DateTime? PurchaseDate;
        public int? RemainingUses;
        public string UnitCurrency;
        public uint UnitPrice;
        public Dictionary<string, string> CustomData;
    }

    public class GetCatalogItemsRequest : PlayFabRequestCommon
    {
        public string CatalogVersion;
    }

    public class GetCatalogItemsResult : PlayFabResultCommon
    {
        public List<CatalogItem> Catalog;
    }

    public class GetUserInventoryRequest : PlayFabRequestCommon
    {
    }

    /// <summary>
    /// The SDK's result also carries VirtualCurrencyRechargeTimes, which this stub does not have.
    /// </summary>
    public class GetUserInventoryResult : PlayFabResultCommon
    {
        public List<ItemInstance> Inventory;
        public Dictionary<string, int> VirtualCurrency;
    }

    /// <summary>
    /// The SDK's request also has CharacterId and StoreId, and this stub has neither.
    /// </summary>
    public class PurchaseItemRequest : PlayFabRequestCommon
    {
        public string ItemId;
        public int Price;
        public string VirtualCurrency;
        public string CatalogVersion;
    }

    public class PurchaseItemResult : PlayFabResultCommon
    {
        public List<ItemInstance> Items;
    }

    public class ConsumeItemRequest : PlayFabRequestCommon
    {
        public string ItemInstanceId;
        public int ConsumeCount;
    }

    public class ConsumeItemResult : PlayFabResultCommon
    {
        public string ItemInstanceId;
        public int RemainingUses;
    }

    public class AddUserVirtualCurrencyRequest : PlayFabRequestCommon
    {
        public string VirtualCurrency;
        public int Amount;
    }

    public class ModifyUserVirtualCurrencyResult : PlayFabResultCommon
    {
        public string PlayFabId;
        public string VirtualCurrency;
        public int BalanceChange;
        public int Balance;
    }

    public class ValidateGooglePlayPurchaseRequest : PlayFabRequestCommon
    {
        public string ReceiptJson;
        public string Signature;
    }

    public class ValidateGooglePlayPurchaseResult : PlayFabResultCommon
    {
    }

    public class RestoreIOSPurchasesRequest : PlayFabRequestCommon
    {
        public string ReceiptData;
    }

    public class RestoreIOSPurchasesResult : PlayFabResultCommon
    {
    }
}
