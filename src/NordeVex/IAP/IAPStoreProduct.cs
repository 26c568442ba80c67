/*
 * Read-only wrapper around the plugin's IAPProduct. It exposes id, title, price, description and
 * currency code. fromList converts a plugin list and returns an empty list for null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using NordeVex.IAP;

namespace NordeVex.IAP
{
    public class IAPStoreProduct
    {
        protected IAPProduct m_iap_product;

        public IAPStoreProduct(IAPProduct product)
        {
            m_iap_product = product;
        }

        public String ProductId { get { return m_iap_product.productId; } }
        public String Title { get { return m_iap_product.title; } }
        /// <summary>
        /// The price is the store's text, not a number, so it cannot be used in arithmetic without
        /// parsing.
        /// </summary>
        public String Price { get { return m_iap_product.price; } }
        public String Description { get { return m_iap_product.description; } }
        public String CurrencyCode { get { return m_iap_product.currencyCode; } }

        public override string ToString()
        {
            return m_iap_product.ToString();
        }

        /// <summary>
        /// A null list gives an empty list, never null. Products keep their order, one wrapper
        /// each.
        /// </summary>
        public static List<IAPStoreProduct> fromList(List<IAPProduct> products)
        {
            List<IAPStoreProduct> managed_products = new List<IAPStoreProduct>();
            if (products != null)
            {
                for (int i = 0; i < products.Count; i++)
                {
                    managed_products.Add(new IAPStoreProduct(products[i]));
                }
            }
            return managed_products;
        }
    }
}
