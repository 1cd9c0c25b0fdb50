/*
 * Extends the physics object drop for items, deciding after spawn whether the item keeps its equip
 * and toggle behaviour.
 */
using BepInEx.Configuration;
using System.Collections;
using UnityEngine;
using com.github.valrovia.TwitchTrolling.Helpers;

namespace com.github.valrovia.TwitchTrolling.MEvents.BaseEvents
{
    public abstract class MEventPhysItemDrop : MEventPhysObjectDrop
    {
        public ConfigEntry<bool> Equippable { get; private set; }

        public abstract bool DefaultEquippable { get; }

        protected bool Toggleable = false;

        protected override void RegisterConfigs(ConfigFile configFile)
        {
            base.RegisterConfigs(configFile);

            Equippable = ConfigHelper.Bind(ConfigSection, "Equippable", DefaultEquippable);
        }

        internal override IEnumerator SetPropertiesCoroutine(PhysGrabObject physGrabObject)
        {
            // Runs the base grab setup first, including its one-frame wait.
            yield return base.SetPropertiesCoroutine(physGrabObject);

            var toggleable = Toggleable;

            // Equippable items stay toggleable; otherwise the ItemEquippable component is removed.
            // ItemToggle is disabled unless Equippable is on or the Toggleable field is true.
            if (Equippable.Value)
            {
                toggleable = true;
            }
            else
            {
                if (physGrabObject.TryGetComponent(out ItemEquippable itemEquippable))
                {
                    Object.Destroy(itemEquippable);
                }
            }

            if (!toggleable && physGrabObject.TryGetComponent(out ItemToggle itemToggle))
            {
                itemToggle.enabled = false;
            }
        }
    }
}
