/*
 * Drops chomp book valuables using the shared phys-trap drop behaviour, giving each a random
 * orientation; by default that is a single book with a 15-second duration. The valuable reference
 * is resolved by name on the first Execute and cached in the instance field.
 */
using BepInEx.Configuration;
using com.github.valrovia.TwitchTrolling.Helpers;
using com.github.valrovia.TwitchTrolling.MEvents.BaseEvents;
using com.github.valrovia.TwitchTrolling.Twitch.Objects;
using REPOLib.Modules;
using UnityEngine;

namespace com.github.valrovia.TwitchTrolling.MEvents.Events
{
    [MEventRegister]
    class ChompBookEvent : MEventPhysTrapDrop
    {
        public override string Name => "Chomp Book";
        public override bool EnabledByDefault => true;
        public override int DefaultBitsPrice => 233;
        public override int DefaultEventSFXVolume => 200;
        public override float DefaultDuration => 15;
        public override int DefaultSpawnCount => 1;
        public override float DefaultRadius => 3;
        public override bool DefaultGrabbable => true;

        // Events
        private PrefabRef _valuableObjectRef;

        protected override void Execute(ViewerData viewerData, PlayerAvatar targetPlayerAvatar)
        {
            // Once a lookup succeeds, the result is kept; while the result is null, the lookup is
            // repeated on every Execute.
            _valuableObjectRef ??= ValuableHelper.GetValuableByName("Valuable Wizard Chomp Book");

            base.Execute(viewerData, targetPlayerAvatar);
        }

        public override GameObject SpawnPhysObject(Vector3 position)
        {
            // Random.rotation gives the spawned book a random orientation each time.
            return Valuables.SpawnValuable(_valuableObjectRef, position, Random.rotation);
        }
    }
}
