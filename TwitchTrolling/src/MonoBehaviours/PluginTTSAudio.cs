/*
 * Singleton holder that exposes an AudioSource assigned in the inspector; a second instance
 * destroys itself.
 */
using UnityEngine;

namespace com.github.valrovia.TwitchTrolling.MonoBehaviours
{
    internal class PluginTTSAudio : MonoBehaviour
    {
        public static PluginTTSAudio Instance { get; private set; }

        /// <summary>
        /// The field: target serializes the property's backing field, so the AudioSource can be
        /// assigned on the prefab while staying read-only to other code.
        /// </summary>
        [field: SerializeField]
        public AudioSource AudioSource { get; private set; }

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
        }
    }
}
