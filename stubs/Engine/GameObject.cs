// Stand-in for Unity's GameObject: a tree of objects (through Transform) holding components, with
// activation and the messages that adding, activating and destroying send.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public sealed class GameObject : Object
{
    internal static readonly List<GameObject> All = new List<GameObject>();

    private readonly List<Component> _components = new List<Component>();
    private Scene _scene;

    public GameObject() : this("New Game Object")
    {
    }

    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        _scene = SceneManager.GetActiveScene();
        activeSelf = true;
        All.Add(this);
        Attach(new Transform());
        foreach (Type type in components)
        {
            AddComponent(type);
        }
    }

    public Transform transform => (Transform)_components[0];

    public bool activeSelf { get; private set; }

    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public Scene scene => transform.parent == null ? _scene : transform.root.gameObject.scene;

    internal Scene Scene
    {
        set => _scene = value;
    }

    internal IEnumerable<GameObject> SelfAndDescendants()
    {
        yield return this;
        foreach (Transform child in transform.Children.ToList())
        {
            foreach (GameObject descendant in child.gameObject.SelfAndDescendants())
            {
                yield return descendant;
            }
        }
    }

    internal void SetActiveInternal(bool value) => activeSelf = value;

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type componentType)
    {
        var component = (Component)Activator.CreateInstance(componentType, true);
        Attach(component);
        if (component is MonoBehaviour behaviour && activeInHierarchy)
        {
            behaviour.Activate();
        }

        return component;
    }

    // Adds without sending messages; Instantiate and the asset bundle send them once the tree is whole.
    internal void Attach(Component component)
    {
        component.gameObject = this;
        if (component is Transform && _components.Count > 0)
        {
            _components[0] = component;
            return;
        }

        _components.Add(component);
    }

    internal IReadOnlyList<Component> Components => _components;

    internal void RemoveComponent(Component component)
    {
        if (component is MonoBehaviour behaviour)
        {
            behaviour.Deactivate(destroying: true);
        }

        _components.Remove(component);
        component.IsDestroyed = true;
    }

    public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();

    public Component GetComponent(Type type) => _components.FirstOrDefault(type.IsInstanceOfType);

    public T[] GetComponents<T>() => _components.OfType<T>().ToArray();

    public bool TryGetComponent<T>(out T component)
    {
        component = GetComponent<T>();
        return component != null;
    }

    public T GetComponentInParent<T>()
    {
        // Inactive objects are searched too in this stub; Unity's GetComponentInParent without
        // includeInactive only returns components on active objects.
        for (Transform current = transform; current != null; current = current.parent)
        {
            T found = current.gameObject.GetComponent<T>();
            if (found != null)
            {
                return found;
            }
        }

        return default;
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        return SelfAndDescendants()
            .Where(gameObject => includeInactive || gameObject.activeInHierarchy)
            .SelectMany(gameObject => gameObject.GetComponents<T>())
            .ToArray();
    }

    public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

    public void SetActive(bool value)
    {
        if (activeSelf == value)
        {
            return;
        }

        bool parentActive = transform.parent == null || transform.parent.gameObject.activeInHierarchy;
        List<GameObject> tree = SelfAndDescendants().Where(gameObject => gameObject == this || gameObject.activeSelf).ToList();
        if (!value && parentActive)
        {
            tree.ForEach(gameObject => gameObject.ForEachBehaviour(behaviour => behaviour.Deactivate(destroying: false)));
        }

        activeSelf = value;
        if (value && parentActive)
        {
            tree.Where(gameObject => gameObject.activeInHierarchy).ToList()
                .ForEach(gameObject => gameObject.ForEachBehaviour(behaviour => behaviour.Activate()));
        }
    }

    internal void ForEachBehaviour(Action<MonoBehaviour> action)
    {
        foreach (MonoBehaviour behaviour in _components.OfType<MonoBehaviour>().ToList())
        {
            action(behaviour);
        }
    }

    internal void DestroyTree()
    {
        foreach (GameObject gameObject in SelfAndDescendants().Reverse().ToList())
        {
            foreach (Component component in gameObject._components.ToList())
            {
                if (component is MonoBehaviour behaviour)
                {
                    behaviour.Deactivate(destroying: true);
                }

                component.IsDestroyed = true;
            }

            gameObject.IsDestroyed = true;
            All.Remove(gameObject);
        }

        transform.SetParentInternal(null);
    }
}
