using System;
using System.Globalization;
using UnityEngine;

namespace Assets.Scripts.Framework.Util
{
    public static class Util
    {
        /// <summary>
        /// The current time in milliseconds since the Unix epoch.
        /// </summary>
        public static long GetTime()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// The centre of cell (col, row) of a grid whose top-left corner is (left, top); rows go down.
        /// </summary>
        public static Vector3 GetPositionForGridIndex(int col, int row, float left, float top, float size, float spacing)
        {
            return new Vector3(left + size / 2 + col * (size + spacing), top - size / 2 - row * (size + spacing), 0);
        }

        public static void DelayedCall(float delay, Action callback)
        {
            LeanTween.delayedCall(delay, callback);
        }

        /// <summary>
        /// "RRGGBB" or "RRGGBBAA", with or without a leading #.
        /// </summary>
        public static Color HexToColor(this string hex)
        {
            hex = hex.TrimStart('#');
            float r = int.Parse(hex.Substring(0, 2), NumberStyles.HexNumber) / 255f;
            float g = int.Parse(hex.Substring(2, 2), NumberStyles.HexNumber) / 255f;
            float b = int.Parse(hex.Substring(4, 2), NumberStyles.HexNumber) / 255f;
            float a = hex.Length >= 8 ? int.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) / 255f : 1f;
            return new Color(r, g, b, a);
        }
    }
}
