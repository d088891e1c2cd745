/*
 * One purchasable product: store id, mapped item type and price string.
 */
namespace Assets.Scripts.Framework.Services.Store
{
    public class StoreItem
    {
        public string id;
        public StoreItemType Type;
        public string Price;
    }
}
