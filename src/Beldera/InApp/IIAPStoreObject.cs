/*
 * Contract for an in-app store item: it receives Unity IAP purchase success, purchase failure with
 * a reason, and product updates, and reports its id.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace Beldera.InApp{
	public interface IIAPStoreObject {
		void ProcessPurchase (Product product);
		void OnPurchaseFailed (Product product, PurchaseFailureReason reason);
		void UpdateObject (Product product);
		string GetId();
	}
}
