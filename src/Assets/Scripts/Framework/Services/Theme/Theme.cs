/*
 * Selectable themes; AUTUMN through SUMMER must be bought in the store.
 */
namespace Assets.Scripts.Framework.Services.Theme
{
    public enum Theme
    {
        DAY,
        NIGHT,
        AUTUMN,
        BLACK,
        GARRAGE,
        ICE,
        PURPLE,
        SUMMER
    }
}
