// Stand-in for Unity's Application and ScriptableObject.
using System;

namespace UnityEngine;

public static class Application
{
    public static event Action quitting;

    public static void Quit() => quitting?.Invoke();
}

public class ScriptableObject : Object
{
}

public class Camera : Behaviour
{
}
