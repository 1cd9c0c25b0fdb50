using com.github.valrovia.MetadataUtils.Extensions;
using com.github.valrovia.MetadataUtils.Objects;
using com.github.valrovia.PlayerDamageTracker.Extensions;
using HarmonyLib;

namespace com.github.valrovia.PlayerDamageTracker.Patches;

[HarmonyPatch(typeof(ParticleScriptExplosion))]
internal static class ParticleScriptExplosion_Patches
{
    /// <summary>
    /// The explosion's HurtCollider shares the metadata of the object that exploded, marked as an
    /// explosion, so a hurt by it can be traced back to that object.
    /// </summary>
    [HarmonyPatch(nameof(ParticleScriptExplosion.Spawn))]
    [HarmonyPostfix]
    private static void SpawnPatch(ParticleScriptExplosion __instance, ParticlePrefabExplosion __result)
    {
        if (__result == null || __result.HurtCollider == null)
        {
            return;
        }

        Metadata metadata = __result.HurtCollider.GetOrCreateMetadata();
        metadata.Set(__instance.GetOrCreateMetadata());
        metadata.Set(HurtColliderExtensions.ExplosionKey, true);
    }
}
