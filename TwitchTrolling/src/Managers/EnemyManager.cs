/*
 * Spawns enemies on a viewer's behalf. SpawnEnemy checks the config switch and the local player,
 * then runs once per requested spawn: it narrows the enabled enemy configs to the target name,
 * asks TryGetSpawnPosition for a random level point inside the configured distance ring, spawns
 * through REPOLib, and tags every resulting enemy with the viewer (plus an optional nametag). The
 * spawn message is shown once, after the loop, and only when at least one spawn went through.
 */
using System;
using System.Linq;
using com.github.valrovia.TwitchTrolling.Extensions;
using com.github.valrovia.TwitchTrolling.Helpers;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using com.github.valrovia.TwitchTrolling.Objects;
using REPOLib.Modules;
using UnityEngine;

namespace com.github.valrovia.TwitchTrolling.Managers;

/// <summary>
/// Spawns enemies for viewers, each marked with the viewer who spawned it.
/// </summary>
internal static class EnemyManager
{
    /// <summary>
    /// Each spawn takes the named enemy (case ignored) or else a random enabled one, at a level
    /// point between the min and max spawn distance from the local player.
    /// </summary>
    public static void SpawnEnemy(ViewerSpawnData viewerSpawnData)
    {
        if (!ConfigManager.Enemy_Enabled.Value)
        {
            Logger.LogInfo("EnemyManager: Enemies are disabled.", true);
            return;
        }

        PlayerAvatar localPlayer = PlayerHelper.GetLocalPlayer();

        if (localPlayer == null)
        {
            return;
        }

        string targetEnemyName = viewerSpawnData.TargetEnemyName;
        int spawnedCount = 0;

        for (int i = 0; i < viewerSpawnData.TotalSpawnCount; i++)
        {
            // The list is read again and filtered on every pass, so each spawn draws from the
            // enabled configs as they are at that moment.
            var enemies = EnemyConfigManager.EnabledEnemyConfigs;

            if (!string.IsNullOrEmpty(targetEnemyName))
            {
                // The spread builds a new collection, so the filter leaves the shared
                // enabled-config collection untouched.
                enemies = [.. enemies.Where(x => x.Name.Equals(targetEnemyName, StringComparison.OrdinalIgnoreCase))];
            }

            // This uses return rather than break, so the final message is skipped here, even if
            // earlier passes already spawned enemies.
            if (enemies.Count == 0)
            {
                Logger.LogError($"Could not find enemy '{targetEnemyName}'", false, true);
                return;
            }

            // This uses break rather than return, so enemies spawned on earlier passes still get
            // the message below.
            if (!TryGetSpawnPosition(localPlayer.transform.position, out Vector3 position))
            {
                Logger.LogError("Could not find a position to spawn an enemy", false, true);
                break;
            }

            // Random.Range with ints excludes the upper bound: with 3 configs it picks index 0, 1
            // or 2.
            var enemyConfig = enemies[UnityEngine.Random.Range(0, enemies.Count)];

            // One spawn call can yield several EnemyParent objects, and each one gets the viewer
            // metadata and the nametag.
            foreach (EnemyParent enemyParent in Enemies.SpawnEnemy(enemyConfig.EnemySetup, position, Quaternion.identity, ConfigManager.Enemy_SpawnDespawned.Value))
            {
                enemyParent.gameObject.SetViewerMetadata(viewerSpawnData.Viewer);

                if (ConfigManager.EnemyNametag_Enabled.Value)
                {
                    EnemyNametag.Spawn(enemyParent, viewerSpawnData.Viewer);
                }
            }

            // This counts loop passes that spawned, not EnemyParent objects.
            spawnedCount++;
        }

        if (spawnedCount > 0)
        {
            MessageManager.Instance?.ShowSpawnEnemyMessage(viewerSpawnData);
        }
    }

    private static bool TryGetSpawnPosition(Vector3 playerPosition, out Vector3 position)
    {
        float minDistance = ConfigManager.Enemy_MinSpawnDistance.Value;
        float maxDistance = ConfigManager.Enemy_MaxSpawnDistance.Value;

        // Level points are searched again on every call, once per spawn. Both bounds are
        // inclusive: with min 10 and max 30, a point 10 away is kept and one 30.1 away is dropped.
        // If min is above max, no point qualifies.
        var points = UnityEngine.Object.FindObjectsOfType<LevelPoint>()
            .Select(x => x.transform.position)
            .Where(x => Vector3.Distance(x, playerPosition) >= minDistance && Vector3.Distance(x, playerPosition) <= maxDistance)
            .ToList();

        // With no candidate point, position is Vector3.zero and false is returned.
        position = points.Count > 0 ? points[UnityEngine.Random.Range(0, points.Count)] : default;
        return points.Count > 0;
    }
}
