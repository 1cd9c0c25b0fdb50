using System;
using System.Linq;
using REPOLib.Modules;

namespace com.github.valrovia.TwitchTrolling.Helpers;

internal static class ValuableHelper
{
    /// <summary>
    /// Looks the name up among the registered valuables, ignoring case; null when none matches.
    /// </summary>
    public static PrefabRef GetValuableByName(string name)
    {
        PrefabRef valuable = Valuables.AllValuables.FirstOrDefault(x => x.PrefabName.Equals(name, StringComparison.OrdinalIgnoreCase));

        if (valuable == null)
        {
            Logger.LogError($"ValuableHelper: Failed to find valuable \"{name}\"");
        }

        return valuable;
    }
}
