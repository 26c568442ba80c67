/*
 * Read-only wrapper around the store plugin's GooglePurchase. It exposes the same fields under the
 * same names and maps the numeric purchase state to a named enum. fromList converts a whole plugin
 * list.
 */
using System;
using System.Collections.Generic;
using NordeVex.IAP;

namespace NordeVex.IAP
{
    public class IAPGooglePurchase
    {
        public enum IAPGooglePurchaseState
        {
            Purchased,
            Canceled,
            Refunded,
        }

        protected GooglePurchase m_google_purchase;

        public IAPGooglePurchase(Dictionary<string, object> dict)
        {
            // The plugin's GooglePurchase constructor builds the purchase from the dictionary.
            m_google_purchase = new GooglePurchase(dict);
        }

        public IAPGooglePurchase(GooglePurchase purchase)
        {
            m_google_purchase = purchase;
        }

        public string packageName { get { return m_google_purchase.packageName; } }
        public string orderId { get { return m_google_purchase.orderId; } }
        public string productId { get { return m_google_purchase.productId; } }
        public string developerPayload { get { return m_google_purchase.developerPayload; } }
        public string type { get { return m_google_purchase.type; } }
        public Int64 purchaseTime { get { return m_google_purchase.purchaseTime; } }
        /// <summary>
        /// The enum numbers are 0 Purchased, 1 Canceled and 2 Refunded. The cast does no range
        /// check, so any other number gives an unnamed enum value.
        /// </summary>
        public IAPGooglePurchaseState purchaseState { get { return (IAPGooglePurchaseState)m_google_purchase.purchaseState; } }
        public string purchaseToken { get { return m_google_purchase.purchaseToken; } }
        public string signature { get { return m_google_purchase.signature; } }
        public string originalJson { get { return m_google_purchase.originalJson; } }

        public override string ToString()
        {
            return m_google_purchase.ToString();
        }

        /// <summary>
        /// A null list gives an empty list, never null. Elements keep their order, one wrapper
        /// each.
        /// </summary>
        public static List<IAPGooglePurchase> fromList(List<GooglePurchase> purchases)
        {
            List<IAPGooglePurchase> managed_purchases = new List<IAPGooglePurchase>();
            if (purchases != null)
            {
                for (int i = 0; i < purchases.Count; i++)
                {
                    managed_purchases.Add(new IAPGooglePurchase(purchases[i]));
                }
            }
            return managed_purchases;
        }
    }
}
