/*
 * Connects the PurchaseController interface to Unity IAP. Awake fixes the consumable and durable
 * product ids and builds a receipt validator; Initialise registers those ids with Unity IAP, whose
 * callbacks store the controller and the list of purchasable products. A purchase started by
 * PurchaseItem returns through ProcessPurchase, which holds the product in CurrentProducts and
 * answers Pending, then raises the purchase result at once on Android or after the app receipt
 * appears on iPhone. Callers then read receipt data with GetPurchaseVerifyData and finish with
 * ConsumeItem, which confirms the pending purchase with the store and drops the product.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using PlayFab;
using PlayFab.Json;
using UnityEngine.Purchasing.Security;
 
 
public class UnityPurchaseController : PurchaseController, IStoreListener
{
    /// Unity IAP objects
    private static IStoreController m_StoreController;
    /// <summary>
    /// Both store references are static and are set together by OnInitialized; IsInitialized is
    /// true only once both are non-null.
    /// </summary>
    private static IExtensionProvider m_StoreExtensionProvider;
    /// <summary>
    /// Checks Apple receipts during a restore; built in Awake from the Google Play and Apple tangle
    /// data and this app's identifier.
    /// </summary>
    private CrossPlatformValidator validator;
    /// <summary>
    /// Ids registered as Consumable; ProcessPurchase also uses this list and DurableProductIds to
    /// classify each purchased product.
    /// </summary>
    private List<string> ConsumableProductIds = new List<string>();
    /// <summary>
    /// Ids registered as NonConsumable; during a restore only these are checked and recorded, and
    /// one already in the player's inventory is never left pending.
    /// </summary>
    private List<string> DurableProductIds = new List<string>();
    /// <summary>
    /// Products whose purchase returned Pending and that a ConsumeItem overload has not yet
    /// confirmed.
    /// </summary>
    private List<Product> CurrentProducts = new List<Product>();
    /// <summary>
    /// Products the store reported as purchasable at initialization; empty until then, so price
    /// lookups return the fallback text.
    /// </summary>
    private List<Product> AvailableProducts = new List<Product>();
    /// <summary>
    /// iOS app receipt, filled by the wait coroutines and reset to empty when one starts; the
    /// iPhone verify data reads it.
    /// </summary>
    private string ReceiptData;

    ///
    /// Singleton Instance
    ///
    public static UnityPurchaseController Instance { get; private set; }


    #region MonoBehaviour Functions

    void Awake()
    {
      // A second instance destroys itself before adding ids, so the lists are filled once, on the
      // instance that persists.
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
      
      ConsumableProductIds.Add("currency_pack_001");
      ConsumableProductIds.Add("currency_pack_002");
      ConsumableProductIds.Add("currency_pack_003");
      ConsumableProductIds.Add("currency_pack_004");
      ConsumableProductIds.Add("currency_pack_005");
      ConsumableProductIds.Add("offer_pack_001");
      ConsumableProductIds.Add("token_pack_005");
      ConsumableProductIds.Add("boost_pack_001");
      ConsumableProductIds.Add("boost_pack_002");
      ConsumableProductIds.Add("boostsub_pack_001");
      ConsumableProductIds.Add("boostsub_pack_002");
      
      DurableProductIds.Add("hero_109");
      DurableProductIds.Add("hero_110");
      
      var appId = Application.identifier;
      validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), appId);
    }

    #endregion


    #region IAP Controller Functions

    public override string GetPriceString(string id)
    {
      // Looks only in AvailableProducts, so an id that was not purchasable at initialization, or
      // any id before it, gives "out of Stock".
      var result = AvailableProducts.Find(e => e.definition.id == id);
      if (result != null)
      {
        return result.metadata.localizedPriceString;
      }
      return "out of Stock";
    }

    public override bool StoreContainsItem(string id)
    {
      // Same lookup as GetPriceString, so it also answers false before initialization.
      var result = AvailableProducts.Find(e => e.definition.id == id);
      if (result != null)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Initialise
    /// Call this function to initialize Unity IAP
    /// </summary>
    ///
    public override void Initialise()
    {
      if (m_StoreController == null)
      {

        if (IsInitialized())
        {
          return;
        }

        // Every id in both lists is added with its product type; the result arrives later through
        // OnInitialized or OnInitializeFailed.
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach(string id in ConsumableProductIds)
        {
          builder.AddProduct(id, ProductType.Consumable);
        }
        foreach(string id in DurableProductIds)
        {
          builder.AddProduct(id, ProductType.NonConsumable);
        }

        UnityPurchasing.Initialize(this, builder);
      }
    }

    /// <summary>
    /// IsInitialized
    /// Determines if Unity IAP was successfully initialized
    /// </summary>
    /// <returns><c>true</c>, if initialized, <c>false</c> otherwise.</returns>
      public bool IsInitialized()
    {
      return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public override void QueryInventory()
    {
      // Reports success with no data straight away; the store is not queried.
      RaiseQueryInventoryResultEvent(true, null);
    }

    /// <summary>
    /// PurchaseItem
    /// Purchases an item using the Unity IAP buy product functionality
    /// </summary>
    /// <param name="productId">product id that we wish to buy - references what was set in the Product Catalog</param>
    public override void PurchaseItem(string productId)
    {
      if (IsInitialized())
      {
        // The outcome of InitiatePurchase arrives later through ProcessPurchase or
        // OnPurchaseFailed; the failure paths here report through the consume-result event
        // instead.
        Product product = m_StoreController.products.WithID(productId);

        if (product != null && product.availableToPurchase)
        {
          Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
          DebugLogger.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
          // buy the item
          m_StoreController.InitiatePurchase(product);
        }
        else
        {
          Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
          DebugLogger.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
          RaiseConsumeItemResultEvent(false, productId);
        }
      }
      else
      {
        Debug.Log("BuyProductID FAIL. Not initialized.");
        // Unlike the branch above, this failure is not written to the DebugLogger.
        RaiseConsumeItemResultEvent(false, productId);
      }
    }

    public override PurchaseVerifyData GetPurchaseVerifyData(string itemId)
    {
      // Only a product still pending in CurrentProducts is used; otherwise, or if its receipt does
      // not parse as JSON, the result is null.
      var result = CurrentProducts.Find(e => e.definition.id == itemId);
      if (result == null)
      {
        return null;
      }
      var dict = JsonWrapper.DeserializeObject<Dictionary<string, System.Object>>(result.receipt);
      if (dict == null)
      {
        return null;
      }

      PurchaseVerifyData verifyData = null;
      // Read on every platform but used only by the Android branch.
      string Payload = (string)dict["Payload"];

      ProductMetadata meta = result.metadata;

      if (Application.platform == RuntimePlatform.IPhonePlayer)
      {
        // Price in hundredths, truncated: a localized price of 4.99 becomes 499. iPhone data
        // carries the app-level receipt held in ReceiptData rather than this product's receipt.
        int price = (int)(meta.localizedPrice * 100);
        verifyData = new PurchaseVerifyData(ReceiptData, meta.isoCurrencyCode, price);
        DebugLogger.Log("Returning apple Receipt data: " + itemId);
      }

      if (Application.platform == RuntimePlatform.Android)
      {
        // On Android the Payload is itself JSON, whose json and signature fields go into the
        // verify data; on other platforms the method returns null.
        var payDict = JsonWrapper.DeserializeObject<Dictionary<string, System.Object>>(Payload);
        string json = (string)payDict["json"];
        string signature = (string)payDict["signature"];
        verifyData = new PurchaseVerifyData(signature, json);

        verifyData.currencyCode = meta.isoCurrencyCode;
        verifyData.purchasePrice = (int)(meta.localizedPrice * 100);
        DebugLogger.Log("Returning android Receipt data: " + itemId);
      }

      return verifyData;
    }

    public override PurchaseVerifyData GetPurchaseVerifyData(Product product)
    {
      bool contains = false;
      // Membership in CurrentProducts is only logged; the given product's own receipt is used
      // either way.
      if (CurrentProducts.Contains(product))
      {
        contains = true;
      }
      DebugLogger.Log("..GetPurchaseVerifyData contains: "+contains);

      Product matchingProduct = product;

      var dict = JsonWrapper.DeserializeObject<Dictionary<string, System.Object>>(matchingProduct.receipt);
      if (dict == null)
      {
        return null;
      }

      PurchaseVerifyData verifyData = null;
      string Payload = (string)dict["Payload"];

      ProductMetadata meta = matchingProduct.metadata;

      if (Application.platform == RuntimePlatform.IPhonePlayer)
      {
        int price = (int)(meta.localizedPrice * 100);
        verifyData = new PurchaseVerifyData(ReceiptData, meta.isoCurrencyCode, price);
        DebugLogger.Log("..Returning apple Receipt data: " + product.definition.id);
      }

      if (Application.platform == RuntimePlatform.Android)
      {
        var payDict = JsonWrapper.DeserializeObject<Dictionary<string, System.Object>>(Payload);
        string json = (string)payDict["json"];
        string signature = (string)payDict["signature"];
        verifyData = new PurchaseVerifyData(signature, json);

        verifyData.currencyCode = meta.isoCurrencyCode;
        verifyData.purchasePrice = (int)(meta.localizedPrice * 100);
        DebugLogger.Log("..Returning android Receipt data: " + product.definition.id);
      }

      return verifyData;
    }

    /// <summary>
    /// ConsumeItem
    /// Finalizes a purchase by sending a ConfirmPendingPurchase, telling the app store that the game has received the product
    /// </summary>
    /// <param name="itemId">id of the pending product that we wish to finalize</param>
    public override void ConsumeItem(string itemId)
    {
      DebugLogger.Log("ConsumeItem: " + itemId);
      // Confirms the first pending product with this id so the store closes the transaction,
      // removes it from CurrentProducts and reports success.
      Product matchingProduct = CurrentProducts.Find(e => e.definition.id == itemId);

      m_StoreController.ConfirmPendingPurchase(matchingProduct);
      CurrentProducts.Remove(matchingProduct);
      RaiseConsumeItemResultEvent(true, itemId);
    }

    public override void ConsumeItem(Product product)
    {
      bool contains = false;
      if (CurrentProducts.Contains(product))
      {
        contains = true;
      }
      DebugLogger.Log("ConsumeItemProduct: " + product.definition.id+", contains: "+contains);

      Product matchingProduct = product;

      // Confirmed even when the product is not in CurrentProducts; it is removed only if present,
      // and success is reported in both cases.
      m_StoreController.ConfirmPendingPurchase(matchingProduct);
      if (CurrentProducts.Contains(matchingProduct))
      {
        CurrentProducts.Remove(matchingProduct);
      }
      RaiseConsumeItemResultEvent(true, product.definition.id);
    }
    #endregion


    #region Store Specific functions

    public override void RestorePurchases()
    {
      // An uninitialized store reports failure before any platform check.
      if (!IsInitialized())
      {
        Debug.Log("RestorePurchases FAIL. Not initialized.");
        RaiseRestoreResultEvent(false);
        return;
      }

      // only success on iOS and OSX, not supported on all platforms
      if (Application.platform == RuntimePlatform.IPhonePlayer ||
          Application.platform == RuntimePlatform.OSXPlayer)
      {
        Debug.Log("RestorePurchases started ...");

        // fetch the Apple store-specific subsystem
        var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
        // begin the asynchronous process of restoring purchases
        apple.RestoreTransactions((result) => {
          // The callback raises success whatever the result flag says.
          DebugLogger.Log("Unity Restore: " + result);
          Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
          RaiseRestoreResultEvent(true);
        });
      }
      else
      {
        Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        RaiseRestoreResultEvent(false);
      }
    }

    public override void ClearTransactionLog()
    {
      // Acts only in debug builds with an initialized store; otherwise nothing happens.
      if (Debug.isDebugBuild == true)
      {
        if (IsInitialized())
        {
          UnityPurchasing.ClearTransactionLog();
        }
      }
    }

    #endregion


    #region IStoreListener functions

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
      Debug.Log("OnInitialized: PASS");
      DebugLogger.Log("UnityPurchaseManager OnInitialized: PASS");

      // Purchasing has succeeded initializing. Collect our Purchasing references.
      // store the controller
      m_StoreController = controller;
      // store the extension, which controls the specific store
      m_StoreExtensionProvider = extensions;

      Debug.Log("Available items:");
      // Rebuilt on each initialization, so only products that are currently purchasable are
      // listed.
      AvailableProducts.Clear();
      foreach (var item in controller.products.all)
      {
        if (item.availableToPurchase)
        {
          AvailableProducts.Add(item);
        }
      }
      RaiseBillingSupportedResultEvent(true, string.Empty);
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
      // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
      Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
      DebugLogger.Log("UnityPurchaseManager OnInitializeFailed: "+error);
      // Billing is reported as unsupported, with the failure reason in the message.
      RaiseBillingSupportedResultEvent(false, "CanMakePayments error: " + error);
    }

    
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
      string itemId = args.purchasedProduct.definition.id;
      // An id in neither list counts as neither durable nor consumable and takes the ordinary
      // pending path below.
      bool isDurable = DurableProductIds.Contains(itemId);
      bool isConsumable = ConsumableProductIds.Contains(itemId);
      DebugLogger.Log("ProcessPurchase: "+itemId);

      

      // restoring purchases and we have already unlocked this item
      if (AccountManager.RestoringPurchases == true)
      {
        // While restoring, any non-durable purchase is completed at once, so nothing is granted
        // again.
        if (isDurable == false)
        {
          return PurchaseProcessingResult.Complete;
        }
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
        Application.platform == RuntimePlatform.OSXPlayer ||
        Application.platform == RuntimePlatform.tvOS)
        {
          // Apple AppStore specific code
          try
          {
            // Here you can validate the receipt from iOS and Mac platforms
            IPurchaseReceipt[] result = validator.Validate(args.purchasedProduct.receipt);
            DebugLogger.Log("Receipt is valid. Contents:");
            {
              // Each receipt entry for this id whose item is not yet in the player's inventory or
              // in RestoredDurables is added to RestoredDurables once; every entry's details are
              // only logged.
              foreach (IPurchaseReceipt productReceipt in result)
              {
                if (productReceipt.productID == itemId)
                {
                  if (AccountManager.Instance.PlayerInventoryContains(itemId) == false)
                  {
                    if (RestoredDurables.Contains(itemId) == false)
                    {
                      if (isDurable == true)
                      {
                        RestoredDurables.Add(itemId);
                        DebugLogger.Log("Restore durables added: " + productReceipt.productID);
                      }
                    }
                  }
                }
                Debug.Log(productReceipt.purchaseDate);
                Debug.Log(productReceipt.transactionID);

                AppleInAppPurchaseReceipt apple = productReceipt as AppleInAppPurchaseReceipt;
                if (null != apple)
                {
                  Debug.Log(apple.originalTransactionIdentifier);
                  Debug.Log(apple.subscriptionExpirationDate);
                  Debug.Log(apple.cancellationDate);
                  Debug.Log(apple.quantity);
                }
              }
            }
          }
          catch (IAPSecurityException)
          {
            // A receipt that fails validation is logged, and the purchase continues to the checks
            // below.
            DebugLogger.Log("Invalid receipt, not unlocking content");
          }          
        }
      }
      
      // if player already owns a durable item. it should only be restorable, not purchaseable. don't consume it.
      if (isDurable == true)
      {
        // A durable the player already owns is completed without being added to CurrentProducts,
        // whether restoring or not.
        if (AccountManager.Instance.PlayerInventoryContains(itemId) == true)
        {
          return PurchaseProcessingResult.Complete;
        }
      }
      

      Product product = args.purchasedProduct;
      // Recorded so GetPurchaseVerifyData and ConsumeItem can find it by id; on platforms other
      // than Android and iPhone no result event is raised here.
      CurrentProducts.Add(product);
      if (Application.platform == RuntimePlatform.Android)
      {
        RaisePurchaseProductResultEvent(true, product);
      }
      if (Application.platform == RuntimePlatform.IPhonePlayer)
      {
        StartCoroutine(WaitForProductReceiptCoroutine(product));
      }

      // Pending keeps the store transaction open until a ConsumeItem overload calls
      // ConfirmPendingPurchase.
      return PurchaseProcessingResult.Pending;
    }

    IEnumerator WaitForProductReceiptCoroutine(Product product)
    {
      int count = 0;
      // Reset at the start, so iPhone verify data holds an empty receipt until a non-empty one is
      // found.
      ReceiptData = string.Empty;
      while (ReceiptData == string.Empty)
      {
        // A fresh configuration is built on every pass to read the current app receipt; the loop
        // waits one frame per empty read.
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        string receipt = builder.Configure<IAppleConfiguration>().appReceipt;
        if (receipt != null && receipt.Length > 0)
        {
          ReceiptData = receipt;
        }
        else
        {
          // count is the number of frames waited: a receipt found on the third check gives 2.
          count++;
          yield return null;
        }
      }
      DebugLogger.Log("WaitForProductReceipt: " + count);
      RaisePurchaseProductResultEvent(true, product);
    }

    /// <summary>
    /// Same wait keyed by item id, but it yields one more frame after the receipt is found and
    /// raises the item purchase event instead.
    /// </summary>
    IEnumerator WaitForReceiptCoroutine(string itemId)
    {
      ReceiptData = string.Empty;
      while (ReceiptData == string.Empty)
      {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        string receipt = builder.Configure<IAppleConfiguration>().appReceipt;
        if (receipt != null && receipt.Length > 0)
        {
          ReceiptData = receipt;
        }
        yield return null;
      }
      RaisePurchaseItemResultEvent(true, itemId);
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
      // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing this reason with the user.
      Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
      DebugLogger.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
      string itemId = product.definition.id;
      // Failure is reported through the consume-result event using the product id, while the log
      // shows the store-specific id.
      RaiseConsumeItemResultEvent(false, itemId);
    }

    #endregion
}
