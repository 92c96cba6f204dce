// Stand-in for Unity IAP's Product and PurchaseFailureReason (written from the game's calls; plain data).
namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; storeSpecificId = id; this.type = type; }
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; set; }
        public string localizedTitle { get; set; }
        public string localizedDescription { get; set; }
        public string isoCurrencyCode { get; set; }
        public decimal localizedPrice { get; set; }
    }

    public class Product
    {
        /// <summary>
        /// Every product is available to purchase in this stub; in Unity IAP, availability comes
        /// from what the store returns for that product.
        /// </summary>
        public Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; availableToPurchase = true; }
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; set; }
        public bool availableToPurchase { get; set; }
        public string transactionID { get; set; }
        public string receipt { get; set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }
}
