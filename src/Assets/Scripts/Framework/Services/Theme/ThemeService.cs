/*
 * Reads and switches the current theme, checks whether it is available, and supplies its colors
 * and sprites. Listeners let callers react when the theme is switched.
 */
using System;
using UnityEngine;
using Type = Assets.Scripts.Game.Component.Blocks.Type;

namespace Assets.Scripts.Framework.Services.Theme
{
    public interface ThemeService
    {
        Theme GetCurrentTheme();
        void SwitchTheme(Theme theme);
        bool IsThemeAvailable(Theme theme);
        ThemeDictionary GetCurrentDictionary();
        Color GetBackgroundColor();
        Color GetPopUpBackgroundColor();
        Sprite GetBlockSprite(Type type);
        Sprite GetBaseSprite();
        void AddListener(Action listener);
        void RemoveListener(Action listener);
    }
}
