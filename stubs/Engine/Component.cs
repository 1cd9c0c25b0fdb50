// Stand-in for Unity's Component, Behaviour, MonoBehaviour and Transform. MonoBehaviour messages
// (Awake, OnEnable, Start, Update, FixedUpdate, OnDisable, OnDestroy) are found by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public class Component : Object
{
    public GameObject gameObject { get; internal set; }

    public Transform transform => gameObject.transform;

    public override string name
    {
        get => gameObject.name;
        set => gameObject.name = value;
    }

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);

    public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

    public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);

    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
}

public class Behaviour : Component
{
    private bool _enabled = true;

    public bool enabled
    {
        get => _enabled;
        set
        {
            if (_enabled == value)
            {
                return;
            }

            _enabled = value;
            if (this is MonoBehaviour behaviour && behaviour.Awoken && gameObject.activeInHierarchy)
            {
                behaviour.Send(value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
}

public class MonoBehaviour : Behaviour
{
    private static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

    internal bool Awoken { get; private set; }
    internal bool Started { get; set; }

    internal void Send(string message)
    {
        Type type = GetType();
        if (!s_Messages.TryGetValue((type, message), out MethodInfo method))
        {
            for (Type current = type; method == null && current != null; current = current.BaseType)
            {
                method = current.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }

            s_Messages[(type, message)] = method;
        }

        if (method == null)
        {
            return;
        }

        try
        {
            object result = method.Invoke(this, null);
            if (result is IEnumerator routine)
            {
                StartCoroutine(routine);
            }
        }
        catch (TargetInvocationException exception)
        {
            Debug.LogException(exception.InnerException);
        }
    }

    // The object became active in the hierarchy, or the component was added to an active one.
    internal void Activate()
    {
        if (!Awoken)
        {
            Awoken = true;
            EngineLoop.Behaviours.Add(this);
            Send("Awake");
        }

        if (enabled && !IsDestroyed)
        {
            Send("OnEnable");
        }
    }

    internal void Deactivate(bool destroying)
    {
        if (Awoken && enabled && gameObject.activeInHierarchy)
        {
            Send("OnDisable");
        }

        EngineLoop.StopCoroutines(this);
        if (destroying)
        {
            if (Awoken)
            {
                Send("OnDestroy");
            }

            EngineLoop.Behaviours.Remove(this);
        }
    }

    public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);

    public void StopCoroutine(Coroutine routine) => EngineLoop.StopCoroutine(routine);
}

public class Transform : Component, IEnumerable
{
    internal readonly List<Transform> Children = new List<Transform>();

    public Transform parent { get; private set; }

    public Transform root => parent == null ? this : parent.root;

    public Vector3 localPosition { get; set; }

    public Quaternion rotation { get; set; }

    public Vector3 eulerAngles => rotation.eulerAngles;

    public void SetLocalPositionAndRotation(Vector3 localPosition, Quaternion localRotation)
    {
        this.localPosition = localPosition;
        // This stub keeps a single rotation, so the local rotation given here is also read back as
        // the world rotation; in Unity the parent's rotation is applied to it.
        rotation = localRotation;
    }

    public void SetAsLastSibling()
    {
        // With no parent this does nothing here, while Unity moves a root object to the end of its
        // scene's root objects.
        parent?.Children.Remove(this);
        parent?.Children.Add(this);
    }

    public Vector3 position
    {
        // Only positions add up here; Unity also applies the parents' rotation and scale, so a
        // child of a rotated or scaled parent sits elsewhere there.
        get => parent == null ? localPosition : parent.position + localPosition;
        set => localPosition = parent == null ? value : value - parent.position;
    }

    public int childCount => Children.Count;

    public Transform GetChild(int index) => Children[index];

    public IEnumerator GetEnumerator() => Children.ToArray().GetEnumerator();

    public void SetParent(Transform newParent, bool worldPositionStays = true) => SetParentInternal(newParent, worldPositionStays);

    internal void SetParentInternal(Transform newParent, bool worldPositionStays = false)
    {
        Vector3 worldPosition = position;
        parent?.Children.Remove(this);
        parent = newParent;
        newParent?.Children.Add(this);
        if (worldPositionStays)
        {
            position = worldPosition;
        }
    }

    public Transform Find(string path)
    {
        Transform current = this;
        foreach (string part in path.Split('/'))
        {
            current = current.Children.Find(child => child.name == part);
            if (current == null)
            {
                return null;
            }
        }

        return current;
    }
}
