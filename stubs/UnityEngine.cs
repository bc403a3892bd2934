// Stand-in for the Unity engine, which cannot run here: the members src/ calls and the scene,
// frames, physics, camera and input that make them run. It renders nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class RequireComponent(Type type) : Attribute { }

public class Object
{
    public string name;

    // Copies the whole hierarchy; fields that point into the original point into the copy.
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        var map = new Dictionary<object, object>();
        var copy = Copy(original, null, map);
        copy.name += "(Clone)";
        foreach (var part in map.Values.OfType<Component>())
            for (var type = part.GetType(); type != typeof(Component); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = field.GetValue(part);
                    if (value != null && map.TryGetValue(value, out var mapped)) field.SetValue(part, mapped);
                    else if (value is Array array) field.SetValue(part, array.Clone());
                }
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        return copy;
    }

    static GameObject Copy(GameObject original, Transform parent, Dictionary<object, object> map)
    {
        var copy = new GameObject(original.name) { tag = original.tag };
        copy.transform.parent = parent;
        copy.transform.localPosition = original.transform.localPosition;
        copy.transform.localRotation = original.transform.localRotation;
        map[original] = copy;
        map[original.transform] = copy.transform;
        foreach (var part in original.components.Skip(1)) map[part] = copy.Add(part.Clone());
        foreach (var child in original.transform.children) Copy(child.gameObject, copy.transform, map);
        return copy;
    }
}

public class ScriptableObject : Object { }
public class Shader : Object { }
public class Texture2D : Object { }
public class Material : Object { public Shader shader; }

public class GameObject : Object
{
    internal static readonly List<GameObject> all = new();
    internal readonly List<Component> components = new();
    public string tag = "Untagged";
    // A template (prefab): it and its children stay out of the scene.
    public bool isPrefab;
    public readonly Transform transform;

    public GameObject(string name)
    {
        this.name = name;
        transform = Add(new Transform());
        all.Add(this);
    }

    bool InScene => transform.parent == null ? !isPrefab : transform.parent.gameObject.InScene;
    internal static List<GameObject> Scene => all.Where(g => g.InScene).ToList();
    internal static List<T> SceneParts<T>() => Scene.SelectMany(g => g.components).OfType<T>().ToList();

    internal T Add<T>(T part) where T : Component
    {
        part.gameObject = this;
        components.Add(part);
        return part;
    }

    public T AddComponent<T>() where T : Component, new() => Add(new T());
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    public static GameObject Find(string name) => Scene.FirstOrDefault(g => g.name == name);
    public static GameObject FindWithTag(string tag) => Scene.FirstOrDefault(g => g.tag == tag);
    public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    internal Component Clone() => (Component)MemberwiseClone();
}

public class MonoBehaviour : Component { internal bool started; }

public class Transform : Component, System.Collections.IEnumerable
{
    Transform parentTransform;
    internal readonly List<Transform> children = new();
    public Vector3 localPosition;
    public Quaternion localRotation;

    public Transform parent
    {
        get => parentTransform;
        set
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }
    }

    /// <summary>
    /// Only the parent's turn about y is applied and scale is not kept, unlike Unity, whose
    /// positions follow the parent's full rotation and scale.
    /// </summary>
    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
        set => localPosition = parent == null ? value : Quaternion.Euler(0, -parent.rotation.yaw, 0) * (value - parent.position);
    }

    public Quaternion rotation
    {
        get => parent == null ? localRotation : Quaternion.Euler(0, parent.rotation.yaw + localRotation.yaw, 0);
        set => localRotation = parent == null ? value : Quaternion.Euler(0, value.yaw - parent.rotation.yaw, 0);
    }

    /// <summary>
    /// Only direct children are matched, by whole name, unlike Unity, whose Transform.Find also
    /// follows paths such as a/b.
    /// </summary>
    public Transform Find(string name) => children.FirstOrDefault(c => c.gameObject.name == name);
    public System.Collections.IEnumerator GetEnumerator() => children.GetEnumerator();
}

public struct Vector3(float x, float y, float z)
{
    public float x = x, y = y, z = z;
    public static Vector3 zero => new();
    public float sqrMagnitude => x * x + y * y + z * z;
    public void Normalize() => this = sqrMagnitude > 1e-10f ? this * (1 / MathF.Sqrt(sqrMagnitude)) : zero;
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float f) => new(a.x * f, a.y * f, a.z * f);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
}

// Keeps only the turn about y, in degrees: all that src/ uses.
public struct Quaternion
{
    internal float yaw;
    public static Quaternion identity => new();
    public static Quaternion Euler(float x, float y, float z) => new() { yaw = (y % 360 + 360) % 360 };
    public static Quaternion LookRotation(Vector3 forward) => Euler(0, MathF.Atan2(forward.x, forward.z) * 180 / MathF.PI, 0);
    public Vector3 eulerAngles => new(0, yaw, 0);

    // Turns the short way round.
    public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => Euler(0, a.yaw + ((b.yaw - a.yaw + 540) % 360 - 180) * Math.Clamp(t, 0f, 1f), 0);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        float sin = MathF.Sin(q.yaw * MathF.PI / 180), cos = MathF.Cos(q.yaw * MathF.PI / 180);
        return new(v.x * cos + v.z * sin, v.y, v.z * cos - v.x * sin);
    }
}

public static class Mathf { public static float Round(float f) => MathF.Round(f); }
/// <summary>
/// A fixed 0.02 on every read, unlike Unity, where deltaTime inside Update is the measured length
/// of the last frame.
/// </summary>
public static class Time { public const float deltaTime = 0.02f; }

public static class SystemInfo { public static string deviceUniqueIdentifier => Environment.MachineName; }

public class Rigidbody : Component
{
    public bool isKinematic;
    public float mass = 1;
    public Vector3 velocity;
    public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
    /// <summary>
    /// The velocity changes at once, unlike Unity, which applies the force in its next physics
    /// step, so a read right after the call shows no change there.
    /// </summary>
    public void AddForce(Vector3 force) => velocity += force * (Time.deltaTime / mass);
}

// An axis-aligned box of the given size around the object's position.
public class Collider : Component
{
    public Vector3 size = new(1, 1, 1);
    public bool isTrigger;
}

public class Collision { public GameObject gameObject; }

public struct Ray
{
    public Vector3 origin, direction;
    public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; direction.Normalize(); this.direction = direction; }
}

public struct RaycastHit
{
    public Vector3 point;
    public Collider collider;
}

public static class Physics
{
    static HashSet<(Collider, Collider)> touching = new();

    public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray.origin, ray.direction, out hit, float.PositiveInfinity);

    // The nearest collider that the ray enters from outside, triggers included.
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
    {
        var ray = new Ray(origin, direction);
        hit = default;
        foreach (var collider in GameObject.SceneParts<Collider>())
        {
            float near = 0, far = maxDistance;
            for (var axis = 0; axis < 3; axis++)
            {
                float o = Axis(ray.origin - collider.transform.position, axis), d = Axis(ray.direction, axis), half = Axis(collider.size, axis) / 2;
                if (Math.Abs(o) < half && d == 0) continue;
                float t1 = (-half - o) / d, t2 = (half - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near > 0 && near <= far)
            {
                maxDistance = near;
                hit = new RaycastHit { point = ray.origin + ray.direction * near, collider = collider };
            }
        }
        return hit.collider != null;
    }

    static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;

    // Moves the non-kinematic bodies, then sends the enter messages of new overlaps to both sides.
    internal static void Step()
    {
        // Bodies keep their velocity with no gravity, drag or collision response, unlike Unity,
        // where a Rigidbody falls by default and is stopped by colliders.
        foreach (var body in GameObject.SceneParts<Rigidbody>().Where(b => !b.isKinematic))
            body.transform.position += body.velocity * Time.deltaTime;
        var colliders = GameObject.SceneParts<Collider>();
        var now = new HashSet<(Collider, Collider)>();
        foreach (var a in colliders)
            foreach (var b in colliders.SkipWhile(c => c != a).Skip(1))
                if (Enumerable.Range(0, 3).All(axis => Math.Abs(Axis(a.transform.position - b.transform.position, axis)) * 2 < Axis(a.size + b.size, axis))
                    && now.Add((a, b)) && !touching.Contains((a, b)))
                {
                    Enter(a, b);
                    Enter(b, a);
                }
        touching = now;
    }

    /// <summary>
    /// Messages go to any two overlapping colliders even with no Rigidbody on either, unlike Unity,
    /// which needs one; no Stay or Exit messages are ever sent.
    /// </summary>
    static void Enter(Collider self, Collider other)
    {
        var trigger = self.isTrigger || other.isTrigger;
        foreach (var part in self.gameObject.GetComponents<MonoBehaviour>())
            Engine.Send(part, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? other : new Collision { gameObject = other.gameObject });
    }
}

// Looks straight down: the screen's x and y are the world's x and z, 10 pixels a unit, centred at (400, 300).
public class Camera : Component
{
    public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();

    public Vector3 WorldToScreenPoint(Vector3 p)
    {
        var c = transform.position;
        return new((p.x - c.x) * 10 + 400, (p.z - c.z) * 10 + 300, c.y - p.y);
    }

    public Ray ScreenPointToRay(Vector3 s)
    {
        var c = transform.position;
        return new(new(c.x + (s.x - 400) / 10, c.y, c.z + (s.y - 300) / 10), new(0, -1, 0));
    }
}

public class MeshRenderer : Component { public Material material; }

public class LineRenderer : Component
{
    public Material material;
    Vector3[] positions = new Vector3[2];
    public void SetPosition(int index, Vector3 position) => positions[index] = position;
    public Vector3 GetPosition(int index) => positions[index];
}

// The input device: the example sets its axes, buttons, mouse buttons and position.
public static class Input
{
    public static readonly Dictionary<string, float> axes = new();
    public static readonly Dictionary<string, bool> buttons = new();
    public static bool[] mouseButtons = new bool[3];
    static bool[] lastMouseButtons = new bool[3];
    public static Vector3 mousePosition;

    /// <summary>
    /// Returns the set value unsmoothed, like GetAxisRaw, unlike Unity, where GetAxis eases
    /// keyboard input in over several frames.
    /// </summary>
    public static float GetAxis(string name) => axes[name];
    public static float GetAxisRaw(string name) => axes[name];
    public static bool GetButton(string name) => buttons[name];
    public static bool GetMouseButton(int button) => mouseButtons[button];
    public static bool GetMouseButtonDown(int button) => mouseButtons[button] && !lastMouseButtons[button];
    public static bool GetMouseButtonUp(int button) => !mouseButtons[button] && lastMouseButtons[button];
    internal static void EndFrame() => lastMouseButtons = (bool[])mouseButtons.Clone();
}

// The engine's player loop: Start for each new component, FixedUpdate, a physics step, Update.
public static class Engine
{
    /// <summary>
    /// Awake and OnEnable are never sent, and FixedUpdate runs exactly once a frame, unlike Unity,
    /// which calls Awake when a component is created and runs FixedUpdate zero or more times a
    /// frame.
    /// </summary>
    public static void Frame()
    {
        foreach (var part in GameObject.SceneParts<MonoBehaviour>().Where(b => !b.started))
        {
            part.started = true;
            Send(part, "Start");
        }
        foreach (var part in GameObject.SceneParts<MonoBehaviour>()) Send(part, "FixedUpdate");
        Physics.Step();
        foreach (var part in GameObject.SceneParts<MonoBehaviour>()) Send(part, "Update");
        Input.EndFrame();
    }

    // Empties the scene and lets the mouse go.
    public static void Reset()
    {
        GameObject.all.Clear();
        Input.mouseButtons = new bool[3];
        Input.mousePosition = default;
        Input.EndFrame();
    }

    internal static void Send(MonoBehaviour part, string message, params object[] args) =>
        part.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(part, BindingFlags.DoNotWrapExceptions, null, args, null);
}
