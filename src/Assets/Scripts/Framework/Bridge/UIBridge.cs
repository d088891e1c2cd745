/*
 * Holds two separate listener tables, one keyed by UIEvent and one by GameEvent, behind overloads
 * that share three generic helpers. PublishEvent calls the listeners in that event's list
 * synchronously, in registration order, and hands each the same parameter dictionary.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Framework.Bridge
{
    /// <summary>
    /// Passes events between the UI and the game. Listeners are called from a copy of the list,
    /// so they may add or remove listeners while being called.
    /// </summary>
    public static class UIBridge
    {
        /// <summary>
        /// A list is created on the first Add for its key and is never deleted. An event whose
        /// listeners were all removed keeps an empty list.
        /// </summary>
        private static readonly Dictionary<UIEvent, List<Action<Dictionary<string, object>>>> _uiListeners =
            new Dictionary<UIEvent, List<Action<Dictionary<string, object>>>>();

        private static readonly Dictionary<GameEvent, List<Action<Dictionary<string, object>>>> _gameListeners =
            new Dictionary<GameEvent, List<Action<Dictionary<string, object>>>>();

        public static void AddListener(UIEvent uiEvent, Action<Dictionary<string, object>> listener)
        {
            Add(_uiListeners, uiEvent, listener);
        }

        public static void RemoveListener(UIEvent uiEvent, Action<Dictionary<string, object>> listener)
        {
            Remove(_uiListeners, uiEvent, listener);
        }

        public static void PublishEvent(UIEvent uiEvent, Dictionary<string, object> parameters = null)
        {
            Publish(_uiListeners, uiEvent, parameters);
        }

        public static void AddListener(GameEvent gameEvent, Action<Dictionary<string, object>> listener)
        {
            Add(_gameListeners, gameEvent, listener);
        }

        public static void RemoveListener(GameEvent gameEvent, Action<Dictionary<string, object>> listener)
        {
            Remove(_gameListeners, gameEvent, listener);
        }

        public static void PublishEvent(GameEvent gameEvent, Dictionary<string, object> parameters = null)
        {
            Publish(_gameListeners, gameEvent, parameters);
        }

        private static void Add<T>(Dictionary<T, List<Action<Dictionary<string, object>>>> listeners, T key,
            Action<Dictionary<string, object>> listener)
        {
            if (!listeners.ContainsKey(key))
            {
                listeners[key] = new List<Action<Dictionary<string, object>>>();
            }
            // Duplicates are allowed: a listener added twice runs twice per publish, and each
            // Remove takes out only one copy.
            listeners[key].Add(listener);
        }

        private static void Remove<T>(Dictionary<T, List<Action<Dictionary<string, object>>>> listeners, T key,
            Action<Dictionary<string, object>> listener)
        {
            if (listeners.ContainsKey(key))
            {
                listeners[key].Remove(listener);
            }
        }

        private static void Publish<T>(Dictionary<T, List<Action<Dictionary<string, object>>>> listeners, T key,
            Dictionary<string, object> parameters)
        {
            if (!listeners.ContainsKey(key))
            {
                return;
            }

            // Null parameters become a fresh empty dictionary, so listeners never receive null.
            // All listeners of one publish share this instance, so an entry one listener writes is
            // seen by the next.
            var data = parameters ?? new Dictionary<string, object>();
            foreach (var listener in listeners[key].ToArray())
            {
                // A listener that throws ends the publish, and the listeners after it are not
                // called.
                listener(data);
            }
        }
    }
}
