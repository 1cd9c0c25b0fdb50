/*
 * Finds what a HurtCollider belongs to. It can be the EnemyParent or PhysGrabObject on the
 * collider's own object or any ancestor. It can also be the explosion metadata that the
 * ParticleScriptExplosion.Spawn postfix marks with ExplosionKey.
 */
using com.github.valrovia.MetadataUtils.Extensions;
using com.github.valrovia.MetadataUtils.Objects;

namespace com.github.valrovia.PlayerDamageTracker.Extensions;

internal static class HurtColliderExtensions
{
    /// <summary>
    /// The metadata key that the explosion patch sets on an explosion's HurtCollider.
    /// </summary>
    public const string ExplosionKey = MyPluginInfo.PLUGIN_GUID + ".Explosion";

    public static bool TryGetEnemyParent(this HurtCollider hurtCollider, out EnemyParent enemyParent)
    {
        return hurtCollider.TryGetComponentInParents(out enemyParent);
    }

    public static bool TryGetPhysGrabObject(this HurtCollider hurtCollider, out PhysGrabObject physGrabObject)
    {
        return hurtCollider.TryGetComponentInParents(out physGrabObject);
    }

    /// <summary>
    /// True only when the collider has metadata and its ExplosionKey flag reads true, so a collider
    /// that has metadata but no flag returns false.
    /// </summary>
    public static bool TryGetExplosionMetadata(this HurtCollider hurtCollider, out Metadata metadata)
    {
        return hurtCollider.TryGetMetadata(out metadata) && metadata.Get<bool>(ExplosionKey);
    }
}
