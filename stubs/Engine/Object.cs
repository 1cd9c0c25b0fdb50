// Stand-in for Unity's UnityEngine.Object: Unity's null rule, Destroy at the end of the frame,
// DontDestroyOnLoad.
using System.Linq;

namespace UnityEngine;

public partial class Object
{
    private static int s_NextInstanceId = 1;
    private readonly int _instanceId = s_NextInstanceId++;
    private string _name = "";

    internal bool IsDestroyed { get; set; }

    public virtual string name
    {
        get => _name;
        set => _name = value;
    }

    public HideFlags hideFlags { get; set; }

    public override string ToString() => $"{name} ({GetType().Name})";

    private static bool IsNull(Object obj) => obj is null || obj.IsDestroyed;

    // Unity's rule: a destroyed object compares equal to null.
    public static bool operator ==(Object a, Object b)
    {
        if (IsNull(a) || IsNull(b))
        {
            return IsNull(a) && IsNull(b);
        }

        return ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) => !(a == b);

    public static implicit operator bool(Object obj) => !IsNull(obj);

    /// <summary>
    /// Equals compares references only, so a destroyed object is not Equal to null here, unlike
    /// Unity, whose Equals follows the same rule as ==.
    /// </summary>
    public override bool Equals(object other) => ReferenceEquals(this, other);

    public override int GetHashCode() => _instanceId;

    public static void Destroy(Object obj, float t = 0f)
    {
        if (!IsNull(obj))
        {
            EngineLoop.ScheduleDestroy(obj, Time.time + t);
        }
    }

    public static void DontDestroyOnLoad(Object target)
    {
        GameObject gameObject = target is Component component ? component.gameObject : target as GameObject;
        if (gameObject != null)
        {
            gameObject.transform.root.gameObject.Scene = SceneManagement.SceneManager.DontDestroyOnLoadScene;
        }
    }

    internal static void DestroyNow(Object obj)
    {
        if (IsNull(obj))
        {
            return;
        }

        if (obj is GameObject gameObject)
        {
            gameObject.DestroyTree();
        }
        else if (obj is Component component)
        {
            component.gameObject.RemoveComponent(component);
        }
        else
        {
            obj.IsDestroyed = true;
        }
    }

    public static T[] FindObjectsOfType<T>() where T : Object
    {
        return GameObject.All.Where(gameObject => gameObject.activeInHierarchy).SelectMany(gameObject => gameObject.GetComponents<T>()).ToArray();
    }
}
