// Stand-in for BepInEx's Chainloader: loads the plug-in classes of the given assemblies in
// dependency order onto one kept GameObject and fills PluginInfos.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx.Bootstrap;

public static class Chainloader
{
    private static readonly ManualLogSource s_Log = Logger.CreateLogSource("BepInEx");

    public static Dictionary<string, PluginInfo> PluginInfos { get; } = new Dictionary<string, PluginInfo>();

    public static GameObject ManagerObject { get; private set; }

    /// <summary>
    /// Plug-ins come from the assemblies passed in; BepInEx's own Chainloader finds them by
    /// scanning the DLL files in its plugins folder.
    /// </summary>
    public static void LoadPlugins(params Assembly[] assemblies)
    {
        if (ManagerObject == null)
        {
            ManagerObject = new GameObject("BepInEx_Manager");
            UnityEngine.Object.DontDestroyOnLoad(ManagerObject);
        }

        var pending = assemblies.SelectMany(assembly => assembly.GetTypes())
            .Where(type => typeof(BaseUnityPlugin).IsAssignableFrom(type) && !type.IsAbstract && type.GetCustomAttribute<BepInPlugin>() != null)
            .ToList();

        while (pending.Count > 0)
        {
            Type next = pending.FirstOrDefault(type => type.GetCustomAttributes<BepInDependency>()
                .All(dependency => PluginInfos.ContainsKey(dependency.DependencyGUID) || !pending.Any(other => other.GetCustomAttribute<BepInPlugin>().GUID == dependency.DependencyGUID)));
            if (next == null)
            {
                s_Log.Log(LogLevel.Error, "Circular plug-in dependencies: " + string.Join(", ", pending));
                return;
            }

            pending.Remove(next);
            BepInPlugin metadata = next.GetCustomAttribute<BepInPlugin>();
            string missing = next.GetCustomAttributes<BepInDependency>().Select(dependency => dependency.DependencyGUID).FirstOrDefault(guid => !PluginInfos.ContainsKey(guid));
            if (missing != null)
            {
                s_Log.Log(LogLevel.Error, $"Could not load [{metadata.Name}] because it depends on [{missing}], which was not loaded");
                continue;
            }

            s_Log.Log(LogLevel.Info, $"Loading [{metadata.Name} {metadata.Version}]");
            var info = new PluginInfo { Metadata = metadata, Location = next.Assembly.Location };
            PluginInfos[metadata.GUID] = info;
            info.Instance = (BaseUnityPlugin)ManagerObject.AddComponent(next);
        }
    }
}
