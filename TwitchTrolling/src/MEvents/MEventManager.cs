/*
 * Keeps the registry of bits-triggered events and answers queries against it. Initialize scans
 * every loaded type for concrete MEvent subclasses marked with MEventRegister, creates one
 * instance of each, and passes it to RegisterEvent. RegisterEvent binds the event's config and
 * adds it to Events. Queries pick events by bits price, or at random among the enabled ones. Sound
 * effects come from the loaded SFX list asset. GetEffectsPayload turns the registry into a list
 * led by a random-event entry.
 */
using System.Collections.Generic;
using System.Linq;
using com.github.valrovia.TwitchTrolling.Extensions;
using com.github.valrovia.TwitchTrolling.Managers;
using com.github.valrovia.TwitchTrolling.MEvents.BaseEvents;
using com.github.valrovia.TwitchTrolling.Website.Objects;
using UnityEngine;
using System;
using BepInEx.Configuration;
using HarmonyLib;

namespace com.github.valrovia.TwitchTrolling.MEvents
{
    public static class MEventManager
    {
        /// <summary>
        /// Events are only ever added to this list, never removed, and every query reads from it.
        /// </summary>
        public static readonly List<MEvent> Events = [];

        /// <summary>
        /// Whether the MEvents are enabled. (Bits for event feature)
        /// </summary>
        public static bool Enabled => ConfigManager.Event_Enabled.Value;

        /// <summary>
        /// List of enabled events.
        /// </summary>
        public static List<MEvent> EnabledEvents => [.. Events.Where(x => x.Enabled.Value)];

        /// <summary>
        /// The mod's main configuration file.
        /// </summary>
        public static ConfigFile ConfigFile => ConfigManager.ConfigFile;

        internal static void Initialize()
        {
            // Abstract classes and types without the attribute are skipped, so a subclass is
            // registered only when it carries MEventRegister itself.
            var types = AccessTools.AllTypes().Where(type =>
                type.IsClass &&
                !type.IsAbstract &&
                type.IsSubclassOf(typeof(MEvent)) &&
                type.HasCustomAttribute<MEventRegisterAttribute>());

            foreach (var type in types)
            {
                // Each registered type needs a parameterless constructor for
                // Activator.CreateInstance to build it.
                if (Activator.CreateInstance(type) is not MEvent mEvent)
                {
                    continue;
                }

                RegisterEvent(mEvent);
            }
        }

        public static void RegisterEvent(MEvent mEvent)
        {
            if (mEvent == null)
            {
                Logger.LogError($"MEventManager: Failed to register event. MEvent is null.");
                return;
            }

            if (Events.Contains(mEvent))
            {
                Logger.LogError($"MEventManager: Failed to register event \"{mEvent.Name}\". There is already an event registered with the same name.");
                return;
            }

            // The event's config entries are bound before it joins Events, so any query that finds
            // the event can read its Enabled and BitsPrice values.
            mEvent.InitializeInternal(ConfigFile);
            Events.Add(mEvent);

            Logger.LogInfo($"MEventManager: Registered event \"{mEvent.Name}\"", true);
        }

        public static bool HasEvents()
        {
            return EnabledEvents.Count > 0;
        }

        public static bool TryGetEvents(int bitsPrice, out List<MEvent> mEvents)
        {
            // The filter runs over every registered event, not only EnabledEvents; each event's
            // IsMatch alone decides whether it qualifies for the price.
            mEvents = Events.Where(x => x.IsMatch(bitsPrice)).ToList();

            return mEvents.Count > 0;
        }

        public static bool TryGetEvent(int bitsPrice, out MEvent mEvent)
        {
            if (!TryGetEvents(bitsPrice, out var list))
            {
                mEvent = null;
                return false;
            }

            // The integer Random.Range excludes its upper bound, so when several events match the
            // same price, each has an equal chance of being picked.
            mEvent = list[UnityEngine.Random.Range(0, list.Count)];
            return true;
        }

        public static bool TryGetRandomEvent(out MEvent mEvent)
        {
            if (EnabledEvents.Count == 0)
            {
                mEvent = null;
                return false;
            }

            // The count check and the pick each build a fresh EnabledEvents list, and the pick
            // chooses uniformly among enabled events.
            mEvent = EnabledEvents[UnityEngine.Random.Range(0, EnabledEvents.Count)];
            return mEvent != null;
        }

        public static MEventSFX GetEventSFX(string eventName)
        {
            // Returns null when the SFX list asset is not loaded or when no entry's name matches,
            // ignoring case.
            return Assets.MEventSFXList?.GetEventSFX(eventName);
        }

        public static bool TryGetEventSFX(string eventName, out MEventSFX eventSFX)
        {
            eventSFX = GetEventSFX(eventName);
            return eventSFX != null;
        }

        public static List<EffectPayload> GetEffectsPayload()
        {
            List<EffectPayload> effectsPayload = new List<EffectPayload>();

            // This entry always comes first, and its enabled flag and price come from the global
            // config rather than from any MEvent.
            EffectPayload randomEventEffectPayload = new EffectPayload()
            {
                Type = EffectType.Event,
                Name = "Random Event",
                IsEnabled = ConfigManager.Event_EnableBitsForRandomEvent.Value,
                BitPrice = ConfigManager.Event_BitsForRandomEvent.Value
            };
            effectsPayload.Add(randomEventEffectPayload);

            foreach (var mEvent in Events)
            {
                effectsPayload.Add(mEvent.GetEffectPayload());
            }

            return effectsPayload;
        }
    }
}
