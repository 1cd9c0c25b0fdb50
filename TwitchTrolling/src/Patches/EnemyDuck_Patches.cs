using System.Collections.Generic;
using HarmonyLib;

namespace com.github.valrovia.TwitchTrolling.Patches
{
    [HarmonyPatch(typeof(EnemyDuck))]
    internal static class EnemyDuck_Patches
    {
        /// <summary>
        /// A listed duck skips the aggro that its next stun would start, and leaves the list.
        /// </summary>
        public static readonly List<EnemyDuck> DucksToBypassStunAggroOnce = [];

        [HarmonyPatch("OnStunnedStart")]
        [HarmonyPrefix]
        private static bool OnStunnedStart_Prefix(EnemyDuck __instance)
        {
            return !DucksToBypassStunAggroOnce.Remove(__instance);
        }
    }
}
