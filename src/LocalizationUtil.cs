/*
 * Maps Language values to display names and device system languages to a Language, and lists every
 * Language value. Only English has an entry, and every other case falls back.
 */
using UnityEngine;
using System.Collections.Generic;

internal static class LocalizationUtil
{
    public static string GetLanguageName(Language language)
    {
        switch (language)
        {
            case Language.EN:
                return "English";
            default:
                // Any other language gets an empty name.
                return string.Empty;
        }
    }

    public static Language GetLanguageTypeBySystemLanguage(SystemLanguage languageName)
    {
        switch (languageName)
        {
            case SystemLanguage.English:
                return Language.EN;

            // Every system language, not only English, maps to EN.
            default:
                return Language.EN;
        }
    }

    public static List<Language> GetAvailableLanguages()
    {
        var temp = new List<Language>();

        // Enum.GetValues, reached through the Language type, yields each defined value in order of
        // its underlying number.
        foreach (var i in Language.GetValues(typeof (Language)))
        {
            temp.Add((Language) i);
        }

        return temp;
    }
}
