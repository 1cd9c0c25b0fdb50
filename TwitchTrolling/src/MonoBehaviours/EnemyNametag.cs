/*
 * Spawn instantiates the nametag prefab as a child of the enemy, 2.5 units above it, fills in the
 * coloured viewer name and applies the config look. Awake and OnDestroy keep a static list of live
 * tags, which OnConfigSettingsChanged walks to restyle them. Because a tag is a child of its
 * enemy, it is destroyed with that enemy and leaves the list at that point.
 */
using System.Collections.Generic;
using com.github.valrovia.TwitchTrolling.Managers;
using com.github.valrovia.TwitchTrolling.Twitch.Objects;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.github.valrovia.TwitchTrolling.MonoBehaviours
{
    /// <summary>
    /// The name of the viewer who spawned an enemy, shown above it.
    /// </summary>
    public class EnemyNametag : MonoBehaviour
    {
        /// <summary>
        /// A tag joins this list in Awake, which runs inside Instantiate, before Spawn sets the
        /// text.
        /// </summary>
        private static readonly List<EnemyNametag> _instances = [];

        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private Image _background;
        [SerializeField] private Image _platformIcon;
        [SerializeField] private float _baseFontSize = 24f;

        public static EnemyNametag Spawn(EnemyParent enemyParent, ViewerData viewerData)
        {
            if (Assets.EnemyNametagPrefab == null || enemyParent == null)
            {
                return null;
            }

            var enemyNametag = Instantiate(Assets.EnemyNametagPrefab).GetComponent<EnemyNametag>();
            // Passing false keeps the prefab's local transform, which the next line then offsets
            // relative to the enemy.
            enemyNametag.transform.SetParent(enemyParent.transform, false);
            enemyNametag.transform.localPosition = Vector3.up * 2.5f;
            enemyNametag._text.text = viewerData.GetDisplayNameWithColor();
            enemyNametag.ApplyConfigSettings();

            return enemyNametag;
        }

        private void Awake()
        {
            _instances.Add(this);
        }

        private void OnDestroy()
        {
            _instances.Remove(this);
        }

        private void ApplyConfigSettings()
        {
            _platformIcon.enabled = ConfigManager.EnemyNametag_ShowPlatformIcon.Value;
            // For example, a base of 24 and a multiplier of 1.5 give a font size of 36.
            _text.fontSize = _baseFontSize * ConfigManager.EnemyNametag_SizeMultiplier.Value;

            Color backgroundColor = _background.color;
            // The config value is divided by 255 to make the alpha: 128 gives about 0.50, and 255
            // gives a fully opaque background.
            backgroundColor.a = ConfigManager.EnemyNametag_BackgroundTransparency.Value / 255f;
            _background.color = backgroundColor;
        }

        public static void OnConfigSettingsChanged()
        {
            _instances.ForEach(x => x.ApplyConfigSettings());
        }
    }
}
