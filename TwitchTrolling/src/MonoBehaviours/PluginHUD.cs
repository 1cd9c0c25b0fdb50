/*
 * Singleton HUD object, created from a prefab and kept across scene loads. Spawn returns early
 * once an instance exists, and Awake destroys any duplicate created another way.
 */
using UnityEngine;

namespace com.github.valrovia.TwitchTrolling.MonoBehaviours
{
    public class PluginHUD : MonoBehaviour
    {
        public static PluginHUD Instance { get; private set; }

        public static void Spawn()
        {
            if (Instance != null)
            {
                return;
            }

            // Instance is not set here. It is set in Awake on the prefab's component, which Unity
            // runs during Instantiate when the prefab is active.
            GameObject pluginHUD = Instantiate(Assets.PluginHUDPrefab);
            DontDestroyOnLoad(pluginHUD);
        }

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            // Renaming the object makes it easy to identify in the scene and in the log line
            // below.
            gameObject.name = "TwitchTrolling HUD";

            Logger.LogInfo($"Instantiated \"{gameObject.name}\"", true);
        }
    }
}
