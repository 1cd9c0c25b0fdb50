/*
 * Parse classifies each token once, in order, into positional, named or flag collections. The
 * getters then read those collections and fall back to the default (or false) when a value is
 * missing or does not parse. A null array parses as empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace com.github.valrovia.TwitchTrolling.Twitch.ChatCommands;

/// <summary>
/// A command's arguments: "key=value" is named (the key ignores case), "--name" is a flag, and
/// anything else is positional, in order.
/// </summary>
internal class ParsedArgs
{
    private readonly List<string> _positional = [];
    private readonly Dictionary<string, string> _named = new(StringComparer.OrdinalIgnoreCase);
    private readonly HashSet<string> _flags = new(StringComparer.OrdinalIgnoreCase);

    public static ParsedArgs Parse(string[] args)
    {
        var parsed = new ParsedArgs();

        foreach (string arg in args ?? [])
        {
            // IndexOf finds the first '=', so "a=b=c" gives key "a" and value "b=c".
            int equals = arg.IndexOf('=');

            // The flag test comes first, so "--x=1" is the flag "x=1". A bare "--" is too short
            // and falls through to positional.
            if (arg.StartsWith("--") && arg.Length > 2)
            {
                parsed._flags.Add(arg.Substring(2));
            }
            else if (equals > 0)
            {
                // The key needs at least one character before '=': "=x" is positional, and "a="
                // gives key "a" an empty value. A repeated key keeps its last value.
                parsed._named[arg.Substring(0, equals)] = arg.Substring(equals + 1);
            }
            else
            {
                parsed._positional.Add(arg);
            }
        }

        return parsed;
    }

    public string GetPositional(int index, string defaultValue) => index < _positional.Count ? _positional[index] : defaultValue;

    /// <summary>
    /// A missing index gives null, which TryParse rejects, so the default comes back.
    /// </summary>
    public int GetPositionalInt(int index, int defaultValue) => int.TryParse(GetPositional(index, null), out int value) ? value : defaultValue;

    public bool TryGet(string key, out string value) => _named.TryGetValue(key, out value);

    public string Get(string key, string defaultValue) => TryGet(key, out string value) ? value : defaultValue;

    public bool TryGetInt(string key, out int value)
    {
        value = 0;
        // On failure, value is 0.
        return TryGet(key, out string text) && int.TryParse(text, out value);
    }

    public int GetInt(string key, int defaultValue) => TryGetInt(key, out int value) ? value : defaultValue;

    public bool TryGetFloat(string key, out float value)
    {
        value = 0f;
        // Invariant culture with NumberStyles.Float means "1.5" parses on any system locale, while
        // "1,5" is rejected.
        return TryGet(key, out string text) && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    public bool HasFlag(string name) => _flags.Contains(name);
}
