/*
 * Records new scores, reports the high score and notifies long-valued listeners.
 */
using System;

namespace Assets.Scripts.Framework.Services.HiScore
{
    public interface HighScore
    {
        void NewScore(long score);
        long GetHighScore();
        void AddListener(Action<long> listener);
    }
}
