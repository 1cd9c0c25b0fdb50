/*
 * Rewrites calls to the player's hurt methods across the game's assembly so each call also passes
 * the object that made it. Patch scans every non-generic method with a body in PlayerHealth's
 * assembly. It keeps those whose IL calls a key of s_Replacements and attaches Transpiler to each.
 * The transpiler swaps each such call for its mapped replacement and pushes the caller just before
 * it. A method that fails to patch is logged and skipped, and TranspilersCreated counts only the
 * successes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using com.github.valrovia.PlayerDamageTracker.Extensions;
using HarmonyLib;

namespace com.github.valrovia.PlayerDamageTracker.Patches;

/// <summary>
/// Finds every game method that calls PlayerHealth.Hurt or PlayerTumble.ImpactHurtSet and rewrites
/// the call to go through HurtWithCaller / ImpactHurtSetWithCaller, passing the calling object.
/// </summary>
public static class HurtPatcher
{
    public static int TranspilersCreated { get; private set; }

    private static readonly MethodInfo s_Hurt = AccessTools.Method(typeof(PlayerHealth), nameof(PlayerHealth.Hurt));
    private static readonly MethodInfo s_ImpactHurtSet = AccessTools.Method(typeof(PlayerTumble), nameof(PlayerTumble.ImpactHurtSet));

    /// <summary>
    /// Maps each target to its replacement. A replacement must take the original stack contents
    /// (the instance, then the original arguments) followed by one extra caller value, because the
    /// transpiler adds exactly one value before the call.
    /// </summary>
    private static readonly Dictionary<MethodInfo, MethodInfo> s_Replacements = new Dictionary<MethodInfo, MethodInfo>
    {
        { s_Hurt, AccessTools.Method(typeof(PlayerHealthExtensions), nameof(PlayerHealthExtensions.HurtWithCaller)) },
        { s_ImpactHurtSet, AccessTools.Method(typeof(PlayerTumbleExtensions), nameof(PlayerTumbleExtensions.ImpactHurtSetWithCaller)) },
    };

    internal static void Patch(Harmony harmony)
    {
        var transpiler = new HarmonyMethod(AccessTools.Method(typeof(HurtPatcher), nameof(Transpiler)));

        foreach (MethodInfo method in GetCallingMethods(typeof(PlayerHealth).Assembly))
        {
            try
            {
                harmony.Patch(method, transpiler: transpiler);
                TranspilersCreated++;
                Logger.LogDebug($"[{nameof(HurtPatcher)}] Created transpiler for {method.GetFullName()}");
            }
            catch (Exception exception)
            {
                Logger.LogError($"[{nameof(HurtPatcher)}] Failed to create transpiler for {method.GetFullName()}: {exception.Message}");
            }
        }

        Logger.LogInfo($"[{nameof(HurtPatcher)}] Created {TranspilersCreated} transpilers.");
    }

    private static IEnumerable<MethodInfo> GetCallingMethods(Assembly assembly)
    {
        // DeclaredOnly keeps each method once, under the type that declares it, so inherited
        // methods are not listed again for each subclass.
        const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

        // Generic type and method definitions are left out. GetMethodBody is null for abstract and
        // extern methods, so those are skipped too.
        return AccessTools.GetTypesFromAssembly(assembly)
            .Where(type => !type.IsGenericTypeDefinition)
            .SelectMany(type => type.GetMethods(flags))
            .Where(method => method.GetMethodBody() != null && !method.IsGenericMethodDefinition && CallsTarget(method));
    }

    private static bool CallsTarget(MethodInfo method)
    {
        try
        {
            // A call to either target shows up as an instruction whose operand is that MethodInfo.
            // If the body can't be read, the method counts as not calling a target and is skipped.
            return PatchProcessor.ReadMethodBody(method).Any(instruction => instruction.Value is MethodInfo called && s_Replacements.ContainsKey(called));
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Every call to a target in the method is replaced, not only the first. All other instructions
    /// pass through unchanged.
    /// </summary>
    private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions, MethodBase original)
    {
        foreach (CodeInstruction instruction in instructions)
        {
            if (instruction.operand is MethodInfo called && s_Replacements.TryGetValue(called, out MethodInfo replacement))
            {
                // The caller goes on the stack after the original arguments: `this`, or null where
                // there is no object (a static method, or a struct's).
                bool hasObject = !original.IsStatic && !original.DeclaringType.IsValueType;
                var caller = new CodeInstruction(hasObject ? OpCodes.Ldarg_0 : OpCodes.Ldnull);
                // The original call's labels move to the pushed caller. Branches that jumped to
                // the call then run the push too, which keeps the stack balanced on every path.
                yield return caller.MoveLabelsFrom(instruction);
                // The original call or callvirt is dropped and replaced by a plain call to the
                // replacement. Any exception-block markers on it move to the new instruction.
                yield return new CodeInstruction(OpCodes.Call, replacement).MoveBlocksFrom(instruction);
                continue;
            }

            yield return instruction;
        }
    }
}
