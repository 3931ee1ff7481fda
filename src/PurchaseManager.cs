/*
 * Runs in-app purchases between a store controller and the game's backend account services. Start
 * subscribes to the controller's events and waits for login and a loaded inventory before
 * initialising the store. Once billing is confirmed, the inventory query validates every stored
 * item. Each purchase is recorded, validated through AccountManager and logged with the
 * "SavePurchaseData" cloud script; on success the inventory is refreshed and the item consumed,
 * and the consume result grants the reward and raises purchaseItemResultEvent. Restores grant
 * missing durables one at a time through the "GrantRestoredItems" cloud script before reporting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.Json;
using PlayFab.ClientModels;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using PlayFab.Internal;

public class PurchaseManager : MonoBehaviour
{
	/// <summary>
	/// Assigned in the inspector; Start uses it as the purchase controller, so it must be set
	/// before Start runs.
	/// </summary>
	public UnityPurchaseController UnityController;

	private PurchaseController purchaseController;
	
	/// <summary>
	/// Stays true until the first PurchaseItem call. While true, ReceiptError and CriticalError do
	/// nothing, so validating stored purchases at launch raises no ErrorController errors.
	/// </summary>
	private bool IsStartup = true;

	
	/// <summary>
	/// The string is the item id for store or consume results, or "ValidateFailed" when backend
	/// validation rejects the receipt.
	/// </summary>
	public event System.Action<bool, string> purchaseItemResultEvent;
	/// <summary>
	/// Raised only after any restored durables have been granted, with the store's restore result.
	/// </summary>
	public event System.Action<bool> restoreResultEvent;

	public static PurchaseManager Instance { get; private set; }
	
	public bool BillingSupported { get; private set; }
	public string BillingSupportedError { get; private set; }
	
	/// <summary>
	/// Payload for the "SavePurchaseData" cloud script: jsonData holds a serialized
	/// StoredPurchaseData, and result is true only for "success" or "used".
	/// </summary>
	public class PlayfabStoredPurchaseData
	{
		[SerializeField]
		public string jsonData;
		[SerializeField]
		public bool result;
	}

	public class StoredPurchaseData
	{
		[SerializeField]
		public string itemId;
		
		[SerializeField]
		public string currencyCode;

		[SerializeField]
		public int purchasePrice;

		[SerializeField]
		public string purchaseResult;

		[SerializeField]
		public string localTime;

		[SerializeField]
		public string UtcTime;
	}
	
	
	
	/// <summary>
	/// Payload for the "GrantRestoredItems" cloud script.
	/// </summary>
	public class RestoreItemData
	{
		[SerializeField]
		public string itemId;
	}
	
	/// <summary>
	/// Keeps the first instance as the singleton and destroys later copies; the return stops a copy
	/// that is being destroyed from being marked DontDestroyOnLoad.
	/// </summary>
	private void Awake()
	{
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

	// Use this for initialization
	void Start ()
	{
		BillingSupported = false;
		purchaseController = UnityController;
		// Handlers are attached before Initialise is called in the coroutine, so no early store
		// result is missed.
		purchaseController.billingSupportedResultEvent += purchaseController_billingSupportedResultEvent;
		purchaseController.purchaseItemResultEvent += purchaseController_purchaseItemResultEvent;
		purchaseController.purchaseProductResultEvent += purchaseController_purchaseProductResultEvent;
		purchaseController.queryInventoryResultEvent += purchaseController_queryInventoryResultEvent;
		purchaseController.consumeItemResultEvent += purchaseController_consumeItemResultEvent;
		purchaseController.restoreResultEvent += PurchaseController_restoreResultEvent;
		
		StartCoroutine(WaitLoggedInCoroutine());
	}
	
	/// <summary>
	/// Polls once per frame until the account is logged in and its inventory is loaded, since
	/// validation, consuming and restoring all rely on that inventory.
	/// </summary>
	private IEnumerator WaitLoggedInCoroutine()
	{
		while(!AccountManager.IsLoggedIn)
		{
			yield return null;
		}
		
		while(AccountManager.Instance.CurrentAccountInventory == null)
		{
			yield return null;
		}
		purchaseController.Initialise();
	}

	/// <summary>
	/// A failed check only stores the error text; a successful one queries the store inventory,
	/// whose result validates each stored item.
	/// </summary>
	private void purchaseController_billingSupportedResultEvent(bool result, string errorString)
	{
		BillingSupported = result;
		if(!result)
		{
			BillingSupportedError = errorString;
		}
		else
		{
			QueryInventory();
		}
	}
	
	public string GetPriceString(string id)
	{
		return purchaseController.GetPriceString(id);
	}

	public void QueryInventory()
	{
		purchaseController.QueryInventory();
	}

	/// <summary>
	/// Clearing RestoringPurchases lets ValidateItem(Product) record analytics and consume;
	/// clearing IsStartup lets validation errors reach ErrorController from now on.
	/// </summary>
	public void PurchaseItem(string itemId)
	{
		AccountManager.RestoringPurchases = false;
		IsStartup = false;
		purchaseController.PurchaseItem(itemId);
	}
	
	/// <summary>
	/// While the flag is set, validated products are neither tracked nor consumed; the restore
	/// callback clears it.
	/// </summary>
	public void RestorePurchases()
	{
		AccountManager.RestoringPurchases = true;
		DebugLogger.Log("Restoring Purchases ?????");
		purchaseController.RestorePurchases();
	}

	/// <summary>
	/// The flag is cleared and the result forwarded only after CheckRestoreDurablePurchases has
	/// granted every pending durable.
	/// </summary>
	private void PurchaseController_restoreResultEvent(bool result)
	{
		System.Action checkDurablesAction = () =>
		{
			AccountManager.RestoringPurchases = false;
			DebugLogger.Log("Restored Purchases !!!!!!!!");
			if(restoreResultEvent != null) restoreResultEvent(result);
		};
		
		CheckRestoreDurablePurchases(checkDurablesAction);
	}

	/// <summary>
	/// Does nothing outside debug builds.
	/// </summary>
	public void ClearTransactionLog()
	{
		if(Debug.isDebugBuild)
		{
			purchaseController.ClearTransactionLog();
		}
	}

	/// <summary>
	/// Ids the store doesn't contain are ignored. The callback processes any backend error, removes
	/// the error handlers, saves a purchase record whatever the outcome, then consumes the item on
	/// success or raises "ValidateFailed".
	/// </summary>
	private void ValidateItem(string itemId)
	{
		if(!purchaseController.StoreContainsItem(itemId))
		{
			return;
		}
		
		PurchaseVerifyData verifyData = purchaseController.GetPurchaseVerifyData(itemId);
		
		System.Action<bool> action = (bool validateResult) =>
		{
			DebugLogger.Log("ValidateItem: " + validateResult);
			bool result = validateResult;
			
			string resultString = "success";
			
			if(!validateResult)
			{
				// Reads the error left by the failed validation call.
				resultString = PlayFabAccountManager.LastPlayFabError.Error.ToString();
				
				ErrorController.Instance.ProcessPlayfabError(PlayFabAccountManager.LastPlayFabError);
			}
			
			// Removed only after ProcessPlayfabError, so the handlers registered below still apply
			// to this error.
			RemoveValidationErrorActions();
			SavePurchaseToPlayfab(verifyData, itemId, resultString);
			
			if(result)
			{
				AnalyticsController.Instance.PurchasePremiumCurrencyWithRealCurrency(itemId, verifyData.currencyCode, verifyData.purchasePrice);
				
				StartCoroutine(ConsumeItemCoroutine(itemId));
			}
			else
			{
				if(purchaseItemResultEvent != null)
				{
					purchaseItemResultEvent(validateResult, "ValidateFailed");
				}
			}
		};
		
		// Handlers must be registered before the call so a rejected receipt reaches ReceiptError
		// or CriticalError.
		AddValidationErrorActions();
		AccountManager.Instance.ValidateStorePurchase(verifyData, action);
	}

	/// <summary>
	/// Same flow for a Product, except that while purchases are being restored the item is neither
	/// tracked in analytics nor consumed.
	/// </summary>
	private void ValidateItem(Product product)
	{
		if(!purchaseController.StoreContainsItem(product.definition.id))
		{
			return;
		}

		PurchaseVerifyData verifyData = purchaseController.GetPurchaseVerifyData(product);

		System.Action<bool> action = (bool validateResult) =>
		{
			DebugLogger.Log("..ValidateItem: " + validateResult);
			bool result = validateResult;
			
			string resultString = "success";
			
			if(!validateResult)
			{
				resultString = PlayFabAccountManager.LastPlayFabError.Error.ToString();

				ErrorController.Instance.ProcessPlayfabError(PlayFabAccountManager.LastPlayFabError);
			}

			RemoveValidationErrorActions();
			SavePurchaseToPlayfab(verifyData, product.definition.id, resultString);

			if(result)
			{
				if(!AccountManager.RestoringPurchases)
				{ //If we're restoring non-consumables, don't track this as a purchase
					AnalyticsController.Instance.PurchasePremiumCurrencyWithRealCurrency(product.definition.id, verifyData.currencyCode, verifyData.purchasePrice);
					
					StartCoroutine(ConsumeItemCoroutine(product));
				}
			}
			else
			{
				if(purchaseItemResultEvent != null)
				{
					purchaseItemResultEvent(validateResult, "ValidateFailed");
				}
			}
		};

		AddValidationErrorActions();
		AccountManager.Instance.ValidateStorePurchase(verifyData, action);
	}

	/// <summary>
	/// Refreshes the player's inventory, waits a frame at a time until the callback fires, then
	/// asks the store to consume the item.
	/// </summary>
	private IEnumerator ConsumeItemCoroutine(string itemId)
	{
		bool error = false;
		bool doneInventory = false;
		
		DebugLogger.Log("ConsumeItemCoroutine");
		System.Action<bool> inventoryAction = (bool result) =>
		{
			DebugLogger.Log("inventory result: " + result);
			doneInventory = true;
			if(!result) error = true;
			
		};
		AccountManager.Instance.GetCurrentInventory(inventoryAction);
		
		while(!doneInventory)
		{
			yield return null;
		}
		
		ConsumeItem(itemId);
	}

	private void ConsumeItem(string itemId)
	{
		purchaseController.ConsumeItem(itemId);
	}

	/// <summary>
	/// Product variant of the refresh-then-consume step above.
	/// </summary>
	private IEnumerator ConsumeItemCoroutine(Product product)
	{
		bool error = false;
		bool doneInventory = false;

		DebugLogger.Log("..ConsumeItemCoroutine");
		System.Action<bool> inventoryAction = (bool result) =>
		{
			DebugLogger.Log("..inventory result: " + result);
			doneInventory = true;
			if(!result) error = true;

		};
		AccountManager.Instance.GetCurrentInventory(inventoryAction);

		while(!doneInventory)
		{
			yield return null;
		}

		ConsumeItem(product);
	}
	
	private void ConsumeItem(Product product)
	{
		purchaseController.ConsumeItem(product);
	}

	/// <summary>
	/// A failed store purchase is forwarded with its id; a successful one is recorded in
	/// PurchaseItemContainer before validation starts.
	/// </summary>
	private void purchaseController_purchaseItemResultEvent(bool result, string itemId)
	{
		if(!result) //there was an issue with the purchase process
		{
			if(purchaseItemResultEvent != null)
				purchaseItemResultEvent(false, itemId);
			return;
		}
		
		PurchaseItemContainer.Instance.AddNewPurchase(itemId);

		ValidateItem(itemId);
	}

	private void purchaseController_purchaseProductResultEvent(bool result, Product product)
	{
		if(!result) //there was an issue with the purchase process
		{
			if(purchaseItemResultEvent != null)
				purchaseItemResultEvent(false, product.definition.id);
			return;
		}
		
		PurchaseItemContainer.Instance.AddNewPurchase(product.definition.id);

		ValidateItem(product);
	}

	/// <summary>
	/// Only a successful consume grants the real-money reward and marks the purchase consumed
	/// before reporting success.
	/// </summary>
	private void purchaseController_consumeItemResultEvent(bool result, string itemId)
	{
		if(result)
		{
			RewardsController.Instance.AddRealMoneyPurchaseReward(itemId);
			PurchaseItemContainer.Instance.PurchaseConsumed(itemId);
			
			if(purchaseItemResultEvent != null)
				purchaseItemResultEvent(result, itemId);
		}
		else
		{
			if(purchaseItemResultEvent != null)
				purchaseItemResultEvent(false, itemId);
		}
	}

	/// <summary>
	/// A null list stops here; otherwise every stored id is added to the container and then
	/// validated one by one.
	/// </summary>
	private void purchaseController_queryInventoryResultEvent(bool result, List<string> idList)
	{
		if(idList == null) return;
		
		PurchaseItemContainer.Instance.AddStoredPurchases(idList);
		
		foreach(string idItem in idList)
		{
			ValidateItem(idItem);
		}
	}
	
	/// <summary>
	/// Sends the record without waiting; the callback only logs the result.
	/// </summary>
	private void SavePurchaseToPlayfab(PurchaseVerifyData purchaseData, string itemId, string resultString)
	{		
		PlayfabStoredPurchaseData storedData = GetStoreData(purchaseData, itemId, resultString);
		
		AccountManager.CloudScriptResponseDelegate action = (Dictionary<string, string> data, bool result) =>
		{
			Debug.Log("SavePurchaseData: " + result);
		};
		AccountManager.Instance.RunCloudScript("SavePurchaseData", storedData, action);
	}
	
	/// <summary>
	/// For example, "success" gives result true, while an error name such as "InvalidReceipt" gives
	/// false.
	/// </summary>
	private PlayfabStoredPurchaseData GetStoreData(PurchaseVerifyData purchaseData, string itemId, string resultString)
	{
		PlayfabStoredPurchaseData data = new PlayfabStoredPurchaseData();
		
		data.jsonData = GetStoreDataJSON(purchaseData, itemId, resultString);
		if(resultString == "success" || resultString == "used")
		{
			data.result = true;
		}
		else
		{
			data.result = false;
		}
		
		return data;
	}

	/// <summary>
	/// Both times are formatted with DateTime.ToString, so their text follows the device's current
	/// culture.
	/// </summary>
	private string GetStoreDataJSON(PurchaseVerifyData purchaseData, string itemId, string result)
	{
		StoredPurchaseData data = new StoredPurchaseData();
		data.itemId = itemId;
		data.currencyCode = purchaseData.currencyCode;
		data.purchasePrice = purchaseData.purchasePrice;
		data.purchaseResult = result;
		data.localTime = System.DateTime.Now.ToString();
		data.UtcTime = System.DateTime.UtcNow.ToString();
		
		string json = JsonWrapper.SerializeObject(data, PlayFabUtil.ApiSerializerStrategy);
		return json;
	}
	
	/// <summary>
	/// Only acts after the first PurchaseItem call.
	/// </summary>
	private void ReceiptError()
	{
		if(!IsStartup)
		{
			ErrorController.Instance.RaiseError(ErrorController.ErrorCode.PurchaseReceiptError);
		}
	}
	
	/// <summary>
	/// Only acts after the first PurchaseItem call.
	/// </summary>
	private void CriticalError()
	{
		if(!IsStartup)
		{
			ErrorController.Instance.RaiseCriticalPlayfabError();
		}
	}

	/// <summary>
	/// Receipt problems map to ReceiptError; InvalidParams and DownstreamServiceUnavailable map to
	/// CriticalError.
	/// </summary>
	private void AddValidationErrorActions()
	{
		ErrorController.Instance.AddErrorAction(PlayFabErrorCode.ReceiptAlreadyUsed, ReceiptError);
		ErrorController.Instance.AddErrorAction(PlayFabErrorCode.InvalidParams, CriticalError);
		ErrorController.Instance.AddErrorAction(PlayFabErrorCode.InvalidReceipt, ReceiptError);
		ErrorController.Instance.AddErrorAction(PlayFabErrorCode.ReceiptAlreadyUsed, ReceiptError);
		ErrorController.Instance.AddErrorAction(PlayFabErrorCode.ReceiptDoesNotContainInAppItems, ReceiptError);
		ErrorController.Instance.AddErrorAction(PlayFabErrorCode.ReceiptContainsMultipleInAppItems, ReceiptError);
		ErrorController.Instance.AddErrorAction(PlayFabErrorCode.InvalidBundleID, ReceiptError);
		ErrorController.Instance.AddErrorAction(PlayFabErrorCode.InvalidVirtualCurrency, ReceiptError);
		ErrorController.Instance.AddErrorAction(PlayFabErrorCode.DownstreamServiceUnavailable, CriticalError);
		ErrorController.Instance.AddErrorAction(PlayFabErrorCode.NoMatchingCatalogItemForReceipt, ReceiptError);
		ErrorController.Instance.AddErrorAction(PlayFabErrorCode.InvalidCurrencyCode, ReceiptError);
	}
	
	/// <summary>
	/// Removes the same codes registered in AddValidationErrorActions, so the handlers only apply
	/// while a validation is pending.
	/// </summary>
	private void RemoveValidationErrorActions()
	{
		ErrorController.Instance.RemoveErrorAction(PlayFabErrorCode.ReceiptAlreadyUsed);
		ErrorController.Instance.RemoveErrorAction(PlayFabErrorCode.InvalidParams);
		ErrorController.Instance.RemoveErrorAction(PlayFabErrorCode.InvalidReceipt);
		ErrorController.Instance.RemoveErrorAction(PlayFabErrorCode.ReceiptAlreadyUsed);
		ErrorController.Instance.RemoveErrorAction(PlayFabErrorCode.ReceiptDoesNotContainInAppItems);
		ErrorController.Instance.RemoveErrorAction(PlayFabErrorCode.ReceiptContainsMultipleInAppItems);
		ErrorController.Instance.RemoveErrorAction(PlayFabErrorCode.InvalidBundleID);
		ErrorController.Instance.RemoveErrorAction(PlayFabErrorCode.InvalidVirtualCurrency);
		ErrorController.Instance.RemoveErrorAction(PlayFabErrorCode.DownstreamServiceUnavailable);
		ErrorController.Instance.RemoveErrorAction(PlayFabErrorCode.NoMatchingCatalogItemForReceipt);
		ErrorController.Instance.RemoveErrorAction(PlayFabErrorCode.InvalidCurrencyCode);
	}

	public void PurchaseItemWithGems()
	{
	
	}
	
	/// <summary>
	/// With no pending durables the callback runs at once; otherwise the durables are granted in a
	/// coroutine that calls it at the end.
	/// </summary>
	public void CheckRestoreDurablePurchases(System.Action resultAction = null)
	{
		if(purchaseController.RestoredDurables.Count == 0)
		{
			if(resultAction != null) resultAction();
			return;
		}
		
		StartCoroutine(RestoreDurablesCoroutine(resultAction));
	}

	/// <summary>
	/// Takes durables from the front of the list. Any already in the player's inventory are
	/// skipped, and each missing one is granted and awaited before the next. For example, with [a,
	/// b] where a is owned, only b is granted, and then resultAction runs.
	/// </summary>
	private IEnumerator RestoreDurablesCoroutine(System.Action resultAction)
	{
		bool complete = false;
		
		AccountManager.CloudScriptResponseDelegate response = (Dictionary<string, string> data, bool result) =>
		{
			DebugLogger.Log("GrantRestoredItems: " + result);
			complete = true;
		};
		
		while(purchaseController.RestoredDurables.Count != 0)
		{
			// Reset for each item so the wait below waits for this item's response.
			complete = false;
			
			string itemId = purchaseController.RestoredDurables[0];
			// Removed before granting, so a failed grant is not retried by this loop.
			purchaseController.RestoredDurables.RemoveAt(0);

			if(!AccountManager.Instance.PlayerInventoryContains(itemId))
			{
				DebugLogger.Log("GrantItem: " + itemId);
				
				RestoreItemData itemData = GetRestoreItemData(itemId);

				AccountManager.Instance.RunCloudScript("GrantRestoredItems", itemData, response);
				
				while(!complete)
				{
					yield return null;
				}				
			}
			
			// Waits one frame between items.
			yield return null;
		}
		
		if(resultAction != null) resultAction();
	}
	
	private RestoreItemData GetRestoreItemData(string itemId)
	{
		RestoreItemData data = new RestoreItemData() { itemId = itemId };
		return data;
	}
}
