/*
 * A Provider whose Awake, Start and Destroy all do nothing.
 */
namespace Assets.Scripts.Framework.Services
{
    public class NotificationProvider : Provider
    {
        public void Awake()
        {
        }

        public void Start()
        {
        }

        public void Destroy()
        {
        }
    }
}
