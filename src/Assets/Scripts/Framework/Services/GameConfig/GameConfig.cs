/*
 * Integer configuration values by key, plus a readiness check and ready listeners.
 */
using System;

namespace Assets.Scripts.Framework.Services.GameConfig
{
    public interface GameConfig
    {
        int GetInt(string key);
        bool IsReady();
        void AddReadyListener(Action callback);
        void RemoveReadyListener(Action callback);
    }
}
