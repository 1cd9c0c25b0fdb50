using System;
using System.Collections.Generic;

namespace com.github.valrovia.TwitchTrolling.Twitch.Managers
{
    /// <summary>
    /// Bits that viewers cheered without buying anything, by display name (case ignored), kept
    /// between runs.
    /// </summary>
    internal static class AccumulatedBitManger
    {
        private const string SaveKey = "AccumulatedBits";

        public static Dictionary<string, int> AccumulatedBits { get; private set; } = new(StringComparer.OrdinalIgnoreCase);

        public static void Initialize()
        {
            AccumulatedBits = new(Plugin.LocalSave.Load(SaveKey, new Dictionary<string, int>()), StringComparer.OrdinalIgnoreCase);
        }

        public static int Get(string displayName)
        {
            return AccumulatedBits.TryGetValue(displayName ?? "", out int bits) ? bits : 0;
        }

        /// <summary>
        /// Adds the bits (a negative amount takes them off) and returns the new total.
        /// </summary>
        public static int Add(string displayName, int bits)
        {
            int total = Get(displayName) + bits;

            if (total > 0)
            {
                AccumulatedBits[displayName] = total;
            }
            else
            {
                AccumulatedBits.Remove(displayName);
            }

            Plugin.LocalSave.Save(SaveKey, AccumulatedBits);
            return Math.Max(total, 0);
        }
    }
}
