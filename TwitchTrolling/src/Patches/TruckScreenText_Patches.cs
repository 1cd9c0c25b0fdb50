using HarmonyLib;
using UnityEngine;

namespace com.github.valrovia.TwitchTrolling.Patches
{
    [HarmonyPatch(typeof(TruckScreenText))]
    internal static class TruckScreenText_Patches
    {
        /// <summary>
        /// The plugin's props come into the truck when it starts.
        /// </summary>
        [HarmonyPatch("Start")]
        [HarmonyPostfix]
        private static void Start_Postfix()
        {
            if (Assets.TruckPropsPrefab != null)
            {
                Object.Instantiate(Assets.TruckPropsPrefab);
            }
        }
    }
}
