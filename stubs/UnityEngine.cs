// Stand-in for the Unity engine: a plain scene of objects and components, and a frame loop in
// Unity's place. Nothing is drawn; the math is System.Numerics'.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Num = System.Numerics;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 up => new(0, 1, 0);
    public float magnitude => ToNumerics().Length();
    public static Vector3 operator -(Vector3 a, Vector3 b) => FromNumerics(a.ToNumerics() - b.ToNumerics());
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    internal Num.Vector3 ToNumerics() => new(x, y, z);
    internal static Vector3 FromNumerics(Num.Vector3 v) => new(v.X, v.Y, v.Z);
}

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
}

public struct Quaternion
{
    private Num.Quaternion value;
    private Quaternion(Num.Quaternion value) { this.value = value; }
    public static Quaternion identity => new(Num.Quaternion.Identity);

    // Turns +z to forward, with +y toward upwards; a zero forward gives identity.
    public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) => forward.magnitude < 1e-6f ? identity
        : new Quaternion(Num.Quaternion.CreateFromRotationMatrix(Num.Matrix4x4.CreateWorld(default, -forward.ToNumerics(), upwards.ToNumerics())));

    public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
    {
        Num.Vector3 from = Num.Vector3.Normalize(fromDirection.ToNumerics()), to = Num.Vector3.Normalize(toDirection.ToNumerics());
        Num.Vector3 axis = Num.Vector3.Cross(from, to);
        // Opposite directions also give identity here, because their cross product is zero;
        // Unity's FromToRotation gives a half turn for them.
        return axis.Length() < 1e-6f ? identity
            : new Quaternion(Num.Quaternion.CreateFromAxisAngle(Num.Vector3.Normalize(axis), System.MathF.Acos(Num.Vector3.Dot(from, to))));
    }

    public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => new(Num.Quaternion.Slerp(a.value, b.value, System.Math.Clamp(t, 0, 1)));
    public static Quaternion operator *(Quaternion a, Quaternion b) => new(a.value * b.value);
    public static Vector3 operator *(Quaternion rotation, Vector3 point) => Vector3.FromNumerics(Num.Vector3.Transform(point.ToNumerics(), rotation.value));
}

public static class Random
{
    private static readonly System.Random random = new();
    public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
}

public static class Time
{
    public static float deltaTime;
}

public static class Application
{
    public static void Quit() => Engine.quit = true;
}

// Frame runs one frame, false once the game has quit; NewScene starts from nothing.
public static class Engine
{
    internal static List<GameObject> objects = new();
    internal static List<(double due, MonoBehaviour target, string methodName)> invokes = new();
    internal static double time;
    internal static bool quit;

    public static void NewScene()
    {
        objects.Clear();
        invokes.Clear();
        time = 0;
        quit = false;
    }

    public static bool Frame(float seconds)
    {
        if (quit) return false;
        Time.deltaTime = seconds;
        List<Component> components = objects.SelectMany(o => o.components).ToList();
        foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().Where(b => !b.started))
        {
            behaviour.started = true;
            behaviour.Call("Start");
        }
        foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>()) behaviour.Call("Update");
        foreach (NavMeshAgent agent in components.OfType<NavMeshAgent>()) agent.Move(seconds);
        time += seconds;
        foreach (var invoke in invokes.Where(i => i.due <= time + 1e-6).OrderBy(i => i.due).ToList())
        {
            invokes.Remove(invoke);
            invoke.target.Call(invoke.methodName);
        }
        return !quit;
    }
}

public class Object
{
    public string name;
}

public class GameObject : Object
{
    internal readonly List<Component> components = new();
    public Transform transform { get; }

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    public static GameObject Find(string name) => Engine.objects.Find(o => o.name == name);
    public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    // Calls the method on each MonoBehaviour of this object, as Unity's physics or another script would.
    public void SendMessage(string methodName, object value = null)
    {
        foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            behaviour.Call(methodName, value == null ? new object[0] : new[] { value });
    }
}

public class Component
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
}

public class Transform : Component, IEnumerable
{
    private readonly List<Transform> children = new();
    public Vector3 position;
    public Quaternion rotation = Quaternion.identity;
    /// <summary>
    /// This stub's parent setter only adds the transform to the new parent's child list; Unity's
    /// also removes it from the old parent and keeps its world position.
    /// </summary>
    public Transform parent { set => value.children.Add(this); }
    public IEnumerator GetEnumerator() => children.GetEnumerator();
    public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up);
}

public class MonoBehaviour : Component
{
    internal bool started;
    public void Invoke(string methodName, float time) => Engine.invokes.Add((Engine.time + time, this, methodName));

    internal void Call(string methodName, params object[] args) =>
        GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
}

public class Animation : Component
{
    private string playing;
    public void Play(string animation) => playing = animation;
    public void Stop() => playing = null;
    /// <summary>
    /// Any name counts as playing once passed to Play here; Unity's Animation plays only clips that
    /// it holds.
    /// </summary>
    public bool IsPlaying(string name) => playing == name;
}

public class SkinnedMeshRenderer : Component { }

public class Collider : Component { }

public class Terrain : Component
{
    public TerrainData terrainData = new();
}

// A flat plane: the same normal everywhere, up unless the scene sets another.
public class TerrainData
{
    public Vector3 size, normal = Vector3.up;
    public Vector3 GetInterpolatedNormal(float x, float y) => normal;
}

public class NavMeshAgent : Component
{
    private Vector3? target;
    private bool held;
    public bool updateRotation = true;
    public float speed = 3.5f;
    public Vector3 destination { get => target ?? transform.position; set => target = value; }
    /// <summary>
    /// Unity's steeringTarget is the next corner of the computed path; this stub always gives the
    /// destination itself.
    /// </summary>
    public Vector3 steeringTarget => destination;
    public void Stop() => held = true;
    public void Resume() => held = false;

    // Goes straight toward the destination at its speed, unless held by Stop.
    internal void Move(float seconds)
    {
        Num.Vector3 from = transform.position.ToNumerics(), to = destination.ToNumerics();
        float distance = Num.Vector3.Distance(from, to), step = speed * seconds;
        if (!held) transform.position = Vector3.FromNumerics(distance <= step ? to : from + (to - from) * (step / distance));
    }
}
