// Stand-in for Unity's player loop: one simulated clock that advances only through Step(dt), which
// runs FixedUpdate, Start, Update, coroutines and the end-of-frame destroys, as Unity orders them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public static class EngineLoop
{
    internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
    private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
    private static readonly List<(Object target, float at)> s_Destroys = new List<(Object, float)>();
    private static float s_FixedAccumulator;

    /// <summary>
    /// Advances the clock by dt seconds and runs one frame.
    /// </summary>
    public static void Step(float dt)
    {
        Time.Advance(dt);
        StartNewBehaviours();
        s_FixedAccumulator += dt;
        // No cap limits the fixed steps in a long frame here; Unity bounds them through
        // Time.maximumDeltaTime.
        while (s_FixedAccumulator >= Time.fixedDeltaTime)
        {
            s_FixedAccumulator -= Time.fixedDeltaTime;
            // Time.time still reads the frame's time during these steps here; in Unity it reads
            // Time.fixedTime inside FixedUpdate.
            ForEachActive(behaviour => behaviour.Send("FixedUpdate"));
            foreach (Rigidbody body in GameObject.All.Where(gameObject => gameObject.activeInHierarchy).SelectMany(gameObject => gameObject.GetComponents<Rigidbody>()).ToList())
            {
                body.Integrate(Time.fixedDeltaTime);
            }

            RunCoroutines(fixedPhase: true);
        }

        StartNewBehaviours();
        ForEachActive(behaviour => behaviour.Send("Update"));
        // A coroutine started during this frame's Update that yields null runs on again in this
        // pass here; Unity resumes it only after the next frame's Update.
        RunCoroutines(fixedPhase: false);

        foreach (var destroy in s_Destroys.Where(entry => entry.at <= Time.time).ToList())
        {
            s_Destroys.Remove(destroy);
            Object.DestroyNow(destroy.target);
        }
    }

    /// <summary>
    /// Steps in frames of at most 1/50 s until the given time has passed.
    /// </summary>
    public static void Run(float seconds)
    {
        for (; seconds > 0f; seconds -= 0.02f)
        {
            Step(Math.Min(0.02f, seconds));
        }
    }

    // Start runs once, before a behaviour's first FixedUpdate or Update.
    private static void StartNewBehaviours()
    {
        ForEachActive(behaviour =>
        {
            if (!behaviour.Started)
            {
                behaviour.Started = true;
                behaviour.Send("Start");
            }
        });
    }

    internal static void ScheduleDestroy(Object target, float at) => s_Destroys.Add((target, at));

    private static void ForEachActive(Action<MonoBehaviour> action)
    {
        foreach (MonoBehaviour behaviour in Behaviours.ToList())
        {
            if (behaviour && behaviour.isActiveAndEnabled)
            {
                action(behaviour);
            }
        }
    }

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
    {
        var coroutine = new Coroutine(owner, routine);
        s_Coroutines.Add(coroutine);
        Advance(coroutine);
        return coroutine;
    }

    internal static void StopCoroutine(Coroutine coroutine)
    {
        if (coroutine != null)
        {
            coroutine.Done = true;
            s_Coroutines.Remove(coroutine);
        }
    }

    internal static void StopCoroutines(MonoBehaviour owner)
    {
        s_Coroutines.Where(coroutine => coroutine.Owner == (object)owner).ToList().ForEach(StopCoroutine);
    }

    private static void RunCoroutines(bool fixedPhase)
    {
        foreach (Coroutine coroutine in s_Coroutines.ToList())
        {
            if (!coroutine.Done && IsReady(coroutine.Waiting, coroutine.ResumeAt, fixedPhase))
            {
                Advance(coroutine);
            }
        }
    }

    private static bool IsReady(object waiting, float resumeAt, bool fixedPhase)
    {
        return waiting switch
        {
            WaitForFixedUpdate => fixedPhase,
            _ when fixedPhase => false,
            WaitForSeconds => Time.time >= resumeAt,
            Coroutine other => other.Done,
            AsyncOperation operation => operation.isDone,
            _ => true,
        };
    }

    private static void Advance(Coroutine coroutine)
    {
        while (coroutine.Stack.Count > 0)
        {
            IEnumerator top = coroutine.Stack.Peek();
            try
            {
                if (!top.MoveNext())
                {
                    coroutine.Stack.Pop();
                    continue;
                }
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                break;
            }

            if (top.Current is IEnumerator nested)
            {
                coroutine.Stack.Push(nested);
                continue;
            }

            coroutine.Waiting = top.Current;
            if (top.Current is WaitForSeconds wait)
            {
                coroutine.ResumeAt = Time.time + wait.Seconds;
            }

            return;
        }

        StopCoroutine(coroutine);
    }
}

public static class Time
{
    public static float time { get; private set; }
    public static float deltaTime { get; private set; }
    /// <summary>
    /// Here this is the simulated clock, frozen between steps; in Unity it is real elapsed time.
    /// </summary>
    public static float realtimeSinceStartup => time;
    public static float fixedDeltaTime { get; set; } = 0.02f;

    internal static void Advance(float dt)
    {
        deltaTime = dt;
        time += dt;
    }
}

public class YieldInstruction
{
}

public sealed class Coroutine : YieldInstruction
{
    internal readonly MonoBehaviour Owner;
    internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
    internal object Waiting;
    internal float ResumeAt;
    internal bool Done;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine)
    {
        Owner = owner;
        Stack.Push(routine);
    }
}

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float Seconds;

    public WaitForSeconds(float seconds) => Seconds = seconds;
}

public sealed class WaitForFixedUpdate : YieldInstruction
{
}

public abstract class AsyncOperation : YieldInstruction
{
    public abstract bool isDone { get; }
}

public static class Debug
{
    public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
}
