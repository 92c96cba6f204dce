/*
 * Singleton wrapping Unity IAP. Store objects register to be told of product state, purchases and
 * failures for their id. Start configures the store once, OnInitialized stores the controller, and
 * UpdateObjects then mirrors owned products into PersistData and refreshes every registered
 * object. Every id the game asks about is remembered, so it is added at initialization or fetched
 * later.
 */
using System.Collections.Generic;
using Beldera.Persist;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Beldera.InApp
{
    // Wraps Unity IAP. Products are the ones set here plus every id the game asks about; all are
    // non-consumable. Ownership is what the store says; each owned product is mirrored into
    // PersistData as "iap_" + the last part of its id (iap_premium, iap_gestureall) for the views.
    public class IAPStoreManager : Singleton<IAPStoreManager>, IStoreListener
    {
        public string[] productIds = new string[0];

        IStoreController controller;
        /// <summary>
        /// Set while Initialize is pending, so a second Start call does not start another
        /// initialization.
        /// </summary>
        bool initializing;
        /// <summary>
        /// Every id configured or asked for so far. Ids asked for before Start are included in the
        /// first configuration.
        /// </summary>
        readonly HashSet<string> known = new HashSet<string>();
        readonly List<IIAPStoreObject> storeObjects = new List<IIAPStoreObject>();

        public void Start()
        {
            if (controller != null || initializing) return;
            initializing = true;
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (var id in productIds) known.Add(id);
            foreach (var id in known) builder.AddProduct(id, ProductType.NonConsumable);
            UnityPurchasing.Initialize(this, builder);
        }

        public bool IsPurchased(string id)
        {
            var product = GetProduct(id);
            return product != null && product.hasReceipt;
        }
        // Null until the store knows the product; an unknown id is fetched from the store.
        public Product GetProduct(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            // Add is true only for a new id. Fetching happens only once a controller exists;
            // before that, Start picks the id up.
            if (known.Add(id) && controller != null)
            {
                controller.FetchAdditionalProducts(new HashSet<ProductDefinition> { new ProductDefinition(id, ProductType.NonConsumable) }, UpdateObjects,
                    reason => Debug.LogWarning("#iap# " + id + " not fetched: " + reason));
            }
            return controller == null ? null : controller.products.WithID(id);
        }

        public void Register(IIAPStoreObject storeObject)
        {
            if (!storeObjects.Contains(storeObject)) storeObjects.Add(storeObject);
            // Registering pushes the current state at once; before the store is ready the object
            // receives null.
            storeObject.UpdateObject(GetProduct(storeObject.GetId()));
        }

        public void Unregister(IIAPStoreObject storeObject)
        {
            storeObjects.Remove(storeObject);
        }

        public void BuyProductID(string id)
        {
            // An unknown product or a store that is not ready is reported as a failure to the
            // objects with that id, with a null product.
            if (GetProduct(id) == null)
            {
                OnPurchaseFailed(null, PurchaseFailureReason.PurchasingUnavailable, id);
                return;
            }
            controller.InitiatePurchase(id);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            this.controller = controller;
            initializing = false;
            UpdateObjects();
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            initializing = false;
            Debug.LogWarning("#iap# Store not initialized: " + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            // Mirrors first, so the PersistData flag is already set when the objects react.
            Mirror(e.purchasedProduct);
            // Iterates over a copy, so objects may unregister inside their callbacks.
            foreach (var storeObject in storeObjects.ToArray())
            {
                if (storeObject.GetId() == e.purchasedProduct.definition.id) storeObject.ProcessPurchase(e.purchasedProduct);
            }
            UpdateObjects();
            // Complete tells the store there is nothing more to confirm for this purchase.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            OnPurchaseFailed(product, reason, product == null ? null : product.definition.id);
        }

        void OnPurchaseFailed(Product product, PurchaseFailureReason reason, string id)
        {
            Debug.LogWarning("#iap# Purchase of " + id + " failed: " + reason);
            foreach (var storeObject in storeObjects.ToArray())
            {
                if (storeObject.GetId() == id) storeObject.OnPurchaseFailed(product, reason);
            }
        }

        void UpdateObjects()
        {
            // Runs only after initialization or a fetch, so the controller is set here.
            foreach (var product in controller.products.all) Mirror(product);
            foreach (var storeObject in storeObjects.ToArray())
            {
                storeObject.UpdateObject(controller.products.WithID(storeObject.GetId()));
            }
        }

        static void Mirror(Product product)
        {
            if (!product.hasReceipt || !PersistData.Exists) return;
            string id = product.definition.id;
            // "com.game.premium" gives "iap_premium"; an id without a dot gives LastIndexOf -1, so
            // the whole id is used.
            string key = "iap_" + id.Substring(id.LastIndexOf('.') + 1);
            // Writes only when the flag is not already true; the shown code never clears it.
            if (!PersistData.Instance.Get<bool>(key)) PersistData.Instance.Set(key, true);
        }
    }
}
