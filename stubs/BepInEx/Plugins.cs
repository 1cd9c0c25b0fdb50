// Stand-in for BepInEx's plug-in side: BaseUnityPlugin, the BepInPlugin and BepInDependency
// attributes, PluginInfo and Paths.
using System;
using System.IO;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx;

[AttributeUsage(AttributeTargets.Class)]
public class BepInPlugin : Attribute
{
    public BepInPlugin(string GUID, string Name, string Version)
    {
        this.GUID = GUID;
        this.Name = Name;
        this.Version = new Version(Version);
    }

    public string GUID { get; }
    public string Name { get; }
    public Version Version { get; }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class BepInDependency : Attribute
{
    /// <summary>
    /// Every dependency here is required; BepInEx's attribute also takes flags, and a soft
    /// dependency there does not stop the plug-in from loading.
    /// </summary>
    public BepInDependency(string DependencyGUID) => this.DependencyGUID = DependencyGUID;

    public string DependencyGUID { get; }
}

public class PluginInfo
{
    public BepInPlugin Metadata { get; internal set; }
    public BaseUnityPlugin Instance { get; internal set; }
    public string Location { get; internal set; }
}

public static class Paths
{
    /// <summary>
    /// The BepInEx folder beside the running host.
    /// </summary>
    public static string BepInExRootPath => Path.Combine(AppContext.BaseDirectory, "BepInEx");
    public static string ConfigPath => Path.Combine(BepInExRootPath, "config");
}

public abstract class BaseUnityPlugin : MonoBehaviour
{
    protected BaseUnityPlugin()
    {
        BepInPlugin metadata = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
        Info = Bootstrap.Chainloader.PluginInfos[metadata.GUID];
        Logger = BepInEx.Logging.Logger.CreateLogSource(metadata.Name);
        Config = new ConfigFile(Path.Combine(Paths.ConfigPath, metadata.GUID + ".cfg"), true);
    }

    public PluginInfo Info { get; }
    public ManualLogSource Logger { get; }
    public ConfigFile Config { get; }
}
