/*
 * Overrides the local player's gravity for a while. The prefix saves CustomGravity into Harmony's
 * __state and writes the override while the end time is still ahead. The postfix writes the saved
 * value back, so the override exists only while the original FixedUpdate runs.
 */
using System;
using HarmonyLib;
using UnityEngine;

namespace com.github.valrovia.TwitchTrolling.Patches
{
    [HarmonyPatch(typeof(PlayerController))]
    internal static class PlayerController_Patches
    {
        private static float _overrideGravity;
        /// <summary>
        /// Starting at float.MinValue means no override is active before the first OverrideGravity
        /// call.
        /// </summary>
        private static float _overrideGravityEndTime = float.MinValue;

        /// <summary>
        /// The local player's gravity is replaced until the duration has passed; a later call
        /// replaces an earlier one.
        /// </summary>
        public static void OverrideGravity(float gravity, TimeSpan duration)
        {
            _overrideGravity = gravity;
            // For example, at Time.time 100 a 5-second duration ends at 105. Time.time is scaled
            // game time.
            _overrideGravityEndTime = Time.time + (float)duration.TotalSeconds;
        }

        [HarmonyPatch("FixedUpdate")]
        [HarmonyPrefix]
        private static void FixedUpdate_Prefix(PlayerController __instance, out float __state)
        {
            // The value is saved even when no override applies, so the postfix restore is harmless
            // in that case.
            __state = __instance.CustomGravity;

            if (Time.time < _overrideGravityEndTime)
            {
                __instance.CustomGravity = _overrideGravity;
            }
        }

        [HarmonyPatch("FixedUpdate")]
        [HarmonyPostfix]
        private static void FixedUpdate_Postfix(PlayerController __instance, float __state)
        {
            // Any change made to CustomGravity during FixedUpdate, including the override, is
            // discarded here.
            __instance.CustomGravity = __state;
        }
    }
}
