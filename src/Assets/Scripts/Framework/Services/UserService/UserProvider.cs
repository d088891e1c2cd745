/*
 * Registered as a Provider only; its Awake, Start and Destroy do nothing.
 */
namespace Assets.Scripts.Framework.Services.UserService
{
    public class UserProvider : Provider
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
