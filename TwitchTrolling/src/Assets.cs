using com.github.valrovia.TwitchTrolling.MEvents;
using REPOLib.Modules;
using UnityEngine;

namespace com.github.valrovia.TwitchTrolling;

/// <summary>
/// The plugin's asset bundle, next to its dll. Each asset stays null when the bundle is missing.
/// </summary>
internal static class Assets
{
    public static GameObject PluginHUDPrefab { get; private set; }
    public static GameObject PluginManagerPrefab { get; private set; }
    public static GameObject EnemyNametagPrefab { get; private set; }
    public static GameObject TruckPropsPrefab { get; private set; }
    public static MEventSFXList MEventSFXList { get; private set; }
    public static PrefabRef ModCreditsPrefabRef { get; private set; }

    public static void Load(string path)
    {
        AssetBundle assetBundle = AssetBundle.LoadFromFile(path);

        if (assetBundle == null)
        {
            Logger.LogError($"Failed to load asset bundle \"{path}\"");
            return;
        }

        PluginHUDPrefab = assetBundle.LoadAsset<GameObject>("PluginHUD");
        PluginManagerPrefab = assetBundle.LoadAsset<GameObject>("PluginManager");
        EnemyNametagPrefab = assetBundle.LoadAsset<GameObject>("EnemyNametag");
        TruckPropsPrefab = assetBundle.LoadAsset<GameObject>("TruckProps");
        MEventSFXList = assetBundle.LoadAsset<MEventSFXList>("MEventSFXList");
        // The credits are spawned for every player, so they go through the network prefabs.
        ModCreditsPrefabRef = NetworkPrefabs.RegisterNetworkPrefab(assetBundle.LoadAsset<GameObject>("ModCredits"));
    }
}
