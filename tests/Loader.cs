using System.Collections.Generic;
using BepInEx.Bootstrap;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

/// <summary>
/// Loads the plug-ins once for the test run, as the host does, and keeps every log line.
/// </summary>
internal static class Loader
{
    public static readonly List<string> Log = new List<string>();

    static Loader()
    {
        BepInEx.Logging.Logger.LineWritten += Log.Add;
        Chainloader.LoadPlugins(
            typeof(com.github.valrovia.PlayerDamageTracker.MyPluginInfo).Assembly,
            typeof(com.github.valrovia.MetadataUtils.MyPluginInfo).Assembly);
    }

    public static void Load()
    {
    }
}
