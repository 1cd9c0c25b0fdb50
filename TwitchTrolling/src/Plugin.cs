/*
 * BepInEx entry point. The BepInDependency attributes make the listed plugins load first. Awake
 * sets up logging, the local save file, config and assets, applies Harmony patches, initializes
 * the managers, spawns the persistent objects and hooks the chat connect event.
 */
using BepInEx;
using com.github.valrovia.TwitchTrolling.Dependencies.MenuLibMod;
using com.github.valrovia.TwitchTrolling.Managers;
using com.github.valrovia.TwitchTrolling.MEvents;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using com.github.valrovia.TwitchTrolling.Twitch;
using com.github.valrovia.TwitchTrolling.Twitch.ChatCommands;
using com.github.valrovia.TwitchTrolling.Website;
using HarmonyLib;
using System.IO;

namespace com.github.valrovia.TwitchTrolling;

[BepInPlugin(MyPluginInfo.PLUGIN_GUID, MyPluginInfo.PLUGIN_NAME, MyPluginInfo.PLUGIN_VERSION)]
[BepInDependency(MetadataUtils.MyPluginInfo.PLUGIN_GUID)]
[BepInDependency(PlayerDamageTracker.MyPluginInfo.PLUGIN_GUID)]
[BepInDependency(REPOLib.Plugin.PLUGIN_GUID)]
[BepInDependency(MenuLib.Plugin.PLUGIN_GUID)]
[BepInDependency(REPOConfig.Plugin.PLUGIN_GUID)]
[BepInDependency(TwitchChatAPI.Plugin.PLUGIN_GUID)]
internal class Plugin : BaseUnityPlugin
{
    internal static Plugin Instance { get; private set; }
    internal static LocalSave LocalSave { get; private set; }

    private readonly Harmony _harmony = new Harmony(MyPluginInfo.PLUGIN_GUID);

    private void Awake()
    {
        Instance = this;

        // The logger comes first so every later step can log; the save comes before the config,
        // whose one-time resets read it.
        TwitchTrolling.Logger.Initialize(BepInEx.Logging.Logger.CreateLogSource(MyPluginInfo.PLUGIN_GUID));
        TwitchTrolling.Logger.LogInfo($"{MyPluginInfo.PLUGIN_NAME} has awoken!");

        // The save file lives in BepInEx's config folder and is named after the plugin GUID.
        LocalSave = new LocalSave(Path.Combine(Paths.ConfigPath, MyPluginInfo.PLUGIN_GUID + ".save.json"));
        ConfigManager.Initialize(Config);
        // The asset bundle is read from the folder that holds the plugin DLL.
        Assets.Load(Path.Combine(Path.GetDirectoryName(Info.Location), "twitchtrolling_assets"));

        // PatchAll applies every [HarmonyPatch] class in this assembly. Patched code such as the
        // truck Start postfix reads Assets, which are loaded just above.
        _harmony.PatchAll();

        MEventManager.Initialize();
        EnemyConfigManager.Initialize();
        TwitchIntegrationManager.Initialize();
        PageManager.Initialize();
        DeathMessageManager.Initialize();
        PluginMenu.Initialize();

        PluginManager.Spawn();
        PluginHUD.Spawn();

        // The presets for specific players need the channel, which is known once the chat connects.
        TwitchChatAPI.API.OnConnect += () =>
        {
            // The handler runs each time OnConnect is raised, so a reconnect applies the presets
            // again.
            ConfigManager.TrySetConfigValuesForSpecificPlayers();
            TwitchCommandManager.SetConfigSettingsForSpecificPlayers();
        };
    }
}
