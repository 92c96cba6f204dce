/*
 * Binds one button to one store product. It registers with IAPStoreManager while enabled and
 * receives the product state on registration and after purchases or failures. Each update redraws
 * the button and price, and then the matching UnityEvent runs.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Beldera.InApp
{
    // The buy button of one in-app product: shows its price, buys it on click, and is off while the
    // product is owned or not offered. onPurchaseComplete runs when a purchase of it completes.
    public class ProductConnector : MonoBehaviour, IIAPStoreObject
    {
        public string productId;
        public Button button;
        public TMP_Text priceText;
        public string purchasedText = "Purchased";
        public UnityEvent onPurchaseComplete = new UnityEvent();
        public UnityEvent onPurchaseFailed = new UnityEvent();

        public void Awake()
        {
            // Falls back to a Button on the same object when none is assigned.
            if (button == null) button = GetComponent<Button>();
            if (button != null) button.onClick.AddListener(Buy);
        }

        public void OnEnable()
        {
            // Registering while enabled shows the current state at once, and the object gets
            // updates only while it is active.
            IAPStoreManager.Instance.Register(this);
        }

        public void OnDisable()
        {
            // Exists is checked first, so disabling does not go through Instance when there is no
            // manager.
            if (IAPStoreManager.Exists) IAPStoreManager.Instance.Unregister(this);
        }

        public void Buy()
        {
            IAPStoreManager.Instance.BuyProductID(productId);
        }

        public string GetId()
        {
            return productId;
        }

        public void UpdateObject()
        {
            UpdateObject(IAPStoreManager.Instance.GetProduct(productId));
        }

        public void UpdateObject(Product product)
        {
            bool owned = product != null && product.hasReceipt;
            // Clickable only when the store knows the product, offers it and it is not owned.
            if (button != null) button.interactable = product != null && product.availableToPurchase && !owned;
            // Owned shows purchasedText, unknown shows "-", and otherwise the store's localized
            // price is shown, all through the translator.
            if (priceText != null) priceText.SetTranslatedText(owned ? purchasedText : product == null ? "-" : product.metadata.localizedPriceString);
        }

        public void ProcessPurchase(Product product)
        {
            // Redraws before the event, so listeners see the button already in its owned state.
            UpdateObject(product);
            onPurchaseComplete.Invoke();
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            UpdateObject(product);
            onPurchaseFailed.Invoke();
        }
    }
}
