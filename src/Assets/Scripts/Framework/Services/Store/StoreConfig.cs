/*
 * Maps store product ids to the item types the game knows, and splits the theme ids into two
 * groups chosen by the ThemePriceVariant config value. Each theme type has two product ids, a
 * plain one and one ending in _b. A lookup from type to product must therefore exclude one group,
 * which StoreProvider.PurchaseItem does.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Framework.Services.Store
{
    public static class StoreConfig
    {
        public const string REMOVE_ADS = "remove_ads";

        /// <summary>
        /// Products whose id is not a key here are dropped by StoreProvider.GetStoreItems, so a new
        /// billing product must be added here to appear in the store.
        /// </summary>
        public static readonly Dictionary<string, StoreItemType> Items = new Dictionary<string, StoreItemType>
        {
            {REMOVE_ADS, StoreItemType.REMOVE_ADS},
            {"theme_autumn", StoreItemType.THEME_AUTUMN},
            {"theme_black", StoreItemType.THEME_BLACK},
            {"theme_garrage", StoreItemType.THEME_GARRAGE},
            {"theme_ice", StoreItemType.THEME_ICE},
            {"theme_purple", StoreItemType.THEME_PURPLE},
            {"theme_summer", StoreItemType.THEME_SUMMER},
            {"theme_autumn_b", StoreItemType.THEME_AUTUMN},
            {"theme_black_b", StoreItemType.THEME_BLACK},
            {"theme_garrage_b", StoreItemType.THEME_GARRAGE},
            {"theme_ice_b", StoreItemType.THEME_ICE},
            {"theme_purple_b", StoreItemType.THEME_PURPLE},
            {"theme_summer_b", StoreItemType.THEME_SUMMER}
        };

        /// <summary>
        /// REMOVE_ADS appears in neither array, so it is never excluded whatever the variant.
        /// </summary>
        public static readonly string[] ABTestControlItems =
        {
            "theme_autumn", "theme_black", "theme_garrage", "theme_ice", "theme_purple", "theme_summer"
        };

        public static readonly string[] ABTestItems =
        {
            "theme_autumn_b", "theme_black_b", "theme_garrage_b", "theme_ice_b", "theme_purple_b", "theme_summer_b"
        };
    }
}
