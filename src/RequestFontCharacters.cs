/*
 * Fills a dynamic font's glyph texture when the scene wakes, so the characters it will need at the
 * chosen sizes are already rasterised. Screen height picks which sizes are requested.
 */
using UnityEngine;

public class RequestFontCharacters : MonoBehaviour
{

    public static RequestFontCharacters Instance;

    private static string numbers;
    private static string mainText;
    
    /// <summary>
    /// The character sets are assigned once, before any static member is first used.
    /// </summary>
    static RequestFontCharacters()
    {
        numbers = "0123456789full:-";
        mainText = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789:!?;.,\'+%&()=*<>|_-üğşçöÜĞŞİÇÖı";
        
    }

    public UnityEngine.Font font;
    public FontStyle style =FontStyle.Normal;

    void Awake()
    {
        Instance = this;

        if (font != null)
        {
            // Example: a 480-pixel-high screen takes the first branch, 1080 the second, and 1440
            // the last. Each branch requests its strings at its own point sizes in the inspector's
            // style.
            if (UnityEngine.Screen.height <= 480)
            {
                font.RequestCharactersInTexture(numbers, 26, style);
                font.RequestCharactersInTexture(mainText, 22, style);
                font.RequestCharactersInTexture("NewHighScore ", 40, style);
            }
            else
                if (UnityEngine.Screen.height <= 1280)
                {
                    font.RequestCharactersInTexture(numbers, 64, style);
                    font.RequestCharactersInTexture(numbers, 56, style);
                    font.RequestCharactersInTexture(mainText, 34, style);
                    font.RequestCharactersInTexture("NewHighScore ", 80, style);
                }
                else
                {
                    font.RequestCharactersInTexture(mainText, 100, style);
                    font.RequestCharactersInTexture(numbers, 80, style);
                    font.RequestCharactersInTexture(mainText, 60, style);
                }
        }
    }
}
