/*
 * A Harmony prefix on the popup page's Awake adds the lifetime component to every popup page
 * object, which is how REPOPopupPageLifetime.Instances gets filled.
 */
using MenuLib.MonoBehaviors;
using HarmonyLib;
using com.github.valrovia.TwitchTrolling.Dependencies.MenuLibMod.MonoBehaviours;

namespace com.github.valrovia.TwitchTrolling.Dependencies.MenuLibMod.Patches
{
    [HarmonyPatch(typeof(REPOPopupPage))]
    internal static class REPOPopupPage_Patches
    {
        [HarmonyPatch("Awake")]
        [HarmonyPrefix]
        private static void Awake_Patch(REPOPopupPage __instance)
        {
            __instance.gameObject.AddComponent<REPOPopupPageLifetime>();
        }
    }
}
