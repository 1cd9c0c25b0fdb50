/*
 * Drops animal crate valuables using the shared phys-trap drop behaviour from the base class. Once
 * the base per-object coroutine has finished, the crate's own trap is activated. The valuable
 * reference is looked up by name on the first Execute and reused on later runs.
 */
using BepInEx.Configuration;
using com.github.valrovia.TwitchTrolling.Helpers;
using com.github.valrovia.TwitchTrolling.MEvents.BaseEvents;
using com.github.valrovia.TwitchTrolling.Twitch.Objects;
using REPOLib.Modules;
using System.Collections;
using UnityEngine;

namespace com.github.valrovia.TwitchTrolling.MEvents.Events
{
    [MEventRegister]
    class AnimalCrateEvent : MEventPhysTrapDrop
    {
        public override string Name => "Animal Crate";
        public override bool EnabledByDefault => true;
        public override int DefaultBitsPrice => 257;
        public override int DefaultEventSFXVolume => 200;
        public override float DefaultDuration => 30;
        public override int DefaultSpawnCount => 3;
        public override float DefaultRadius => 3;
        public override bool DefaultGrabbable => true;

        // Events
        private PrefabRef _valuableObjectRef;

        protected override void Execute(ViewerData viewerData, PlayerAvatar targetPlayerAvatar)
        {
            // The lookup runs only while the field is still null, so a successful result is
            // cached. It is resolved before base.Execute runs, which leaves SpawnPhysObject a
            // reference to spawn from.
            _valuableObjectRef ??= ValuableHelper.GetValuableByName("Valuable Manor Animal Crate");
            
            base.Execute(viewerData, targetPlayerAvatar);
        }

        public override GameObject SpawnPhysObject(Vector3 position)
        {
            // The drop point is shifted 2.239 up and 1.214 along world Z, and the 180-degree X
            // rotation spawns the crate upside down.
            position += new Vector3(0, 2.239f, 1.214f);
            Quaternion rotation = Quaternion.Euler(180, 0, 0);

            return Valuables.SpawnValuable(_valuableObjectRef, position, rotation);
        }

        protected override IEnumerator PhysObjectCoroutine(PhysGrabObject physGrabObject)
        {
            // The trap is activated only after the base coroutine has completed. An object without
            // an AnimalCrateTrap component ends the coroutine without activating anything.
            yield return base.PhysObjectCoroutine(physGrabObject);

            if (!physGrabObject.TryGetComponent(out AnimalCrateTrap animalCrateTrap))
            {
                yield break;
            }

            animalCrateTrap.TrapActivate();
        }
    }
}
