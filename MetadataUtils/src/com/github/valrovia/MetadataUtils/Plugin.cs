/*
 * BepInEx entry point. Awake records the singleton instance and gives the static Logger a log
 * source named by the plugin GUID. It then subscribes the metadata registry to scene unloads.
 */
using BepInEx;
using BepInEx.Logging;
using com.github.valrovia.MetadataUtils.Modules;

namespace com.github.valrovia.MetadataUtils;

[BepInPlugin(MyPluginInfo.PLUGIN_GUID, MyPluginInfo.PLUGIN_NAME, MyPluginInfo.PLUGIN_VERSION)]
internal class Plugin : BaseUnityPlugin
{
    internal static Plugin Instance { get; private set; }

    private void Awake()
    {
        Instance = this;

        MetadataUtils.Logger.Initialize(BepInEx.Logging.Logger.CreateLogSource(MyPluginInfo.PLUGIN_GUID));
        MetadataUtils.Logger.LogInfo($"{MyPluginInfo.PLUGIN_NAME} has awoken!");

        MetadataRegistry.Initialize();
    }
}
