// Stand-in for Unity's objects, components and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Object
{
    public string name;

    /// <summary>
    /// Unity destroys at the end of the frame and also accepts a component, but this stub removes
    /// the object at once and throws InvalidCastException when given a component.
    /// </summary>
    public static void Destroy(Object obj)
    {
        var go = (GameObject)obj;
        go.destroyed = true;
        go.transform.parent?.children.Remove(go.transform);
        foreach (Transform child in go.transform) Destroy(child.gameObject);
        Engine.objects.Remove(go);
    }

    public static void DontDestroyOnLoad(Object target) =>
        ((target as Component)?.gameObject ?? (GameObject)target).keep = true;

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        GameObject clone = Engine.Build(original, position, rotation);
        Engine.Wake();
        return clone;
    }

    public static GameObject Instantiate(GameObject original, Transform parent)
    {
        GameObject clone = Engine.Build(original, Vector3.zero, Quaternion.identity);
        clone.transform.parent = parent;
        parent.children.Add(clone.transform);
        Engine.Wake();
        return clone;
    }
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public bool activeSelf = true;
    internal bool destroyed, keep;
    internal readonly List<Component> components = new List<Component>();
    public readonly Transform transform;
    // A prefab is a GameObject outside the scene whose build function fills each instance.
    public readonly Action<GameObject> build;

    public GameObject(string name, Action<GameObject> build = null)
    {
        this.name = name;
        this.build = build;
        // Unity gives a plain GameObject a Transform, but this stub gives every object a
        // RectTransform, so casts such as the one in GarageTests succeed.
        transform = AddComponent<RectTransform>();
        if (build == null) Engine.objects.Add(this);
    }

    public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public void SetActive(bool value) => activeSelf = value;
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    /// <summary>
    /// Unity also accepts a path with slashes, but this stub matches only the exact name.
    /// </summary>
    public static GameObject Find(string name) => Engine.objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
}

public class Component : Object
{
    public GameObject gameObject;
    internal bool awoken;
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Behaviour : Component
{
    public bool enabled = true;
    internal bool started;
}

public class MonoBehaviour : Behaviour
{
    public void StartCoroutine(IEnumerator routine)
    {
        if (routine.MoveNext()) Engine.coroutines.Add((this, routine));
    }
}

public class Transform : Component, IEnumerable
{
    public Transform parent;
    internal readonly List<Transform> children = new List<Transform>();
    public Vector3 localPosition, localScale = new Vector3(1, 1, 1);
    public Quaternion localRotation = Quaternion.identity;

    public Vector3 position
    {
        // Unity folds the parent's scale into world position, but this stub ignores localScale in
        // both directions.
        get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
        set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
    }

    public Quaternion rotation
    {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    public Vector3 forward => rotation * Vector3.forward;
    public void Rotate(Vector3 euler) => localRotation = localRotation * Quaternion.Euler(euler.x, euler.y, euler.z);
    public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
    public Transform FindChild(string name) => children.FirstOrDefault(child => child.gameObject.name == name);
    public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

    public void SetParent(Transform newParent)
    {
        Vector3 worldPosition = position;
        Quaternion worldRotation = rotation;
        parent?.children.Remove(this);
        parent = newParent;
        newParent?.children.Add(this);
        position = worldPosition;
        rotation = worldRotation;
    }
}

public class RectTransform : Transform
{
    public Vector2 sizeDelta;
}

public class Rigidbody : Component
{
    public Vector3 velocity;
}

public class Collider : Component
{
    public float radius = 0.5f;
    public bool isTrigger;
}

public class MeshRenderer : Component
{
    public Material[] sharedMaterials = new Material[0];

    // As in Unity, reading materials replaces each shared material by an instance of its own.
    public Material[] materials
    {
        get
        {
            for (int i = 0; i < sharedMaterials.Length; i++)
                if (!sharedMaterials[i].name.EndsWith(" (Instance)"))
                    sharedMaterials[i] = new Material(sharedMaterials[i].name + " (Instance)");
            return (Material[])sharedMaterials.Clone();
        }
        set => sharedMaterials = value;
    }
}

public class Material : Object
{
    public Material(string name) { this.name = name; }
}

public class Sprite : Object
{
    public Sprite(string name) { this.name = name; }
}

public class Gradient : Object
{
    public Gradient(string name) { this.name = name; }
}

public class ParticleSystem : Component
{
    public Gradient color;
    public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule { system = this };

    public struct ColorOverLifetimeModule
    {
        internal ParticleSystem system;
        public Gradient color { get => system.color; set => system.color = value; }
    }
}
