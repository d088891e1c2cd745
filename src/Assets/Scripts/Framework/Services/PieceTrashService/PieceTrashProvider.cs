/*
 * Tracks how many of a fixed three trash slots are used, plus a flag for whether the video reward
 * was consumed, both kept in the DB. Start loads the used count. UseSpace and GiveFullSpace change
 * it, save it and then call every listener with (max, used).
 */
using System;
using Assets.Scripts.Framework.Util;
using UnityEngine;
using System.Collections.Generic;


namespace Assets.Scripts.Framework.Services.PieceTrashService
{
    public class PieceTrashProvider : PieceTrash, Provider
    {
        private const string DB_UsedSpaceKey = "PieceTrashUsedSpace";
        private const string DB_VideoWatched = "PieceTrashVideoWatched";

        /// <summary>
        /// The fixed capacity, which GetMaxSpace always returns.
        /// </summary>
        private const int MaxSpace = 3;

        private int UsedSpace = 0;

        /// <summary>
        /// Unlike the other services, this list accepts duplicates, so a delegate added twice is
        /// called twice and Remove takes out one copy.
        /// </summary>
        List<Action<int,int>> Listeners = new List<Action<int, int>>();

        public PieceTrashProvider()
        {
        }

        public void Awake()
        {
        }

        public void Start()
        {
            UsedSpace = ServiceLocator.GetDB().GetInt(DB_UsedSpaceKey, 0);
        }

        public void Destroy()
        {
        }

        public void AddListener(Action<int,int> listener)
        {
            Listeners.Add(listener);
        }

        public void RemoveListener(Action<int,int> listener)
        {
            Listeners.Remove(listener);
        }

        private void TriggerListeners()
        {
            if (Listeners.Count == 0)
                return;

            var maxSpace = GetMaxSpace();
            var usedSpace = GetUsedSpace();

            for (int i = 0; i < Listeners.Count; i++)
            {
                Listeners[i](maxSpace, usedSpace);
            }
        }

        public bool HasFreeSpace()
        {
            return GetFreeSpace() > 0;
        }

        public bool IsVideoAvailable()
        {
            // A missing key counts as 0, so the video is available until UseVideo stores 1.
            // SetVideoAvailable resets it to 0.
            if (ServiceLocator.GetDB().GetInt(DB_VideoWatched, 0) == 0)
            {
                return true;
            }
            return false;
        }

        public void UseVideo()
        {
            ServiceLocator.GetDB().SetInt(DB_VideoWatched, 1, true);
        }

        public void SetVideoAvailable()
        {
            ServiceLocator.GetDB().SetInt(DB_VideoWatched, 0, true);
        }

        public int GetFreeSpace()
        {
            return GetMaxSpace() - GetUsedSpace();
        }

        public int GetMaxSpace()
        {
            return MaxSpace;
        }

        public int GetUsedSpace()
        {
            return UsedSpace;
        }

        public void GiveFullSpace()
        {
            UsedSpace = 0;

            ServiceLocator.GetDB().SetInt(DB_UsedSpaceKey, 0 , true);

            TriggerListeners();
        }

        public void UseSpace(int count = 1)
        {
            UsedSpace += count;
            // Clamps at full. For example, used 2 plus a count of 2 gives 4 and free -1, so used
            // is reset to 3 and free to 0.
            if (GetFreeSpace() <= 0)
            {
                UsedSpace = MaxSpace; //in case of getting -1
            }
           
            ServiceLocator.GetDB().SetInt(DB_UsedSpaceKey, UsedSpace, true);

            TriggerListeners();
        }
    }
}
