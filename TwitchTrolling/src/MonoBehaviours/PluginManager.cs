/*
 * Singleton manager object, created from a prefab, kept across scene loads and hidden from the
 * hierarchy. Spawn returns early once an instance exists, and Awake registers the instance and
 * destroys any duplicate.
 */
using UnityEngine;

namespace com.github.valrovia.TwitchTrolling.MonoBehaviours
{
    public class PluginManager : MonoBehaviour
    {
        public static PluginManager Instance { get; private set; }

        /// <summary>
        /// A public reference, set on the prefab, that other code can read through Instance.
        /// </summary>
        public Transform AudioPlayerContainerTransform;

        public static void Spawn()
        {
            if (Instance != null)
            {
                return;
            }

            GameObject pluginManager = Instantiate(Assets.PluginManagerPrefab);
            // The object is placed at the world origin with no rotation, whatever the prefab's
            // saved transform.
            pluginManager.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
            // HideAndDontSave hides the object from the hierarchy and keeps it out of saved
            // scenes.
            pluginManager.hideFlags = HideFlags.HideAndDontSave;

            DontDestroyOnLoad(pluginManager);
        }

        private void Awake()
        {
            // Instance is set in Awake, which Unity runs during Instantiate when the prefab is
            // active, so the check in Spawn sees the new object right away.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            gameObject.name = "TwitchTrolling Manager";

            Logger.LogInfo($"Instantiated \"{gameObject.name}\"", true);
        }
    }
}
