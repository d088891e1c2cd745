/*
 * Groups several Analytics backends behind the one interface, so callers hold a single object.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Framework.Services.Analytics
{
    /// <summary>
    /// Hands every call on to each adapter, in the list's order.
    /// </summary>
    public class AnalyticsProxy : Analytics
    {
        private readonly List<Analytics> _adapters;

        public AnalyticsProxy(List<Analytics> adapters)
        {
            // The list is kept by reference, not copied, so adapters added to or removed from it
            // later change which adapters receive calls.
            _adapters = adapters;
        }

        public void Awake()
        {
            foreach (Analytics adapter in _adapters)
            {
                adapter.Awake();
            }
        }

        public void Start()
        {
            foreach (Analytics adapter in _adapters)
            {
                adapter.Start();
            }
        }

        public void Destroy()
        {
            foreach (Analytics adapter in _adapters)
            {
                adapter.Destroy();
            }
        }

        public void TrackEvent(string eventName, Dictionary<string, string> parameters)
        {
            foreach (Analytics adapter in _adapters)
            {
                // An exception from one adapter stops the loop, and adapters later in the list
                // miss that call.
                adapter.TrackEvent(eventName, parameters);
            }
        }
    }
}
