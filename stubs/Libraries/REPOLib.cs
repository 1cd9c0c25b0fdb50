// Stand-in for the REPOLib mod: registries of the game's items, valuables and enemies, network
// prefabs, and their spawn calls.
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using UnityEngine;

namespace REPOLib
{
    [BepInPlugin(PLUGIN_GUID, "REPOLib", "2.1.0")]
    public class Plugin : BaseUnityPlugin
    {
        public const string PLUGIN_GUID = "REPOLib";
    }
}

namespace REPOLib.Modules
{
    public class PrefabRef
    {
        public string PrefabName { get; internal set; }
        public GameObject Prefab { get; internal set; }
    }

    public static class Items
    {
        public static IReadOnlyList<Item> AllItems => StandInWorld.Items;

        public static GameObject SpawnItem(Item item, Vector3 position, Quaternion rotation) => NetworkPrefabs.Spawn(item.prefab, position, rotation);
    }

    public static class Valuables
    {
        public static IReadOnlyList<PrefabRef> AllValuables => StandInWorld.Valuables.Select(prefab => new PrefabRef { PrefabName = prefab.name, Prefab = prefab }).ToList();

        public static GameObject SpawnValuable(PrefabRef prefabRef, Vector3 position, Quaternion rotation) => NetworkPrefabs.SpawnNetworkPrefab(prefabRef, position, rotation);
    }

    public static class Enemies
    {
        public static IReadOnlyList<EnemySetup> AllEnemies => StandInWorld.Enemies;

        /// <summary>
        /// An enemy spawned despawned appears a few seconds later.
        /// </summary>
        public static List<EnemyParent> SpawnEnemy(EnemySetup enemySetup, Vector3 position, Quaternion rotation, bool spawnDespawned)
        {
            var spawned = new List<EnemyParent>();
            foreach (GameObject prefab in enemySetup.spawnObjects)
            {
                EnemyParent enemyParent = NetworkPrefabs.Spawn(prefab, position, rotation).GetComponent<EnemyParent>();
                if (spawnDespawned)
                {
                    enemyParent.Despawn(3f);
                }

                spawned.Add(enemyParent);
            }

            return spawned;
        }
    }

    public static class NetworkPrefabs
    {
        private static readonly Dictionary<string, PrefabRef> s_Registered = new Dictionary<string, PrefabRef>();

        public static PrefabRef RegisterNetworkPrefab(GameObject prefab)
        {
            // Registering here only keeps the first prefab given for each name; REPOLib also adds
            // it to the prefab pool that Photon instantiates from by name.
            if (!s_Registered.TryGetValue(prefab.name, out PrefabRef prefabRef))
            {
                s_Registered[prefab.name] = prefabRef = new PrefabRef { PrefabName = prefab.name, Prefab = prefab };
            }

            return prefabRef;
        }

        public static GameObject SpawnNetworkPrefab(PrefabRef prefabRef, Vector3 position, Quaternion rotation) => Spawn(prefabRef.Prefab, position, rotation);

        /// <summary>
        /// Object.Instantiate makes a copy only in this process; in multiplayer, REPOLib spawns
        /// through Photon so that each client gets the object.
        /// </summary>
        internal static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            GameObject spawned = Object.Instantiate(prefab);
            spawned.transform.position = position;
            spawned.transform.rotation = rotation;
            return spawned;
        }
    }
}

namespace REPOLib.Extensions
{
    public static class AudioSourceExtensions
    {
        /// <summary>
        /// Puts the source in the game's mixer group; the stand-in has one output, so it stays as it is.
        /// </summary>
        public static void FixAudioMixerGroup(this AudioSource audioSource)
        {
        }
    }
}
