/*
 * Drops a ring of physics objects around the target player and removes them after a set time.
 * Execute runs only on the master client or in singleplayer; it spawns each object, tags it with
 * the viewer and starts MainPhysObjectCoroutine. That coroutine runs the subclass's
 * PhysObjectCoroutine alongside SetPropertiesCoroutine, waits out the duration, then stops the
 * subclass coroutine and destroys the object. HasDuration is read in RegisterConfigs and YOffset
 * in Execute, so subclasses set them beforehand to change timing and spawn height.
 */
using BepInEx.Configuration;
using System.Collections;
using UnityEngine;
using com.github.valrovia.TwitchTrolling.Extensions;
using com.github.valrovia.TwitchTrolling.Twitch.Objects;
using com.github.valrovia.TwitchTrolling.Website;
using com.github.valrovia.TwitchTrolling.Helpers;

namespace com.github.valrovia.TwitchTrolling.MEvents.BaseEvents
{
    public abstract class MEventPhysObjectDrop : MEvent
    {
        public ConfigEntry<float> Duration { get; private set; }

        public ConfigEntry<int> SpawnCount { get; private set; }

        public ConfigEntry<float> Radius { get; private set; }

        public ConfigEntry<bool> Grabbable { get; private set; }

        public abstract float DefaultDuration { get; }

        public abstract int DefaultSpawnCount { get; }

        public abstract float DefaultRadius { get; }

        public abstract bool DefaultGrabbable { get; }

        protected bool HasDuration = true;

        protected float YOffset = 1f;

        public abstract GameObject SpawnPhysObject(Vector3 position);

        protected abstract IEnumerator PhysObjectCoroutine(PhysGrabObject physGrabObject);

        protected override void RegisterConfigs(ConfigFile configFile)
        {
            if (HasDuration)
            {
                Duration = ConfigHelper.Bind(ConfigSection, "Duration", DefaultDuration, "", acceptableValues: new AcceptableValueRange<float>(1f, 300f));
            }

            SpawnCount = ConfigHelper.Bind(ConfigSection, "SpawnCount", DefaultSpawnCount, "", acceptableValues: new AcceptableValueRange<int>(1, 20));
            Radius = ConfigHelper.Bind(ConfigSection, "Radius", DefaultRadius, "", acceptableValues: new AcceptableValueRange<float>(1f, 10f));
            Grabbable = ConfigHelper.Bind(ConfigSection, "Grabbable", DefaultGrabbable);

            SpawnCount.SettingChanged += (_, _) => PageManager.UpdatePage();
        }

        protected override void Execute(ViewerData viewerData, PlayerAvatar targetPlayerAvatar)
        {
            if (!SemiFunc.IsMasterClientOrSingleplayer())
            {
                return;
            }

            var targetPlayerTransform = targetPlayerAvatar.transform;
            var spawnCount = SpawnCount.Value;
            var radius = Radius.Value;
            // The 1–20 range keeps spawnCount above zero. Example: 4 objects with the player at
            // yaw 90 gives angles 90, 180, 270 and 360. The first lands at (radius, 0, 0) from the
            // centre, straight ahead of the player, because x uses sine and z uses cosine.
            var angleStep = 360f / spawnCount;
            var position = targetPlayerTransform.position + Vector3.up * YOffset;
            var rotation = targetPlayerTransform.eulerAngles.y;

            for (int i = 0; i < spawnCount; i++)
            {
                var angle = rotation + i * angleStep;
                var angleRad = angle * Mathf.Deg2Rad;

                var offset = new Vector3(
                    Mathf.Sin(angleRad) * radius,
                    0,
                    Mathf.Cos(angleRad) * radius
                );

                var spawnPosition = position + offset;
                var gameObject = SpawnPhysObject(spawnPosition);
                gameObject.SetViewerMetadata(viewerData);
                StartCoroutine(MainPhysObjectCoroutine(gameObject));
            }
        }

        private IEnumerator MainPhysObjectCoroutine(GameObject gameObject)
        {
            if (!gameObject.TryGetComponent(out PhysGrabObject physGrabObject))
            {
                yield break;
            }

            var currentPhysObjectCoroutine = StartCoroutine(PhysObjectCoroutine(physGrabObject));
            StartCoroutine(SetPropertiesCoroutine(physGrabObject));

            // Duration is bound only when HasDuration is true; without it, objects last 10000
            // seconds.
            var timer = HasDuration ? Duration.Value : 10000f;

            yield return new WaitForSeconds(timer);

            if (currentPhysObjectCoroutine != null)
            {
                StopCoroutine(currentPhysObjectCoroutine);
            }

            // Unity's null check also catches an object already destroyed during the wait.
            if (physGrabObject != null)
            {
                DestroyPhysObject(physGrabObject);
            }
        }

        internal virtual IEnumerator SetPropertiesCoroutine(PhysGrabObject physGrabObject)
        {
            // Waits one frame after spawn, then rechecks for null because the object may already
            // be gone.
            yield return null;

            if (physGrabObject == null)
            {
                yield break;
            }

            // A 10000-second timer keeps grabbing disabled at least as long as
            // MainPhysObjectCoroutine waits, whose longest wait is also 10000 seconds.
            if (!Grabbable.Value)
            {
                // Disable grab
                physGrabObject.grabDisableTimer = 10000f;
            }
        }

        protected virtual void DestroyPhysObject(PhysGrabObject physGrabObject)
        {
            // Valuables that have an impact detector are destroyed through it; anything else,
            // including a valuable without a detector, uses DestroyPhysGrabObject.
            var hasValuableObject = physGrabObject.TryGetComponent(out ValuableObject _);
            if (hasValuableObject && physGrabObject.impactDetector != null)
            {
                physGrabObject.impactDetector.DestroyObject(true, false);
            }
            else
            {
                physGrabObject.DestroyPhysGrabObject();
            }
        }

        protected override int? GetSpawnCount()
        {
            // Reports the ring size, which Execute spawns in full.
            return SpawnCount.Value;
        }
    }
}
