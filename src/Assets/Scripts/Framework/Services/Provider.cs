/*
 * Lifecycle each registered service implements: Awake, then Start, then Destroy.
 */
namespace Assets.Scripts.Framework.Services
{
    public interface Provider
    {
        void Awake();
        void Start();
        void Destroy();
    }
}
