/*
 * Makes enemies investigate the spot where the target player stood when the event fired. Execute
 * only starts a coroutine. That coroutine reads the position and the three config values once,
 * then calls the enemy director's SetInvestigate a configured number of times, spread evenly over
 * the configured duration.
 */
using BepInEx.Configuration;
using com.github.valrovia.TwitchTrolling.Helpers;
using com.github.valrovia.TwitchTrolling.MEvents.BaseEvents;
using com.github.valrovia.TwitchTrolling.Twitch.Objects;
using System.Collections;
using UnityEngine;

namespace com.github.valrovia.TwitchTrolling.MEvents.Events
{
    [MEventRegister]
    class AggroBeaconEvent : MEvent
    {
        public override string Name => "Aggro Beacon";
        public override bool EnabledByDefault => true;
        public override int DefaultBitsPrice => 133;
        public override int DefaultEventSFXVolume => 200;

        // Configs
        public ConfigEntry<float> Duration { get; private set; }
        public ConfigEntry<int> Pulses { get; private set; }
        public ConfigEntry<float> Radius { get; private set; }

        protected override void RegisterConfigs(ConfigFile configFile)
        {
            // Users can only set Duration from 1 to 30 seconds, Pulses from 1 to 100 and Radius
            // from 10 to 250. Because Pulses is at least 1, the division that computes the time
            // between pulses never divides by zero.
            Duration = ConfigHelper.Bind(ConfigSection, "Duration", 10f, "", false, new AcceptableValueRange<float>(1f, 30f));
            Pulses = ConfigHelper.Bind(ConfigSection, "Pulses", 10, "", false, new AcceptableValueRange<int>(1, 100));
            Radius = ConfigHelper.Bind(ConfigSection, "Radius", 100f, "", false, new AcceptableValueRange<float>(10f, 250f));
        }

        // Events
        protected override void Execute(ViewerData viewerData, PlayerAvatar targetPlayerAvatar)
        {
            StartCoroutine(BeaconCoroutine(targetPlayerAvatar));
        }

        private IEnumerator BeaconCoroutine(PlayerAvatar targetPlayerAvatar)
        {
            // The position is read only once, so every pulse targets where the player stood at
            // trigger time, even if they move afterwards.
            Vector3 position = targetPlayerAvatar.transform.position;
            float duration = Duration.Value;
            int pulses = Pulses.Value;
            float radius = Radius.Value;
            // With the defaults of 10 seconds and 10 pulses this gives 1 second between pulses.
            // The first pulse fires at once, and a wait also follows the last pulse, so the
            // coroutine runs for the whole duration.
            float timeBetweenPulses = duration / pulses;

            for (int i = 0; i < pulses; i++)
            {
                // If there is no enemy director, that pulse is skipped, but the loop still waits
                // and tries again on the next pulse.
                if (EnemyDirector.instance != null)
                {
                    EnemyDirector.instance.SetInvestigate(position, radius);
                }

                yield return new WaitForSeconds(timeBetweenPulses);
            }
        }

        protected override int? GetSpawnCount()
        {
            return null;
        }
    }
}
