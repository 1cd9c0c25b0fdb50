/*
 * Spawns a grid of physics objects around the target player, with each subclass supplying the
 * object through SpawnPhysObject plus the grid radius and default values. Execute runs only on the
 * master client or in singleplayer. It takes grid points from the front of the list, lifts each
 * clear of overlapping geometry, and keeps a point only when safe ground lies below it. The spawn
 * cap bound in RegisterConfigs also feeds GetSpawnCount and the page refresh.
 */
using BepInEx.Configuration;
using UnityEngine;
using com.github.valrovia.TwitchTrolling.Extensions;
using com.github.valrovia.TwitchTrolling.Twitch.Objects;
using com.github.valrovia.TwitchTrolling.Website;
using com.github.valrovia.TwitchTrolling.Helpers;

namespace com.github.valrovia.TwitchTrolling.MEvents.BaseEvents
{
    public abstract class MEventMinefield : MEvent
    {
        public ConfigEntry<int> MaxSpawnCount { get; private set; }

        public ConfigEntry<float> Spacing { get; private set; }

        public abstract int DefaultMaxSpawnCount { get; }

        public abstract float DefaultRadius { get; }

        public abstract float DefaultSpacing { get; }

        /// <summary>
        /// Handed to GridUtils.GenerateGridAroundPosition along with DefaultRadius and the spacing;
        /// subclasses can replace the 2-unit value.
        /// </summary>
        protected float MinDistanceFromPlayer = 2f;

        public abstract GameObject SpawnPhysObject(Vector3 position);

        protected override void RegisterConfigs(ConfigFile configFile)
        {
            // The ranges passed here keep the cap within 1–100 and the spacing within 0.25–5, so
            // both stay positive.
            MaxSpawnCount = ConfigHelper.Bind(ConfigSection, "MaxSpawnCount", DefaultMaxSpawnCount, "", acceptableValues: new AcceptableValueRange<int>(1, 100));
            Spacing = ConfigHelper.Bind(ConfigSection, "Spacing", DefaultSpacing, "", acceptableValues: new AcceptableValueRange<float>(0.25f, 5f));

            MaxSpawnCount.SettingChanged += (_, _) => PageManager.UpdatePage();
        }

        protected override void Execute(ViewerData viewerData, PlayerAvatar targetPlayerAvatar)
        {
            if (!SemiFunc.IsMasterClientOrSingleplayer())
            {
                return;
            }

            var targetPlayerTransform = targetPlayerAvatar.transform;
            // The grid is centred 1 unit above the player's feet and extends DefaultRadius out; the
            // ground checks below reach 20 units down.
            var position = targetPlayerTransform.position + Vector3.up * 1f;
            var spacing = Spacing.Value;
            var groundCheckDistance = 20f;
            var points = GridUtils.GenerateGridAroundPosition(position, DefaultRadius, spacing, MinDistanceFromPlayer);
            Logger.LogDebug($"MEventMinefield: Points count {points.Count}");

            if (points.Count == 0)
            {
                throw new System.Exception("Could not find any spawn points.");
            }

            var maxSpawnCount = MaxSpawnCount.Value;
            int spawnedObjectsCount = 0;

            // The cap limits points tried, not objects spawned: a rejected point still uses up one
            // iteration, so with a cap of 10 and 3 rejected points only 7 objects appear.
            for (int i = 0; i < maxSpawnCount; i++)
            {
                if (points.Count == 0)
                {
                    break;
                }

                var point = points[0];
                points.RemoveAt(0);

                bool isInvalidPoint = true;

                // Tries the point at seven heights, 0 to 3 units up in 0.5 steps. For example, a
                // point blocked at its first two heights is used 1 unit higher. If all seven
                // heights overlap something, the point is dropped.
                for (int j = 0; j <= 6; j++)
                {
                    if (!HasObjectInsidePoint(point))
                    {
                        isInvalidPoint = false;
                        break;
                    }

                    point += Vector3.up * 0.5f;
                }

                // Raycast down from new point with length of 20
                if (!isInvalidPoint && HasGroundBelowPoint(point, groundCheckDistance) && !HasHurtColliderBelowPoint(point, groundCheckDistance))
                {
                    // Reached only when a free height was found, Default-layer ground lies within
                    // 20 units below that height, and the first hit, triggers included, has no
                    // HurtCollider.
                    var gameObject = SpawnPhysObject(point);
                    gameObject.SetViewerMetadata(viewerData);
                    spawnedObjectsCount++;
                }
            }

            if (spawnedObjectsCount == 0)
            {
                // Throws when every point taken was rejected, just as an empty grid throws.
                throw new System.Exception("Could not spawn any objects.");
            }

            Logger.LogDebug($"MEventMinefield: Spawned {spawnedObjectsCount} of {maxSpawnCount} objects.");
        }

        private bool HasObjectInsidePoint(Vector3 position, float radius = .15f)
        {
            var mask = LayerMask.GetMask("Default");

            return Physics.CheckSphere(position, radius, mask, QueryTriggerInteraction.Ignore);
        }

        private bool HasGroundBelowPoint(Vector3 position, float maxDistance = 20)
        {
            var mask = LayerMask.GetMask("Default");

            return Physics.Raycast(position, Vector3.down, maxDistance, mask, QueryTriggerInteraction.Ignore);
        }

        /// <summary>
        /// Unlike the ground check, this ray also hits triggers and the Triggers layer. Only the
        /// first hit is inspected.
        /// </summary>
        private bool HasHurtColliderBelowPoint(Vector3 position, float maxDistance = 20)
        {
            var mask = LayerMask.GetMask("Default", "Triggers");
            var hitSomething = Physics.Raycast(position, Vector3.down, out RaycastHit hit, maxDistance, mask, QueryTriggerInteraction.Collide);

            if (!hitSomething)
            {
                return false;
            }

            return hit.collider.TryGetComponent<HurtCollider>(out _);
        }

        protected override int? GetSpawnCount()
        {
            // Reports the configured cap, which can be more than Execute actually spawns.
            return MaxSpawnCount.Value;
        }
    }
}
