/*
 * Singleton MonoBehaviour that runs in-app purchases through the IAP plugin. Awake registers the
 * instance, keeps it across scene loads and subscribes to Google billing events. initStore logs
 * the user in through Social and, on success, calls IAP.init with the Android public key. When
 * billing is supported, product data is requested, and its return raises
 * m_android_purchases_loaded and then m_init_completed. A failed login or unsupported billing
 * raises only m_init_completed, so its listeners must check what actually loaded.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using NordeVex.IAP;

namespace NordeVex.IAP
{
    using Social = UnityEngine.Social;
    public class IAPStoreFront : MonoBehaviour
    {
        [SerializeField]
        string m_android_public_key;
        [SerializeField]
        string[] m_ios_product_ids;
        [SerializeField]
        string[] m_android_product_ids;

        public static IAPStoreFront Instance { get; protected set; }
        public delegate void InitCompletedEvent();
        public static event InitCompletedEvent m_init_completed;
        public delegate void LoadedIOSPurchases(List<IAPStoreProduct> products);
        public static event LoadedIOSPurchases m_ios_purchases_loaded;
        public delegate void LoadedAndroidPurchases(List<IAPGooglePurchase> managed_google_purchases, List<IAPStoreProduct> products);
        public static event LoadedAndroidPurchases m_android_purchases_loaded;

        /// <summary>
        /// Returns false when no instance has run Awake yet; otherwise it starts store
        /// initialization.
        /// </summary>
        public static bool init()
        {
            if (Instance == null)
            {
                return false;
            }
            Instance.initStore();
            return true;
        }

        protected void Awake()
        {
            // A later instance's Awake replaces Instance.
            Instance = this;
            DontDestroyOnLoad(gameObject);
            hookupCallbacks();
        }

        void hookupCallbacks()
        {
            GoogleIABManager.billingSupportedEvent += androidBillingSupportedReturn;
            GoogleIABManager.billingNotSupportedEvent += androidBillingNotSupportedReturn;
        }

        public void purchaseNonConsumable(String product, System.Action<bool, String> callback)
        {
            // A missing callback is only logged; the purchase still goes ahead.
            if (callback == null)
            {
                Debug.LogError(string.Format("Non consumable purchase of '{0}' was not provided a callback.", product));
            }

            // An unauthenticated user only triggers initStore. The purchase is not queued and the
            // callback is not called, so the caller must retry.
            if (!Social.localUser.authenticated)
            {
                initStore();
            }
            else
            {
                global::IAP.purchaseNonconsumableProduct(product, callback);
            }
        }

        public void purchaseConsumable(String product, System.Action<bool, String> callback)
        {
            if (callback == null)
            {
                Debug.LogError(string.Format("Consumable purchase of '{0}' was not provided a callback.", product));
            }

            // As with non-consumables, an unauthenticated user only starts initialization, and
            // this purchase is dropped.
            if (!Social.localUser.authenticated)
            {
                initStore();
            }
            else
            {
                global::IAP.purchaseConsumableProduct(product, callback);
            }
        }

        public void restoreCompletedTransactions(System.Action<String> callback)
        {
            // Without login, only initialization starts, and the callback is not called.
            if (!Social.localUser.authenticated)
            {
                initStore();
            }
            else
            {
                global::IAP.restoreCompletedTransactions(callback);
            }
        }

        public void initStore()
        {
            login(loadPurchases);
        }

        void login(System.Action<bool> callback)
        {
            if (callback == null)
            {
                // Replaces a null callback with a no-op, so both branches below can invoke it.
                callback = delegate(bool success) { };
            }
            if (!Social.localUser.authenticated)
            {
                // Authenticate reports its result later through the callback, which here is
                // loadPurchases(bool).
                Social.Active.Authenticate(Social.localUser, callback);
            }
            else
            {
                callback(true);
            }
        }

        /// <summary>
        /// Called after the login attempt. Success moves on to plugin initialization; failure ends
        /// initialization early with m_init_completed.
        /// </summary>
        void loadPurchases(bool authed)
        {
            if (authed)
            {
                loadPurchases();
            }
            else
            {
                if (m_init_completed != null)
                {
                    m_init_completed();
                }
                if (Debug.isDebugBuild)
                {
                    Debug.Log("Could not get purchases since user is not authenticated.");
                }
            }
        }

        void androidBillingSupportedReturn()
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("Android billing supported.");
            }
            requestProductData();
        }

        void androidBillingNotSupportedReturn(string message)
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("Android billing not supported error:" + message);
            }
            if (m_init_completed != null)
            {
                m_init_completed();
            }
        }

        void loadPurchases()
        {
            // The Android billing events subscribed in Awake follow from this init.
            global::IAP.init(m_android_public_key);
        }

        void requestProductData()
        {
            global::IAP.requestProductData(m_ios_product_ids, m_android_product_ids, requestProductDataReturn);
        }

        void requestProductDataReturn(List<IAPProduct> products)
        {
            List<IAPStoreProduct> managed_products = IAPStoreProduct.fromList(products);
            if (m_android_purchases_loaded != null)
            {
                // Owned purchases are read from IAP.androidPurchasedItems when the product data
                // returns; a null list arrives as an empty one.
                m_android_purchases_loaded(IAPGooglePurchase.fromList(global::IAP.androidPurchasedItems), managed_products);
            }
            // Raised after the purchases event, so init-completed listeners see the loaded data.
            if (m_init_completed != null)
            {
                m_init_completed();
            }
        }
    }
}
