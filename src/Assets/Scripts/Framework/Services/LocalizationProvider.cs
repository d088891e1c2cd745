/*
 * Implements Localization by loading one flat JSON object of string pairs during Awake and
 * answering GetString from that dictionary. The language comes from the device's system language.
 * Resources.Load returns null when no asset has that path, and reading file.text then throws.
 * GetString indexes the dictionary directly, so an unknown key throws KeyNotFoundException.
 */
using System.Collections.Generic;
using Assets.Scripts.Framework.Util;
using UnityEngine;

namespace Assets.Scripts.Framework.Services
{
    /// <summary>
    /// Strings of the system's language, read from Resources/Localization/{language}.json.
    /// </summary>
    public class LocalizationProvider : Localization, Provider
    {
        private Dictionary<string, string> _strings;

        public void Awake()
        {
            var language = LocalizationUtil.GetLanguageTypeBySystemLanguage(Application.systemLanguage);
            var file = Resources.Load<TextAsset>("Localization/" + language);
            _strings = Json.Deserialize<Dictionary<string, string>>(file.text);
        }

        public void Start()
        {
        }

        public void Destroy()
        {
        }

        public string GetString(string key)
        {
            return _strings[key];
        }
    }
}
