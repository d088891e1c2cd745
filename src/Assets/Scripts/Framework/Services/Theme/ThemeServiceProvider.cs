/*
 * Implements ThemeService with the current theme stored as its enum name in the THEME setting.
 * Every call rereads Settings, and DAY is used until a theme is saved. Colors come from a JSON
 * resource for each theme, parsed once and cached by theme. Sprites are 1x1 placeholders created
 * on demand and cached by name. SwitchTheme saves the new theme and then calls each listener.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Assets.Scripts.Framework.Services.Store;
using Newtonsoft.Json;
using UnityEngine;
using Type = Assets.Scripts.Game.Component.Blocks.Type;

namespace Assets.Scripts.Framework.Services.Theme
{
    public class ThemeServiceProvider : ThemeService, Provider
    {
        /// <summary>
        /// Listeners run in the order they were added; a listener added twice is called twice.
        /// </summary>
        private readonly List<Action> _listeners = new List<Action>();
        private readonly Dictionary<Theme, ThemeDictionary> _dictionaries = new Dictionary<Theme, ThemeDictionary>();
        private readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

        public void Awake()
        {
        }

        public void Start()
        {
        }

        public void Destroy()
        {
        }

        public Theme GetCurrentTheme()
        {
            // Null means THEME was never saved; a stored string that names no Theme member makes
            // Enum.Parse throw ArgumentException.
            var value = ServiceLocator.GetSettings().GetSetting(SettingsType.THEME);
            if (value == null)
            {
                return Theme.DAY;
            }
            return (Theme) Enum.Parse(typeof(Theme), value);
        }

        public void SwitchTheme(Theme theme)
        {
            // SetSetting stores theme.ToString(), so ICE is saved as "ICE", the same form
            // GetCurrentTheme parses back.
            ServiceLocator.GetSettings().SetSetting(SettingsType.THEME, theme);
            // Iterating over a copy lets a listener add or remove listeners during its callback
            // without breaking the loop; such changes apply from the next switch.
            var temp = new List<Action>(_listeners);
            for (int i = 0; i < temp.Count; i++)
            {
                temp[i]();
            }
        }

        public bool IsThemeAvailable(Theme theme)
        {
            // DAY, NIGHT and any other theme not listed fall through to true; each store theme
            // checks the purchase flag of the StoreItemType with the same name.
            switch (theme)
            {
                case Theme.AUTUMN:
                    return ServiceLocator.GetStore().IsPurchased(StoreItemType.THEME_AUTUMN);
                case Theme.BLACK:
                    return ServiceLocator.GetStore().IsPurchased(StoreItemType.THEME_BLACK);
                case Theme.GARRAGE:
                    return ServiceLocator.GetStore().IsPurchased(StoreItemType.THEME_GARRAGE);
                case Theme.ICE:
                    return ServiceLocator.GetStore().IsPurchased(StoreItemType.THEME_ICE);
                case Theme.PURPLE:
                    return ServiceLocator.GetStore().IsPurchased(StoreItemType.THEME_PURPLE);
                case Theme.SUMMER:
                    return ServiceLocator.GetStore().IsPurchased(StoreItemType.THEME_SUMMER);
            }
            return true;
        }

        public ThemeDictionary GetCurrentDictionary()
        {
            var theme = GetCurrentTheme();
            // Each theme's resource is parsed at most once; later calls for that theme return the
            // cached result, even after a switch away and back.
            if (!_dictionaries.ContainsKey(theme))
            {
                _dictionaries[theme] = LoadDictionary(theme);
            }
            return _dictionaries[theme];
        }

        public Color GetBackgroundColor()
        {
            return GetCurrentDictionary().mainBgColor;
        }

        public Color GetPopUpBackgroundColor()
        {
            return GetCurrentDictionary().popupPanelBgColor;
        }

        public Sprite GetBlockSprite(Type type)
        {
            // Sprite names join theme and piece type, so ICE with Piece_2x2 gives "ICE_Piece_2x2",
            // and GetBaseSprite gives "ICE_Base".
            return GetSprite(GetCurrentTheme() + "_" + type);
        }

        public Sprite GetBaseSprite()
        {
            return GetSprite(GetCurrentTheme() + "_Base");
        }

        public void AddListener(Action listener)
        {
            _listeners.Add(listener);
        }

        /// <summary>
        /// List.Remove drops only the first matching entry, so a listener added twice stays
        /// registered once.
        /// </summary>
        public void RemoveListener(Action listener)
        {
            _listeners.Remove(listener);
        }

        private Sprite GetSprite(string name)
        {
            // An unknown name gets a new 1x1 sprite with a centred pivot; caching it means the
            // same name always returns the same Sprite instance.
            if (!_sprites.ContainsKey(name))
            {
                var texture = new Texture2D(1, 1);
                var sprite = Sprite.Create(texture, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
                sprite.name = name;
                _sprites[name] = sprite;
            }
            return _sprites[name];
        }

        private static ThemeDictionary LoadDictionary(Theme theme)
        {
            var dict = new ThemeDictionary();
            var asset = Resources.Load<TextAsset>("Themes/" + theme);
            // A missing Themes/{theme} resource yields a ThemeDictionary with default field values
            // rather than an error.
            if (asset == null)
            {
                return dict;
            }
            var colors = JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text);
            foreach (var color in colors)
            {
                // Each JSON key must exactly match the name of a public ThemeDictionary field,
                // such as mainBgColor; for an unknown name GetField returns null and the SetValue
                // call throws.
                typeof(ThemeDictionary).GetField(color.Key).SetValue(dict, HexToColor32(color.Value));
            }
            return dict;
        }

        private static Color32 HexToColor32(string hex)
        {
            // Accepts RRGGBB or RRGGBBAA with an optional leading #, and alpha defaults to 255;
            // "#FF8000" gives (255, 128, 0, 255). Fewer than six digits make Substring throw, and
            // non-hex digits make byte.Parse throw FormatException.
            hex = hex.TrimStart('#');
            return new Color32(
                byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber),
                byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber),
                byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber),
                hex.Length >= 8 ? byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) : (byte) 255);
        }
    }
}
