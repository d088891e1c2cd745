/*
 * Lists purchasable items, buys one by type with callbacks, and reports whether a type is owned.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Framework.Services.Store
{
    public interface StoreService
    {
        List<StoreItem> GetStoreItems();
        void PurchaseItem(StoreItemType type, Action success, Action failure);
        bool IsPurchased(StoreItemType type);
    }
}
