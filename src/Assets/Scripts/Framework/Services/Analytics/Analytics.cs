/*
 * An analytics backend: the Provider lifecycle plus sending named events with string parameters.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Framework.Services.Analytics
{
    public interface Analytics : Provider
    {
        void TrackEvent(string eventName, Dictionary<string, string> parameters);
    }
}
