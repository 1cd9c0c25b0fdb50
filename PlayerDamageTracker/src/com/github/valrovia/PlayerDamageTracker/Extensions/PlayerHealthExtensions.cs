/*
 * Applies damage to a player and attributes it to a source, raising damaged and killed events.
 * HurtWithCaller calls Hurt, then passes a non-heal, non-null caller to ProcessHurtCaller, which
 * branches on the caller's type. Hurt colliders resolve to an enemy, a grabbed physics object or
 * explosion metadata. Tumble hits and unresolved colliders fall back to the tumble impact enemy or
 * the previous caller, if either is within 5 seconds. The static LastDamageCaller and its
 * timestamp carry state between calls, and killed events fire when PlayerAvatar.instance.deadSet
 * is true after Hurt.
 */
using com.github.valrovia.MetadataUtils.Objects;
using com.github.valrovia.PlayerDamageTracker.Modules;
using UnityEngine;

namespace com.github.valrovia.PlayerDamageTracker.Extensions;

internal static class PlayerHealthExtensions
{
    private static object s_LastDamageCaller;

    public static object LastDamageCaller
    {
        get => s_LastDamageCaller;
        // Each assignment, even of the same object, restamps LastDamageTime. For example, a caller
        // set at 100.0s and read at 103.5s gives DurationSinceLastDamage 3.5, inside the 5-second
        // window.
        internal set
        {
            s_LastDamageCaller = value;
            LastDamageTime = Time.realtimeSinceStartup;
        }
    }
    public static float LastDamageTime { get; private set; }

    public static float DurationSinceLastDamage => Time.realtimeSinceStartup - LastDamageTime;

    /// <summary>
    /// A null playerHealth returns before Hurt. Heal damage or a null caller still applies damage
    /// but skips attribution and leaves LastDamageCaller unchanged.
    /// </summary>
    public static void HurtWithCaller(this PlayerHealth playerHealth, int damage, bool savingGrace, int enemyIndex, bool hurtByHeal, object caller)
    {
        if (playerHealth == null)
        {
            return;
        }

        // Call PlayerHealth.Hurt() method
        playerHealth.Hurt(damage, savingGrace, enemyIndex, hurtByHeal);

        if (hurtByHeal)
        {
            return;
        }

        if (caller is null)
        {
            return;
        }

        Logger.LogDebug($"[{nameof(PlayerHealthExtensions)}] {nameof(HurtWithCaller)}() player: \"{SemiFunc.PlayerGetName(playerHealth.playerAvatar)}\", damage: {damage}, savingGrace: {savingGrace}, enemyIndex: {enemyIndex}, caller: \"{caller.GetType().FullName}\"");
        ProcessHurtCaller(caller);
    }

    private static void ProcessHurtCaller(object caller)
    {
        if (caller is null)
        {
            return;
        }

        // HurtCollider
        if (caller is HurtCollider hurtCollider)
        {
            // The caller is recorded after processing, so the collider's fallback still sees the
            // previous caller rather than this one.
            ProcessHurtCaller_HurtCollider(hurtCollider);
            LastDamageCaller = caller;
            return;
        }

        // PlayerTumble
        if (caller is PlayerTumble)
        {
            // A tumble hit is credited to the enemy that last set an impact within 5 seconds, else
            // to a recent earlier caller, so one hit raises the damaged event once.
            if (PlayerTumbleExtensions.LastImpactHurtSetEnemy != null && PlayerTumbleExtensions.DurationSinceLastImpactHurtSet <= 5f)
            {
                ProcessHurtCaller_Enemy(PlayerTumbleExtensions.LastImpactHurtSetEnemy);
            }
            else if (LastDamageCaller is not PlayerTumble && DurationSinceLastDamage <= 5f)
            {
                // The recursive call reassigns LastDamageCaller to the old caller, so the
                // assignment below must follow it to leave the tumble recorded.
                ProcessHurtCaller(LastDamageCaller);
            }

            LastDamageCaller = caller;
            return;
        }

        // EnemyParent
        if (caller is Component component && component.TryGetComponentInParents(out EnemyParent enemyParent))
        {
            ProcessHurtCaller_Enemy(enemyParent);
            LastDamageCaller = caller;
            return;
        }

        // Unidentified callers are still recorded, so a later fallback that re-dispatches one
        // reaches this branch again and only logs.
        LastDamageCaller = caller;
        Logger.LogDebug($"[{nameof(PlayerHealthExtensions)}] ProcessHurtCaller() Failed to identify caller.");  
    }

    private static void ProcessHurtCaller_HurtCollider(HurtCollider hurtCollider)
    {
        // Read after Hurt has run, so it reflects whether this hit left the local avatar dead.
        bool playerWasKilled = PlayerAvatar.instance.deadSet;

        // HurtCollider.enemyParent
        if (HurtColliderExtensions.TryGetEnemyParent(hurtCollider, out var enemyParent))
        {
            Logger.LogDebug($"[{nameof(PlayerHealthExtensions)}] ProcessHurtCaller_HurtCollider() You were damaged by an enemy! \"{enemyParent.enemyName}\"");
            Events.InvokeOnDamagedByEnemy(enemyParent);

            if (playerWasKilled)
            {
                Events.InvokeOnKilledByEnemy(enemyParent);
            }
            return;
        }

        // HurtCollider.physGrabObject
        if (HurtColliderExtensions.TryGetPhysGrabObject(hurtCollider, out var physGrabObject))
        {
            Logger.LogDebug($"[{nameof(PlayerHealthExtensions)}] ProcessHurtCaller_HurtCollider() You were damaged by a PhysGrabObject! \"{physGrabObject.name}\"");
            Events.InvokeOnDamagedByPhysGrabObject(physGrabObject);

            if (playerWasKilled)
            {
                Events.InvokeOnKilledByPhysGrabObject(physGrabObject);
            }
            return;
        }

        // ExplosionMetadata
        if (HurtColliderExtensions.TryGetExplosionMetadata(hurtCollider, out Metadata explosionMetadata))
        {
            Logger.LogDebug($"[{nameof(PlayerHealthExtensions)}] ProcessHurtCaller_HurtCollider() You were damaged by an explosion!");
            Events.InvokeOnDamagedByExplosion(explosionMetadata);

            if (playerWasKilled)
            {
                Events.InvokeOnKilledByExplosion(explosionMetadata);
            }
            return;
        }
 
        // Fallback candidates: a previous caller that is neither a collider nor a tumble, and a
        // tumble impact enemy, each valid only within 5 seconds. Excluding colliders and tumbles
        // stops the fallback from re-entering itself.
        bool lastDamageCallerExists = LastDamageCaller is not null and not HurtCollider and not PlayerTumble && DurationSinceLastDamage <= 5f;
        var lastImpactHurtSetEnemy = PlayerTumbleExtensions.LastImpactHurtSetEnemy;
        float durationSinceLastImpactHurtSet = PlayerTumbleExtensions.DurationSinceLastImpactHurtSet;
        bool lastImpactHurtSetEnemyExists = lastImpactHurtSetEnemy != null && durationSinceLastImpactHurtSet <= 5f;

        if (lastDamageCallerExists && lastImpactHurtSetEnemyExists)
        {
            // When both candidates exist, the more recent one wins. For example, a last damage
            // 1.2s ago beats an impact 3.0s ago, so the previous caller is re-dispatched.
            if (DurationSinceLastDamage < durationSinceLastImpactHurtSet)
            {
                ProcessHurtCaller(LastDamageCaller);
            }
            else
            {
                ProcessHurtCaller_Enemy(PlayerTumbleExtensions.LastImpactHurtSetEnemy);
            }

            return;
        }

        if (lastDamageCallerExists)
        {
            ProcessHurtCaller(LastDamageCaller);
            return;
        }

        if (lastImpactHurtSetEnemyExists)
        {
            ProcessHurtCaller_Enemy(PlayerTumbleExtensions.LastImpactHurtSetEnemy);
            return;
        }

        // Reached only when no source and no fallback applies.
        Logger.LogDebug($"[{nameof(PlayerHealthExtensions)}] ProcessHurtCaller_HurtCollider() You were damaged by something else. \"{hurtCollider.transform.GetHierarchyPath()}\"");
        Events.InvokeOnDamagedByOther(hurtCollider);

        if (playerWasKilled)
        {
            Events.InvokeOnKilledByOther(hurtCollider);
        }
    }

    /// <summary>
    /// A null enemy returns without raising any event.
    /// </summary>
    private static void ProcessHurtCaller_Enemy(EnemyParent enemyParent)
    {
        if (enemyParent == null)
        {
            return;
        }

        bool playerWasKilled = PlayerAvatar.instance.deadSet;

        Logger.LogDebug($"[{nameof(PlayerHealthExtensions)}] ProcessHurtCaller_Enemy() You were damaged by an enemy! \"{enemyParent.enemyName}\"");
        Events.InvokeOnDamagedByEnemy(enemyParent);

        if (playerWasKilled)
        {
            Events.InvokeOnKilledByEnemy(enemyParent);
        }
    }
}
