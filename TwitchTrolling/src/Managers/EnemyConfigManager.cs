/*
 * Builds one config section for each enemy the game registers and exposes the settings for
 * bit-cheer lookups and the viewer page. Initialize binds Enabled, BitsPrice and SpawnCount for
 * each enemy into EnemyConfigs. It also hooks every change to PageManager.UpdatePage.
 * TryGetEnemyByBitsPrice and GetEffectsPayload read those same entries, so both see only enemies
 * bound by Initialize.
 */
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;
using com.github.valrovia.TwitchTrolling.Extensions;
using com.github.valrovia.TwitchTrolling.Helpers;
using com.github.valrovia.TwitchTrolling.Website;
using com.github.valrovia.TwitchTrolling.Website.Objects;
using REPOLib.Modules;

namespace com.github.valrovia.TwitchTrolling.Managers;

/// <summary>
/// The settings of each of the game's enemies, in a section "Enemy: &lt;name&gt;".
/// </summary>
internal static class EnemyConfigManager
{
    public class EnemyConfig
    {
        public EnemySetup EnemySetup { get; set; }
        public string Name { get; set; }
        public ConfigEntry<bool> Enabled { get; set; }
        public ConfigEntry<int> BitsPrice { get; set; }
        public ConfigEntry<int> SpawnCount { get; set; }
    }

    /// <summary>
    /// Initialize appends to this list without clearing it, so running Initialize twice lists each
    /// enemy twice.
    /// </summary>
    public static readonly List<EnemyConfig> EnemyConfigs = [];

    /// <summary>
    /// Builds a new filtered list on every read, so callers may change it, but each access filters
    /// again.
    /// </summary>
    public static List<EnemyConfig> EnabledEnemyConfigs => [.. EnemyConfigs.Where(x => x.Enabled.Value)];

    /// <summary>
    /// Runs once the game's enemies are known; a change of any of these settings refreshes the
    /// page.
    /// </summary>
    public static void Initialize()
    {
        foreach (EnemySetup enemySetup in Enemies.AllEnemies)
        {
            string name = enemySetup.name.TrimStart("Enemy - ");
            // Two enemies whose trimmed names match share one section, and so bind the same three
            // settings.
            string section = $"Enemy: {name}";

            var enemyConfig = new EnemyConfig
            {
                EnemySetup = enemySetup,
                Name = name,
                Enabled = ConfigHelper.Bind(section, "Enabled", true, "Enable or disable this enemy."),
                BitsPrice = ConfigHelper.Bind(section, "BitsPrice", 500, "Bits required to spawn this enemy.", new AcceptableValueRange<int>(1, 1000)),
                SpawnCount = ConfigHelper.Bind(section, "SpawnCount", 1, "The amount of this enemy to spawn.", new AcceptableValueRange<int>(1, 20)),
            };

            // A change to any of the three entries rebuilds the page, including changes made from
            // the settings menu.
            enemyConfig.Enabled.SettingChanged += (_, _) => PageManager.UpdatePage();
            enemyConfig.BitsPrice.SettingChanged += (_, _) => PageManager.UpdatePage();
            enemyConfig.SpawnCount.SettingChanged += (_, _) => PageManager.UpdatePage();

            EnemyConfigs.Add(enemyConfig);
        }
    }

    /// <summary>
    /// An enabled enemy whose price is exactly the bits; among several, a random one.
    /// </summary>
    public static bool TryGetEnemyByBitsPrice(int bitsPrice, out EnemyConfig enemyConfig)
    {
        // Only an exact price matches. Example: if two enabled enemies both cost 500, a 500-bit
        // cheer picks each with half odds. Random.Range's upper bound is exclusive, so the index
        // stays in range. A 501-bit cheer matches none and returns false with null.
        var matches = EnabledEnemyConfigs.Where(x => x.BitsPrice.Value == bitsPrice).ToList();
        enemyConfig = matches.Count > 0 ? matches[UnityEngine.Random.Range(0, matches.Count)] : null;

        return enemyConfig != null;
    }

    /// <summary>
    /// The "Random Enemy" entry comes first, then every enemy, disabled ones with their flag.
    /// </summary>
    public static List<EffectPayload> GetEffectsPayload()
    {
        List<EffectPayload> effectsPayload =
        [
            new EffectPayload
            {
                // The random entry always spawns one and takes its price and enabled flag from the
                // cheer settings, not from any enemy entry.
                Type = EffectType.Enemy,
                Name = "Random Enemy",
                IsEnabled = ConfigManager.TwitchCheerEvent_EnableBitsForRandomEnemy.Value,
                SpawnCount = 1,
                BitPrice = ConfigManager.TwitchCheerEvent_BitsForRandomEnemy.Value
            }
        ];

        foreach (var enemyConfig in EnemyConfigs)
        {
            effectsPayload.Add(new EffectPayload
            {
                Type = EffectType.Enemy,
                Name = enemyConfig.Name,
                IsEnabled = enemyConfig.Enabled.Value,
                SpawnCount = enemyConfig.SpawnCount.Value,
                BitPrice = enemyConfig.BitsPrice.Value
            });
        }

        return effectsPayload;
    }
}
