/*
 * Supplies integer game settings by key from one table that starts as built-in defaults. Awake
 * calls GetDefaults, which replaces each default with a value saved in the "gameConfig" file by an
 * earlier session. OnReady then overwrites every key the A/B test has a value for, saves those
 * values to the same file and notifies the ready listeners. Every read goes through GetConfig,
 * which throws for keys the table lacks, so a new setting needs an entry in both _defaults and
 * _defaultsTypes.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Framework.Services.ABTest;
using Assets.Scripts.Framework.Util;
using BrasaBex.Lib.File;

namespace Assets.Scripts.Framework.Services.GameConfig
{
    public class GameConfigProvider : Framework.Services.GameConfig.GameConfig, Provider
    {
        /// <summary>
        /// Chooses the int or string read and write path for each key of _defaults. A key missing
        /// here makes the lookups in GetDefaults and OnReady throw. A type other than int or string
        /// is silently skipped.
        /// </summary>
        private readonly Dictionary<string, Type> _defaultsTypes = new Dictionary<string, Type>
        {
            {"TrashCan", typeof (int)},
            {"Themes", typeof (int)},
            {"Social", typeof (int)},
            {"VideoCPM", typeof (int)},
            {"IntersCPM", typeof (int)},
            {"ThemePriceVariant", typeof (int)}
        };

        /// <summary>
        /// Holds the fallback values first and the live values afterwards, because GetDefaults and
        /// OnReady write their results back into it.
        /// </summary>
        private readonly Dictionary<string, object> _defaults = new Dictionary<string, object>
        {
            {"TrashCan", 0},
            {"Themes", 1},
            {"Social", 0},
            {"VideoCPM", 15},
            {"IntersCPM", 3},
            {"ThemePriceVariant", 1},
        };


        /// <summary>
        /// Do we have updated game_config?
        /// </summary>
        private bool _isReady = true;
        private readonly List<Action> _readyListeners = new List<Action>();
        /// <summary>
        /// Keeps A/B values across runs, so the next Awake starts from the last values received
        /// rather than from the built-in numbers.
        /// </summary>
        private readonly DictionaryFile _persist = new DictionaryFile("gameConfig","","");

        public GameConfigProvider()
        {
        }

        public void Awake()
        {
            GetDefaults();
        }

        public void Start()
        {
        }

        private void GetDefaults()
        {
            // Changes are gathered in temp and applied after the loop, because assigning into
            // _defaults while a foreach enumerates it throws InvalidOperationException.
            var temp = new Dictionary<string, object>();
            foreach (var pair in _defaults)
            {
                if (_defaultsTypes[pair.Key] == typeof(int))
                {
                    // For example, "VideoCPM" becomes 20 if the file stores 20, and otherwise
                    // keeps its default of 15.
                    temp[pair.Key] = _persist.GetInt(pair.Key, (int) pair.Value);
                }
                else if (_defaultsTypes[pair.Key] == typeof(string))
                {
                    temp[pair.Key] = _persist.GetString(pair.Key, pair.Value.ToString());
                }
            }
            foreach (var i in temp) _defaults[i.Key] = i.Value;
        }

        private void OnABTestReady()
        {
            OnReady();
        }

        private void OnReady()
        {
            _isReady = true;

            var temp = new Dictionary<string, object>();
            foreach (var pair in _defaults)
            {
                // Keys the A/B test has no value for keep whatever GetDefaults left in the table.
                if (ServiceLocator.GetABTest().ContainsValueFor(pair.Key))
                {
                    if (_defaultsTypes[pair.Key] == typeof(int))
                    {
                        var val = ServiceLocator.GetABTest().GetInt(pair.Key);
                        temp[pair.Key] = val;
                        // The file is written to disk once, by the Write call after the loop,
                        // rather than once per key.
                        _persist.SetInt(pair.Key, val, false);
                    } 
                    else if (_defaultsTypes[pair.Key] == typeof(string))
                    {
                        var val = ServiceLocator.GetABTest().GetString(pair.Key);
                        temp[pair.Key] = val;
                        _persist.SetString(pair.Key, val, false);
                    }
                }
            }
            foreach (var i in temp) _defaults[i.Key] = i.Value;
            _persist.Write();

            NotifyListeners();
        }

        public void Destroy()
        {
        }

        public object GetConfig(string key)
        {
            if (_defaults.ContainsKey(key))
                return _defaults[key];

            // An unknown key throws instead of returning null, so a misspelt key fails at the call
            // site.
            throw new Exception("Config Key " + key + " not set");
        }

        public int GetInt(string key)
        {
            // Parses through the string form, so a value stored either as a boxed int or as a
            // string works. For example, "15" becomes 15, and non-numeric text throws
            // FormatException.
            return Int32.Parse(GetConfig(key).ToString());
        }

        public string GetString(string key)
        {
            return GetConfig(key).ToString();
        }

        public bool IsReady()
        {
            return _isReady;
        }

        public void AddReadyListener(Action callback)
        {
            // Adding the same delegate twice has no effect, so it is notified only once.
            if (!_readyListeners.Contains(callback))
            {
                _readyListeners.Add(callback);
            }
        }

        public void RemoveReadyListener(Action callback)
        {
            if (_readyListeners.Contains(callback))
            {
                _readyListeners.Remove(callback);
            }
        }

        private void NotifyListeners()
        {
            // Works from a copy, so a listener can add or remove listeners while it is being
            // notified without breaking the loop.
            Action[] listeners = _readyListeners.ToArray();
            for (int i = 0; i < listeners.Length; ++i)
            {
                listeners[i].Invoke();
            }
        }
    }
}
