/*
 * Spawns rubber duck items through the physics-item-drop base and keeps each one moving. Execute
 * caches the item definition and then hands over to the base. SpawnPhysObject creates each duck
 * and tags it with ItemRubberDuckSpecial, which keeps the duck in the patch list of special ducks
 * for as long as it is enabled. PhysObjectCoroutine launches the duck with a random impulse and
 * then enforces a minimum speed until the rigidbody is gone.
 */
using BepInEx.Configuration;
using com.github.valrovia.TwitchTrolling.Extensions;
using com.github.valrovia.TwitchTrolling.Helpers;
using com.github.valrovia.TwitchTrolling.MEvents.BaseEvents;
using com.github.valrovia.TwitchTrolling.Patches;
using com.github.valrovia.TwitchTrolling.Twitch.Objects;
using REPOLib.Modules;
using System.Collections;
using UnityEngine;

namespace com.github.valrovia.TwitchTrolling.MEvents.Events
{
    [MEventRegister]
    internal class RubberDuckEvent : MEventPhysItemDrop
    {
        /// <summary>
        /// Tracks a spawned duck in ItemRubberDuck_Patches.SpecialRubberDucks, registering it on
        /// enable and removing it on disable.
        /// </summary>
        public class ItemRubberDuckSpecial : MonoBehaviour
        {
            private ItemRubberDuck _itemRubberDuck;

            private void Awake()
            {
                _itemRubberDuck = GetComponent<ItemRubberDuck>();

                if (_itemRubberDuck == null)
                {
                    // The component removes itself when the object has no ItemRubberDuck.
                    Destroy(this);
                }
            }

            private void OnEnable()
            {
                ItemRubberDuck_Patches.SpecialRubberDucks.AddSingleInstance(_itemRubberDuck);
            }

            private void OnDisable()
            {
                ItemRubberDuck_Patches.SpecialRubberDucks.Remove(_itemRubberDuck);
            }
        }

        private Item _item;

        public override string Name => "Rubber Duck";
        public override bool EnabledByDefault => true;
        public override int DefaultBitsPrice => 256;
        public override int DefaultEventSFXVolume => 200;
        public override float DefaultDuration => 30f;
        public override int DefaultSpawnCount => 5;
        public override float DefaultRadius => 3f;
        public override bool DefaultGrabbable => true;
        public override bool DefaultEquippable => false;
        public ConfigEntry<float> InitialForce { get; private set; }
        public ConfigEntry<float> MinVelocity { get; private set; }

        protected override void RegisterConfigs(ConfigFile configFile)
        {
            base.RegisterConfigs(configFile);

            InitialForce = ConfigHelper.Bind(ConfigSection, "InitialForce", 35f, "", acceptableValues: new AcceptableValueRange<float>(10f, 200f));
            MinVelocity = ConfigHelper.Bind(ConfigSection, "MinVelocity", 10f, "", acceptableValues: new AcceptableValueRange<float>(0f, 100f));
        }

        protected override void Execute(ViewerData viewerData, PlayerAvatar targetPlayerAvatar)
        {
            // Looks up the item by the event name once and reuses it, because SpawnPhysObject
            // needs _item.
            _item ??= ItemHelper.GetItemByName(Name);
            
            base.Execute(viewerData, targetPlayerAvatar);
        }

        public override GameObject SpawnPhysObject(Vector3 position)
        {
            // Each duck spawns with a random rotation and is marked right away, so the special
            // component is present from its first frame.
            var spawnedObject = Items.SpawnItem(_item, position, UnityEngine.Random.rotation);

            spawnedObject.AddComponent<ItemRubberDuckSpecial>();

            return spawnedObject;
        }

        protected override IEnumerator PhysObjectCoroutine(PhysGrabObject physGrabObject)
        {
            // Waits a frame so the spawned object's components are set up before they are read.
            yield return null;

            if (!physGrabObject.TryGetComponent<ItemRubberDuck>(out var itemRubberDuck)) yield break;

            // Stops the battery from being recharged.
            itemRubberDuck.itemBattery.isUnchargable = true;

            // A short delay followed by a physics step means the impulse is applied during a fixed
            // update.
            yield return new WaitForSeconds(0.1f);

            // Wait for the next physics update
            yield return new WaitForFixedUpdate();

            // The duck may have been destroyed during the waits.
            if (itemRubberDuck == null) yield break;

            var initialForce = InitialForce.Value;
            var rigidbody = itemRubberDuck.rb;

            var forceDirection = UnityEngine.Random.onUnitSphere;
            
            // The launch goes in a random direction with the configured InitialForce as a single
            // impulse, 35 by default.
            rigidbody.AddForce(forceDirection * initialForce, ForceMode.Impulse);

            // Runs once per physics step until the rigidbody is destroyed, which is the only exit.
            while (true)
            {
                yield return new WaitForFixedUpdate();

                if (rigidbody == null) yield break;

                var minVelocity = MinVelocity.Value;
                var velocity = rigidbody.velocity.magnitude;

                // Keeps the direction but raises the speed to the floor; with MinVelocity 10, a
                // speed of 4 becomes 10 along the same heading.
                if (velocity < minVelocity)
                {
                    rigidbody.velocity = rigidbody.velocity.normalized * minVelocity;
                }
            }
        }
    }
}
