// Stand-in for Unity IAP's store (written from the game's calls): unpaid. Products and receipts live in memory; nothing
// is owned and a purchase stays pending until a test's own CompletePurchaseForTests completes it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IExtensionProvider { }
    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        public readonly HashSet<ProductDefinition> products = new HashSet<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule module, params IPurchasingModule[] more) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class ProductCollection
    {
        internal readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();
        public Product WithID(string id) { Product p; return id != null && byId.TryGetValue(id, out p) ? p : null; }
        public Product[] all { get { return byId.Values.ToArray(); } }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void FetchAdditionalProducts(HashSet<ProductDefinition> products, Action successCallback, Action<InitializationFailureReason> failCallback);
    }

    public static class UnityPurchasing
    {
        static readonly HashSet<string> owned = new HashSet<string>();
        static StoreController store;
        static int transactions;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Unlike Unity IAP, which finishes initialization later and asynchronously, this stub
            // calls OnInitialized before Initialize returns and passes a null extension provider.
            store = new StoreController(listener);
            store.Add(builder.products);
            listener.OnInitialized(store, null);
        }

        // Test side: the product whose purchase is waiting, or null.
        public static string PendingPurchaseForTests { get { return store == null ? null : store.pending; } }

        // Test side, the only way a purchase completes: pays the pending purchase of this product and reports it.
        public static bool CompletePurchaseForTests(string productId)
        {
            if (store == null || store.pending == null || store.pending != productId) return false;
            var product = store.products.WithID(productId);
            store.pending = null;
            owned.Add(productId);
            Receipt(product);
            store.listener.ProcessPurchase(new PurchaseEventArgs(product));
            return true;
        }

        // Test side: the pending purchase fails with this reason (the user cancels, the payment is declined).
        public static void FailPurchaseForTests(PurchaseFailureReason reason)
        {
            if (store == null || store.pending == null) return;
            var product = store.products.WithID(store.pending);
            store.pending = null;
            store.listener.OnPurchaseFailed(product, reason);
        }

        // Test side: no store, nothing owned.
        public static void ResetForTests()
        {
            owned.Clear();
            store = null;
        }

        static void Receipt(Product product)
        {
            product.transactionID = "T" + (++transactions);
            product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + product.transactionID + "\"}";
        }

        class StoreController : IStoreController
        {
            public readonly IStoreListener listener;
            public string pending;
            public ProductCollection products { get; private set; }

            public StoreController(IStoreListener listener)
            {
                this.listener = listener;
                products = new ProductCollection();
            }

            public void Add(IEnumerable<ProductDefinition> definitions)
            {
                foreach (var d in definitions)
                {
                    if (products.byId.ContainsKey(d.id)) continue;
                    // Every product gets the same fixed price metadata and its id as its title,
                    // whereas Unity IAP fills these from the store.
                    var product = new Product(d, new ProductMetadata { localizedPriceString = "0.99 USD", localizedPrice = 0.99m, isoCurrencyCode = "USD", localizedTitle = d.id });
                    if (owned.Contains(d.id)) Receipt(product);
                    products.byId.Add(d.id, product);
                }
            }

            public void InitiatePurchase(string productId)
            {
                var product = products.WithID(productId);
                if (product == null || !product.availableToPurchase) listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                else if (pending != null) listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                else if (product.definition.type != ProductType.Consumable && product.hasReceipt) listener.OnPurchaseFailed(product, PurchaseFailureReason.DuplicateTransaction);
                else pending = productId;
            }

            public void FetchAdditionalProducts(HashSet<ProductDefinition> definitions, Action successCallback, Action<InitializationFailureReason> failCallback)
            {
                Add(definitions);
                // The fail callback is never called and the fetch always succeeds here; Unity IAP
                // can report a failed fetch through that callback.
                if (successCallback != null) successCallback();
            }
        }
    }
}
