/*
 * Plugin entry point, loaded after MetadataUtils. Awake sets up logging before anything logs. It
 * then attaches the hurt-call transpilers and the attribute-driven patches, such as the explosion
 * spawn postfix.
 */
using BepInEx;
using com.github.valrovia.PlayerDamageTracker.Patches;
using HarmonyLib;

namespace com.github.valrovia.PlayerDamageTracker;

[BepInPlugin(MyPluginInfo.PLUGIN_GUID, MyPluginInfo.PLUGIN_NAME, MyPluginInfo.PLUGIN_VERSION)]
[BepInDependency(MetadataUtils.MyPluginInfo.PLUGIN_GUID)]
internal class Plugin : BaseUnityPlugin
{
    internal static Plugin Instance { get; private set; }

    private readonly Harmony _harmony = new Harmony(MyPluginInfo.PLUGIN_GUID);

    private void Awake()
    {
        Instance = this;

        PlayerDamageTracker.Logger.Initialize(BepInEx.Logging.Logger.CreateLogSource(MyPluginInfo.PLUGIN_GUID));
        PlayerDamageTracker.Logger.LogInfo($"{MyPluginInfo.PLUGIN_NAME} has awoken!");

        HurtPatcher.Patch(_harmony);
        _harmony.PatchAll();
    }
}
