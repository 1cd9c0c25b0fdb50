using System;

namespace com.github.valrovia.PlayerDamageTracker.Extensions;

/// <summary>
/// Provides extension methods for the string class.
/// </summary>
public static class StringExtensions
{
    /// <summary>
    /// Determines whether the current string is equal to any of the strings in the specified array,
    /// using the specified comparison type.
    /// </summary>
    /// <param name="input">The string to compare with the array of strings.</param>
    /// <param name="values">The array of strings to compare against.</param>
    /// <param name="comparisonType">The comparison type to use. The default is CurrentCulture.</param>
    /// <returns>true if the input string is equal to any of the strings in the array; otherwise, false.</returns>
    /// <exception cref="ArgumentNullException">Thrown when input or values is null.</exception>
    public static bool EqualsAny(this string input, string[] values, StringComparison comparisonType = StringComparison.CurrentCulture)
    {
        if (input is null)
        {
            throw new ArgumentNullException(nameof(input));
        }

        if (values is null)
        {
            throw new ArgumentNullException(nameof(values));
        }

        // An empty array gives false. The first match returns at once. A null element never
        // matches, because Equals(null) is false.
        foreach (string value in values)
        {
            if (input.Equals(value, comparisonType))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Determines whether the current string contains any of the strings in the specified array,
    /// using the specified comparison type.
    /// </summary>
    /// <param name="input">The string to check.</param>
    /// <param name="values">The array of strings to search for within the input string.</param>
    /// <param name="comparisonType">The comparison type to use. The default is CurrentCulture.</param>
    /// <returns>true if the input string contains any of the strings in the array; otherwise, false.</returns>
    /// <exception cref="ArgumentNullException">Thrown when input or values is null.</exception>
    public static bool ContainsAny(this string input, string[] values, StringComparison comparisonType = StringComparison.CurrentCulture)
    {
        if (input is null)
        {
            throw new ArgumentNullException(nameof(input));
        }

        if (values is null)
        {
            throw new ArgumentNullException(nameof(values));
        }

        // An empty array gives false. An empty-string element always matches. A null element
        // throws ArgumentNullException from Contains, despite the documented cases.
        foreach (string value in values)
        {
            if (input.Contains(value, comparisonType))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Determines whether the beginning of the current string matches any of the strings in the specified array,
    /// using the specified comparison type.
    /// </summary>
    /// <param name="input">The string to check.</param>
    /// <param name="values">The array of strings to compare against the beginning of the input string.</param>
    /// <param name="comparisonType">The comparison type to use. The default is CurrentCulture.</param>
    /// <returns>true if the input string begins with any of the strings in the array; otherwise, false.</returns>
    /// <exception cref="ArgumentNullException">Thrown when input or values is null.</exception>
    public static bool StartsWithAny(this string input, string[] values, StringComparison comparisonType = StringComparison.CurrentCulture)
    {
        if (input is null)
        {
            throw new ArgumentNullException(nameof(input));
        }

        if (values is null)
        {
            throw new ArgumentNullException(nameof(values));
        }

        // An empty array gives false. An empty-string element always matches. A null element
        // throws ArgumentNullException from StartsWith.
        foreach (string value in values)
        {
            if (input.StartsWith(value, comparisonType))
            {
                return true;
            }
        }
        return false;
    }
}
