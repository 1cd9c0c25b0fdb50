/*
 * Wraps PlayerTumble.ImpactHurtSet so that, after the original call runs, a damaging impact whose
 * caller sits under an EnemyParent records that enemy with a timestamp. The player health code
 * reads LastImpactHurtSetEnemy and DurationSinceLastImpactHurtSet to credit later tumble or
 * unattributed collider damage to that enemy if it was recorded within 5 seconds.
 */
using UnityEngine;

namespace com.github.valrovia.PlayerDamageTracker.Extensions;

internal static class PlayerTumbleExtensions
{
    private static EnemyParent s_LastImpactHurtSetEnemy;

    /// <summary>
    /// Setting LastImpactHurtSetEnemy through the property also stamps LastImpactHurtSetTime, so
    /// the player health code can require it to be at most 5 seconds old.
    /// </summary>
    public static EnemyParent LastImpactHurtSetEnemy
    {
        get => s_LastImpactHurtSetEnemy;
        private set
        {
            s_LastImpactHurtSetEnemy = value;
            LastImpactHurtSetTime = Time.realtimeSinceStartup; 
        }
    }
    public static float LastImpactHurtSetTime { get; private set; }

    /// <summary>
    /// Before any enemy is stored, this equals time since startup, but the null enemy already fails
    /// the health code's check.
    /// </summary>
    public static float DurationSinceLastImpactHurtSet => Time.realtimeSinceStartup - LastImpactHurtSetTime;

    // PlayerTumble.ImpactHurtSet()
    public static void ImpactHurtSetWithCaller(this PlayerTumble playerTumble, float _time, int _damage, object caller)
    {
        if (playerTumble == null)
        {
            return;
        }

        // Call PlayerTumble.ImpactHurtSet() method
        playerTumble.ImpactHurtSet(_time, _damage);

        // Zero or negative damage leaves the stored enemy untouched, so a harmless impact never
        // replaces an earlier attacker.
        if (_damage <= 0)
        {
            return;
        }

        if (caller is null)
        {
            return;
        }

        Logger.LogDebug($"[{nameof(PlayerTumbleExtensions)}] {nameof(ImpactHurtSetWithCaller)}() player: \"{SemiFunc.PlayerGetName(playerTumble.playerAvatar)}\", _time: {_time}, _damage: {_damage}, caller: \"{caller.GetType().FullName}\"");
        ProcessHurtCaller(caller);
    }

    private static void ProcessHurtCaller(object caller)
    {
        if (caller is null)
        {
            return;
        }

        // EnemyParent
        if (caller is Component component && component.TryGetComponentInParents(out EnemyParent enemyParent))
        {
            // A caller with no EnemyParent above it keeps the previous enemy and its time.
            LastImpactHurtSetEnemy = enemyParent;
        }
    }
}
