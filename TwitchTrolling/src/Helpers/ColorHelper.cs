using System;
using System.Globalization;
using com.github.valrovia.TwitchTrolling.Extensions;

namespace com.github.valrovia.TwitchTrolling.Helpers;

internal static class ColorHelper
{
    /// <summary>
    /// The contrast ratio (WCAG) that counts as readable.
    /// </summary>
    private const double ReadableContrast = 4.5;

    /// <summary>
    /// Moves the colour toward white on a dark background, or toward black on a light one, in
    /// steps of a tenth, until its contrast against the background is readable.
    /// </summary>
    public static string GetReadableColorHex(string colorHex, string backgroundColorHex)
    {
        double[] original = ToRgb(colorHex);
        double[] background = ToRgb(backgroundColorHex);
        // 0.179 is the background luminance where white and black give the same contrast.
        double target = Luminance(background) < 0.179 ? 1.0 : 0.0;
        double[] color = original;

        for (int step = 1; step <= 10 && Contrast(color, background) < ReadableContrast; step++)
        {
            color = Array.ConvertAll(original, channel => channel + (target - channel) * step / 10.0);
        }

        return "#" + string.Concat(Array.ConvertAll(color, channel => ((int)Math.Round(channel * 255)).ToString("X2")));
    }

    /// <summary>
    /// The value as "#RRGGBB", or the default when the value is not a hex colour.
    /// </summary>
    public static string GetValidHexColor(string value, object defaultValue)
    {
        if (!value.IsHexColor())
        {
            return defaultValue as string;
        }

        string hex = value.TrimStart('#');
        if (hex.Length == 3)
        {
            hex = string.Concat(hex[0], hex[0], hex[1], hex[1], hex[2], hex[2]);
        }

        return "#" + hex.ToUpperInvariant();
    }

    private static double[] ToRgb(string hex)
    {
        hex = GetValidHexColor(hex, "#FFFFFF").Substring(1);
        return Array.ConvertAll(new[] { 0, 2, 4 }, i => int.Parse(hex.Substring(i, 2), NumberStyles.HexNumber) / 255.0);
    }

    private static double Luminance(double[] rgb)
    {
        double Linear(double c) => c <= 0.03928 ? c / 12.92 : Math.Pow((c + 0.055) / 1.055, 2.4);
        return 0.2126 * Linear(rgb[0]) + 0.7152 * Linear(rgb[1]) + 0.0722 * Linear(rgb[2]);
    }

    private static double Contrast(double[] a, double[] b)
    {
        double la = Luminance(a), lb = Luminance(b);
        return (Math.Max(la, lb) + 0.05) / (Math.Min(la, lb) + 0.05);
    }
}
