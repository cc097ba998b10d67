// Stand-in for the Unity player: scene loading, life cycle messages, frame loop and plain physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Engine
{
    public static readonly List<GameObject> objects = new List<GameObject>();
    public static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
    public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
    internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
    internal static string nextScene;
    static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

    public static void Load(string scene)
    {
        foreach (GameObject go in objects.ToArray())
            if (go.transform.parent == null && !go.keep) Object.Destroy(go);
        scenes[scene]();
        Wake();
    }

    public static GameObject Build(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        var clone = new GameObject(prefab.name + "(Clone)");
        prefab.build(clone);
        clone.transform.position = position;
        clone.transform.rotation = rotation;
        return clone;
    }

    public static IEnumerable<T> Live<T>() => objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToList();

    public static void Wake()
    {
        foreach (Component component in Live<Component>().Where(c => !c.awoken))
        {
            component.awoken = true;
            Send(component, "Awake");
        }
    }

    public static void Send(Component target, string message, params object[] args)
    {
        if (target.gameObject.destroyed) return;
        MethodInfo method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        // As in Unity, an exception in one script is logged and the frame goes on.
        try { method?.Invoke(target, args); }
        catch (TargetInvocationException e) { Debug.Log(e.InnerException); }
    }

    public static void Broadcast(string message)
    {
        foreach (MonoBehaviour behaviour in Live<MonoBehaviour>()) Send(behaviour, message);
    }

    static IEnumerable<MonoBehaviour> Running() => Live<MonoBehaviour>().Where(b => b.enabled && b.started);

    public static void Frame()
    {
        Wake();
        foreach (MonoBehaviour behaviour in Live<MonoBehaviour>().Where(b => b.enabled && !b.started))
        {
            behaviour.started = true;
            Send(behaviour, "Start");
        }
        // FixedUpdate runs exactly once per frame here, with physics stepped after it; Unity may
        // run it zero or several times in a frame.
        foreach (MonoBehaviour behaviour in Running()) Send(behaviour, "FixedUpdate");
        Step();
        Time.fixedTime += Time.deltaTime;
        foreach (MonoBehaviour behaviour in Running()) Send(behaviour, "Update");
        foreach (var coroutine in coroutines.ToArray())
            if (coroutine.owner.gameObject.destroyed || !coroutine.routine.MoveNext()) coroutines.Remove(coroutine);
        if (nextScene != null)
        {
            string scene = nextScene;
            nextScene = null;
            Load(scene);
        }
    }

    static Rigidbody Body(Collider collider)
    {
        for (Transform t = collider.transform; t != null; t = t.parent)
            if (t.GetComponent<Rigidbody>() is Rigidbody body) return body;
        return null;
    }

    static void Step()
    {
        foreach (Rigidbody body in Live<Rigidbody>()) body.transform.position += body.velocity * Time.deltaTime;
        var colliders = Live<Collider>().ToArray();
        Rigidbody[] bodies = colliders.Select(Body).ToArray();
        var now = new HashSet<(Collider, Collider)>();
        for (int i = 0; i < colliders.Length; i++)
            for (int j = i + 1; j < colliders.Length; j++)
            {
                Collider a = colliders[i], b = colliders[j];
                Rigidbody bodyA = bodies[i], bodyB = bodies[j];
                if (bodyA == bodyB || (bodyA?.velocity.magnitude ?? 0) + (bodyB?.velocity.magnitude ?? 0) == 0) continue;
                if ((a.transform.position - b.transform.position).magnitude >= a.radius + b.radius) continue;
                now.Add((a, b));
                if (touching.Contains((a, b))) continue;
                // OnTriggerEnter is sent for any overlapping pair here, trigger or not; Unity
                // sends it only when one of the two colliders is a trigger.
                foreach (Component c in a.gameObject.components.ToArray()) Send(c, "OnTriggerEnter", b);
                foreach (Component c in b.gameObject.components.ToArray()) Send(c, "OnTriggerEnter", a);
            }
        touching = now;
    }
}

public static class Physics
{
    /// <summary>
    /// Every collider is tested as a sphere of its radius here, while Unity tests each collider's
    /// real shape.
    /// </summary>
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
    {
        hit = new RaycastHit { distance = float.MaxValue };
        direction = direction.normalized;
        foreach (Collider collider in Engine.Live<Collider>())
        {
            Vector3 toOrigin = origin - collider.transform.position;
            float b = Vector3.Dot(toOrigin, direction), c = Vector3.Dot(toOrigin, toOrigin) - collider.radius * collider.radius;
            // A sphere around the origin is not hit, as in Unity.
            if (c <= 0 || b * b < c) continue;
            float distance = -b - MathF.Sqrt(b * b - c);
            if (distance >= 0 && distance <= maxDistance && distance < hit.distance)
                hit = new RaycastHit { distance = distance, point = origin + direction * distance, collider = collider };
        }
        return hit.collider != null;
    }
}

public struct RaycastHit
{
    public Vector3 point;
    public float distance;
    public Collider collider;
}

public static class Time
{
    /// <summary>
    /// A fixed 0.02 s for every frame; Unity's Time.deltaTime is the measured length of the last
    /// frame.
    /// </summary>
    public const float deltaTime = 0.02f;
    public static float fixedTime { get; internal set; }
}

public enum KeyCode { Z, S, Q, D, Mouse0 }

public static class Input
{
    public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
    public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
    public static bool GetKey(KeyCode key) => keys.Contains(key);
    /// <summary>
    /// An axis never set reads 0 here, whereas Unity throws for an axis name not set up in the
    /// Input Manager.
    /// </summary>
    public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public class SerializeField : Attribute { }
public class HideInInspector : Attribute { }
public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
