using System;
using System.Linq;
using REPOLib.Modules;

namespace com.github.valrovia.TwitchTrolling.Helpers;

internal static class ItemHelper
{
    /// <summary>
    /// Looks the name up among the registered items, ignoring case; null when none matches.
    /// </summary>
    public static Item GetItemByName(string name)
    {
        Item item = Items.AllItems.FirstOrDefault(x => x.itemName.Equals(name, StringComparison.OrdinalIgnoreCase));

        if (item == null)
        {
            Logger.LogError($"ItemHelper: Failed to find item \"{name}\"");
        }

        return item;
    }
}
