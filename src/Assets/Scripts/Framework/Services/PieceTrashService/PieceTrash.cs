/*
 * Counts used against maximum trash space, lets space be used or refilled, tracks video
 * availability and notifies two-int listeners.
 */
using System;

namespace Assets.Scripts.Framework.Services.PieceTrashService
{
    public interface PieceTrash
    {
        void AddListener(Action<int, int> listener);
        void RemoveListener(Action<int, int> listener);
        bool HasFreeSpace();
        bool IsVideoAvailable();
        void UseVideo();
        void SetVideoAvailable();
        int GetMaxSpace();
        int GetUsedSpace();
        void GiveFullSpace();
        void UseSpace(int count = 1);
    }
}
