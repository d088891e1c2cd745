/*
 * Purchasable item kinds; each theme value matches the Theme value with the same name.
 */
namespace Assets.Scripts.Framework.Services.Store
{
    public enum StoreItemType
    {
        REMOVE_ADS,
        THEME_AUTUMN,
        THEME_BLACK,
        THEME_GARRAGE,
        THEME_ICE,
        THEME_PURPLE,
        THEME_SUMMER
    }
}
