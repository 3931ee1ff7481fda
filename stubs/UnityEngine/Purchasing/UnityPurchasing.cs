// Stand-in for Unity IAP (UnityEngine.Purchasing): no store is reached. Initialising answers on a
// later frame with the products the game configured; every purchase answers unpaid
// (OnPurchaseFailed, PaymentDeclined) unless a test sets UnityPurchasing.TestPays.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IStoreConfiguration { }
    public interface IPurchasingModule { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IAppleConfiguration : IStoreConfiguration
    {
        string appReceipt { get; }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    // No store answers, so no price is known: the price string and currency stay empty.
    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; } = string.Empty;
        public decimal localizedPrice { get; private set; }
        public string isoCurrencyCode { get; private set; } = string.Empty;
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; } = new ProductMetadata();
        /// <summary>
        /// Always true here, while Unity IAP reports false for products the store did not return.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        public ProductCollection(Product[] products)
        {
            all = products;
        }

        public Product[] all { get; private set; }

        public Product WithID(string id)
        {
            return Array.Find(all, p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }

        public Product purchasedProduct { get; private set; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, id, type));
            return this;
        }

        public T Configure<T>() where T : IStoreConfiguration
        {
            // Only IAppleConfiguration can be asked for here, and any other type fails the cast;
            // the store given back has no listener and no products.
            return (T)(IStoreConfiguration)new Store(null, new Product[0]);
        }
    }

    public static class UnityPurchasing
    {
        // Test hook: while true, a purchase is paid and handed to ProcessPurchase with an unsigned
        // receipt; otherwise every purchase fails as PaymentDeclined.
        public static bool TestPays;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Product[] products = builder.products.ConvertAll(d => new Product(d)).ToArray();
            Store store = new Store(listener, products);
            // Initialising always succeeds on the next frame, even with no products, whereas Unity
            // IAP reports NoProductsAvailable through OnInitializeFailed when no product is
            // available.
            EngineLoop.NextFrame(() => listener.OnInitialized(store, store));
        }

        public static void ClearTransactionLog()
        {
            // Only logs a line here, while Unity IAP clears its log of completed transactions.
            Console.WriteLine("UnityPurchasing: transaction log cleared");
        }
    }

    // The one store object behind the controller, the extensions and the Apple configuration.
    class Store : IStoreController, IExtensionProvider, IAppleExtensions, IAppleConfiguration
    {
        static int transactions;
        readonly IStoreListener listener;

        public Store(IStoreListener listener, Product[] products)
        {
            this.listener = listener;
            this.products = new ProductCollection(products);
        }

        public ProductCollection products { get; private set; }

        // No App Store receipt exists on this device.
        public string appReceipt { get { return string.Empty; } }

        public void InitiatePurchase(Product product)
        {
            EngineLoop.NextFrame(() =>
            {
                if (!UnityPurchasing.TestPays)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.receipt = Receipt(product.definition.id, "test-" + ++transactions);
                // The Complete or Pending answer is ignored, so a Pending purchase is never
                // delivered again on a later start, as Unity IAP would do.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        public void ConfirmPendingPurchase(Product product)
        {
            // Only logs the product id; no transaction is finished and no state changes, unlike
            // Unity IAP, which completes the pending purchase.
            Console.WriteLine("UnityPurchasing: confirmed " + (product == null ? "null" : product.definition.id));
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            // Only IAppleExtensions can be asked for here; any other extension type fails the cast
            // with InvalidCastException.
            return (T)(IStoreExtension)this;
        }

        // Nothing was bought from a store on this device, so nothing is restored.
        public void RestoreTransactions(Action<bool> callback)
        {
            EngineLoop.NextFrame(() => callback(true));
        }

        // A Google Play style receipt with no signature.
        static string Receipt(string productId, string transactionId)
        {
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(new { orderId = transactionId, productId, purchaseToken = transactionId });
            string payload = Newtonsoft.Json.JsonConvert.SerializeObject(new { json, signature = "" });
            return Newtonsoft.Json.JsonConvert.SerializeObject(new { Store = "GooglePlay", TransactionID = transactionId, Payload = payload });
        }
    }
}
