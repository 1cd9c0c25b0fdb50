/*
 * Static event hub for damage to the local player, split by source: an enemy, a grabbable physics
 * object, explosion metadata, or the raw HurtCollider. Other assemblies can subscribe to the
 * public events, but only code in this assembly can raise them, through the internal Invoke
 * wrappers.
 */
using System;
using com.github.valrovia.MetadataUtils.Objects;

namespace com.github.valrovia.PlayerDamageTracker.Modules;

/// <summary>
/// What hurt or killed the local player. A kill raises the damaged event first, then the killed one.
/// </summary>
public static class Events
{
    public static event Action<EnemyParent> OnDamagedByEnemy;
    public static event Action<EnemyParent> OnKilledByEnemy;
    public static event Action<PhysGrabObject> OnDamagedByPhysGrabObject;
    public static event Action<PhysGrabObject> OnKilledByPhysGrabObject;
    /// <summary>
    /// The explosion events carry the explosion collider's metadata rather than a component. That
    /// metadata holds the exploding object's metadata plus the explosion flag.
    /// </summary>
    public static event Action<Metadata> OnDamagedByExplosion;
    public static event Action<Metadata> OnKilledByExplosion;
    public static event Action<HurtCollider> OnDamagedByOther;
    public static event Action<HurtCollider> OnKilledByOther;

    /// <summary>
    /// With no subscribers the ?. makes raising a no-op. A subscriber that throws stops the later
    /// subscribers, and the exception reaches the code that raised the event.
    /// </summary>
    internal static void InvokeOnDamagedByEnemy(EnemyParent enemyParent) => OnDamagedByEnemy?.Invoke(enemyParent);
    internal static void InvokeOnKilledByEnemy(EnemyParent enemyParent) => OnKilledByEnemy?.Invoke(enemyParent);
    internal static void InvokeOnDamagedByPhysGrabObject(PhysGrabObject physGrabObject) => OnDamagedByPhysGrabObject?.Invoke(physGrabObject);
    internal static void InvokeOnKilledByPhysGrabObject(PhysGrabObject physGrabObject) => OnKilledByPhysGrabObject?.Invoke(physGrabObject);
    internal static void InvokeOnDamagedByExplosion(Metadata metadata) => OnDamagedByExplosion?.Invoke(metadata);
    internal static void InvokeOnKilledByExplosion(Metadata metadata) => OnKilledByExplosion?.Invoke(metadata);
    internal static void InvokeOnDamagedByOther(HurtCollider hurtCollider) => OnDamagedByOther?.Invoke(hurtCollider);
    internal static void InvokeOnKilledByOther(HurtCollider hurtCollider) => OnKilledByOther?.Invoke(hurtCollider);
}
