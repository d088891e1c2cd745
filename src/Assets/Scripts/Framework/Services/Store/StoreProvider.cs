/*
 * Implements the store by listing the billing products known to StoreConfig, buying one through
 * Billing and recording each purchase as a DB flag. IsPurchased reads only that flag, keyed by
 * "store.purchased." plus the item type's name, and never asks the billing backend. A bought
 * REMOVE_ADS also sets removed_ads_key, the key SettingsProvider reads to answer ADS_ENABLED.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Framework.Services.Store
{
    public class StoreProvider : StoreService, Provider
    {
        private const string PURCHASED_DB_KEY = "store.purchased.";
        private const string REMOVED_ADS_DB_KEY = "removed_ads_key";

        public void Awake()
        {
        }

        public void Start()
        {
        }

        public void Destroy()
        {
        }

        public List<StoreItem> GetStoreItems()
        {
            var items = new List<StoreItem>();
            foreach (var product in Billing.GetProducts())
            {
                if (StoreConfig.Items.ContainsKey(product.Id))
                {
                    items.Add(new StoreItem {id = product.Id, Type = StoreConfig.Items[product.Id], Price = product.Price});
                }
            }
            return items;
        }

        public void PurchaseItem(StoreItemType type, Action success, Action failure)
        {
            // Variant 0 excludes the _b ids and any other value excludes the plain ids; for
            // example, variant 0 with THEME_ICE leaves only "theme_ice" eligible.
            var excluded = ServiceLocator.GetGameConfig().GetInt("ThemePriceVariant") == 0 ? StoreConfig.ABTestItems : StoreConfig.ABTestControlItems;
            var item = GetStoreItems().Find(t => t.Type == type && Array.IndexOf(excluded, t.id) < 0);
            // When Billing offers no eligible product for this type, failure runs at once and
            // Billing.Purchase is never called.
            if (item == null)
            {
                failure();
                return;
            }
            Billing.Purchase(item.id, paid =>
            {
                if (!paid)
                {
                    failure();
                    return;
                }
                // Both flags are written with flush true, so the purchase is on disk before
                // success runs.
                ServiceLocator.GetDB().SetBool(PURCHASED_DB_KEY + type, true, true);
                if (type == StoreItemType.REMOVE_ADS)
                {
                    ServiceLocator.GetDB().SetBool(REMOVED_ADS_DB_KEY, true, true);
                }
                success();
            });
        }

        public bool IsPurchased(StoreItemType type)
        {
            return ServiceLocator.GetDB().GetBool(PURCHASED_DB_KEY + type, false);
        }
    }
}
