/*
 * Holds the string keys for reading game config values; TrashUI reads the trash-can key as an int
 * and treats 0 as the feature being off.
 */
using UnityEngine;
using Assets.Scripts.Framework.Services;

public static class ConfigKeys {
    // keys looked up in the game config
    public const string TrashCanEnabled = "TrashCan";
    public const string ThemesEnabled = "Themes";
    public const string SocialEnabled = "Social";
    public const string VideoCPM = "VideoCPM";
    public const string IntersCPM = "IntersCPM";
    public const string ThemePriceVariant = "ThemePriceVariant";
}
