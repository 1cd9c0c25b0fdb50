/*
 * String helpers for removing a prefix or suffix once, comparing without case and checking hex
 * colors. Others wrap text in rich-text color and size tags, with invalid colors falling back to
 * white.
 */
using System;
using System.Text.RegularExpressions;
using com.github.valrovia.TwitchTrolling.Helpers;

namespace com.github.valrovia.TwitchTrolling.Extensions
{
    internal static class StringExtensions
    {
        /// <summary>
        /// Removes a single leading match only, so "abcabc".TrimStart("abc") gives "abc". A null
        /// string or null prefix leaves the string unchanged.
        /// </summary>
        public static string TrimStart(this string s, string str)
        {
            if (s != null && str != null && s.StartsWith(str))
            {
                return s.Substring(str.Length);
            }

            return s;
        }

        /// <summary>
        /// Same as TrimStart but for a trailing match, so "file.txt.txt".TrimEnd(".txt") gives
        /// "file.txt".
        /// </summary>
        public static string TrimEnd(this string s, string str)
        {
            if (s != null && str != null && s.EndsWith(str))
            {
                return s.Substring(0, s.Length - str.Length);
            }

            return s;
        }

        /// <summary>
        /// Calls Equals on a, so a null a throws, while a null b just returns false.
        /// </summary>
        public static bool Equals_OrdinalIgnoreCase(this string a, string b)
        {
            return a.Equals(b, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsHexColor(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            // Accepts three or six hex digits with an optional leading #, such as "#FFF" or
            // "a1b2c3". Four or eight digits fail.
            return Regex.IsMatch(value, @"^#?([0-9A-Fa-f]{3}|[0-9A-Fa-f]{6})$");
        }

        public static string RichColor(this string s, string colorHex)
        {
            if (!IsHexColor(colorHex))
            {
                colorHex = "#FFFFFF";
            }

            return $"<color={colorHex}>{s}</color>";
        }

        public static string RichReadableColor(this string s, string colorHex, string backgroundColorHex = "#000000")
        {
            if (!IsHexColor(colorHex))
            {
                colorHex = "#FFFFFF";
            }

            // The checked color and the background go to ColorHelper, and its result becomes the
            // tag color.
            var colorHexReadable = ColorHelper.GetReadableColorHex(colorHex, backgroundColorHex);

            return s.RichColor(colorHexReadable);
        }

        public static string RichSize(this string s, int size)
        {
            return $"<size={size}>{s}</size>";
        }
    }
}
