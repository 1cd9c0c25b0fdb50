using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.github.valrovia.TwitchTrolling.Helpers;

internal static class Utils
{
    public static IEnumerator InvokeAfterDuration_Coroutine(TimeSpan duration, Action action)
    {
        yield return new WaitForSeconds((float)duration.TotalSeconds);

        action?.Invoke();
    }

    /// <summary>
    /// Formats each entry with "{key}" and "{value}" replaced and spreads the entries evenly over
    /// the given number of lines, e.g. 5 entries over 2 lines gives 3 then 2, comma separated.
    /// </summary>
    public static string GetFormattedKeyValuePairMessage<TKey, TValue>(Dictionary<TKey, TValue> dictionary, int lines, string format)
    {
        var entries = dictionary.Select(x => format.Replace("{key}", x.Key.ToString()).Replace("{value}", x.Value.ToString())).ToList();
        int perLine = Math.Max(1, (int)Math.Ceiling(entries.Count / (double)Math.Max(1, lines)));

        return string.Join("\n", Enumerable.Range(0, (entries.Count + perLine - 1) / perLine)
            .Select(line => string.Join(", ", entries.Skip(line * perLine).Take(perLine))));
    }
}
