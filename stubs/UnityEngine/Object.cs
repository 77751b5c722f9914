// Stand-in for the Unity engine (UnityEngine): objects, components and their hierarchy.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable 660, 661
namespace UnityEngine;

public class Object
{
    internal bool destroyed;
    public virtual string name { get; set; }
    internal virtual bool IsDestroyed => destroyed;

    // As in Unity, a destroyed object equals null.
    public static bool operator ==(Object a, Object b) => a is null || a.IsDestroyed ? b is null || b.IsDestroyed : ReferenceEquals(a, b);

    public static bool operator !=(Object a, Object b) => !(a == b);
    /// <summary>
    /// Takes effect at once here and does nothing on a component, whereas Unity destroys at the end
    /// of the frame and can remove just the component.
    /// </summary>
    public static void Destroy(Object obj) => obj.destroyed = true;
    public static void DontDestroyOnLoad(Object target) => ((GameObject)target).persistent = true;
}

public class GameObject : Object
{
    internal readonly List<Component> components = new();
    internal bool persistent;
    public readonly Transform transform;

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    // Destroying an object destroys its children too.
    internal override bool IsDestroyed => destroyed || transform.parent is not null && transform.parent.IsDestroyed;

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new() { gameObject = this };
        components.Add(component);
        return component;
    }

    /// <summary>
    /// Inactive objects still get Awake, Start, Update and coroutines here, unlike in Unity.
    /// </summary>
    public void SetActive(bool value) { } // nothing is drawn here
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    internal override bool IsDestroyed => gameObject.IsDestroyed;

    public T GetComponent<T>() => gameObject.components.OfType<T>().FirstOrDefault();
    public T[] GetComponentsInChildren<T>() => // direct children only
        Engine.objects.Where(o => o == gameObject || o.transform.parent == transform).SelectMany(o => o.components.OfType<T>()).ToArray();
}

public class Transform : Component
{
    public Vector3 position; // world position, so SetParent's worldPositionStays changes nothing
    public Transform parent { get; private set; }

    public void SetParent(Transform newParent, bool worldPositionStays) => parent = newParent;
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started;
    public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
}
