// Stand-in for the Unity engine (UnityEngine.*): a plain host with no graphics, sound, camera or
// physics. Objects, components and coroutines work in memory: AddComponent calls Awake as Unity
// does, and StartCoroutine runs a coroutine to its end at once, nested enumerators depth-first.
// A frame ends when the outermost running coroutine ends: a coroutine still polling after 1000
// waits goes on to its next wait at each later frame's end, and Destroy takes effect then (a timed
// one after that time, a frame being Time.deltaTime).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;
        static readonly List<Object> dueAtFrameEnd = new List<Object>();
        static readonly Dictionary<Object, float> dueLater = new Dictionary<Object, float>();
        /// <summary>Called at each frame's end, before the waiting coroutines go on.</summary>
        internal static event Action FrameEnding;

        public static implicit operator bool(Object exists) => !ReferenceEquals(exists, null) && !exists.destroyed;

        public static void Destroy(Object obj)
        {
            if (ReferenceEquals(obj, null)) return;
            // When no coroutine is running, the object goes at once, unlike Unity, which always
            // waits until the end of the frame.
            if (MonoBehaviour.running > 0) { dueAtFrameEnd.Add(obj); return; }
            obj.destroyed = true;
            if (obj is GameObject go) go.components.ForEach(c => c.destroyed = true);
            if (obj is Component c2 && c2.gameObject != null) c2.gameObject.components.Remove(c2);
        }

        public static void Destroy(Object obj, float t)
        {
            if (t > 0f && !ReferenceEquals(obj, null)) dueLater[obj] = t;
            else Destroy(obj);
        }

        internal static void EndFrame()
        {
            MonoBehaviour.running++;
            try
            {
                FrameEnding?.Invoke();
                MonoBehaviour.GoOn();
            }
            finally { MonoBehaviour.running--; }
            foreach (Object obj in new List<Object>(dueLater.Keys))
                if ((dueLater[obj] -= Time.deltaTime) <= 0f && dueLater.Remove(obj)) dueAtFrameEnd.Add(obj);
            Object[] due = dueAtFrameEnd.ToArray();
            dueAtFrameEnd.Clear();
            Array.ForEach(due, Destroy);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go) return go.Clone() as T;
            if (original is Component c) return c.gameObject.Clone().GetComponent(c.GetType()) as T;
            return (T)original.MemberwiseClone();
        }

        /// <summary>
        /// The parent is ignored here, as are the position and rotation below; Unity puts the copy
        /// under that parent or at that spot.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object => Instantiate(original);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Coroutine : YieldInstruction { }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Run(routine, 1000);
            return new Coroutine();
        }

        /// <summary>
        /// Runs a coroutine to its end, stepping into nested enumerators first. One still waiting
        /// after maxWaits waits (a loop that polls the board) goes on at the next frame's end.
        /// </summary>
        public static void Run(IEnumerator routine, int maxWaits = int.MaxValue)
        {
            var stack = new Stack<IEnumerator>();
            stack.Push(routine);
            running++;
            try { if (!RunSteps(stack, maxWaits)) leftWaiting.Add(stack); }
            finally { if (--running == 0) EndFrame(); }
        }

        internal static int running;
        static List<Stack<IEnumerator>> waiting = new List<Stack<IEnumerator>>(), leftWaiting = new List<Stack<IEnumerator>>();

        /// <summary>Each coroutine left waiting in an earlier frame goes on to its next wait.</summary>
        internal static void GoOn()
        {
            List<Stack<IEnumerator>> due = waiting;
            waiting = new List<Stack<IEnumerator>>();
            foreach (Stack<IEnumerator> stack in due)
                if (!RunSteps(stack, 0)) leftWaiting.Add(stack);
            waiting.AddRange(leftWaiting);
            leftWaiting.Clear();
        }

        static bool RunSteps(Stack<IEnumerator> stack, int maxWaits)
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                if (top.MoveNext())
                {
                    if (top.Current is IEnumerator inner) stack.Push(inner);
                    else if (--maxWaits < 0) return false;
                }
                else stack.Pop();
            }
            return true;
        }
    }

    public class Transform : Component
    {
        /// <summary>
        /// position and localPosition are separate values here, so neither follows the other or the
        /// parent, unlike Unity's.
        /// </summary>
        public Vector3 position { get; set; }
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);
        public Transform parent { get; private set; }
        internal readonly List<Transform> children = new List<Transform>();

        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            // Only Awake is called: OnEnable and Start never run here, while Unity calls them on
            // an active object.
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo awake = t.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (awake != null)
                {
                    awake.Invoke(c, null);
                    break;
                }
            }
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.Find(c => type.IsInstanceOfType(c) && !c.destroyed);

        public T[] GetComponents<T>() => components.FindAll(c => c is T && !c.destroyed).ConvertAll(c => (T)(object)c).ToArray();

        public T GetComponentInChildren<T>()
        {
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in transform.children)
            {
                T found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>
        /// Only the flag changes; in Unity, deactivating also disables its components and stops
        /// their coroutines.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        /// <summary>
        /// Children are not copied, no Awake runs on the copies and the name gets no "(Clone)"
        /// suffix, unlike Unity's Instantiate, which copies the whole hierarchy.
        /// </summary>
        internal GameObject Clone()
        {
            var copy = new GameObject(name);
            copy.transform.position = transform.position;
            foreach (Component c in components)
            {
                if (c is Transform) continue;
                var cc = (Component)c.MemberwiseCloneOf();
                cc.gameObject = copy;
                copy.components.Add(cc);
            }
            return copy;
        }
    }

    internal static class CloneHelper
    {
        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        internal static object MemberwiseCloneOf(this object o) => memberwise.Invoke(o, null);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        /// <summary>
        /// The time is ignored, so this wait counts like any other yield, while Unity resumes only
        /// after that many seconds.
        /// </summary>
        public WaitForSeconds(float seconds) { }
    }

    public sealed class AnimationCurve { }

    public sealed class AudioClip : Object
    {
        public int channels { get; internal set; }
        public int frequency { get; internal set; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; internal set; }
        public void Stop() => isPlaying = false;
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f);
        public static Color red => new Color(1f, 0f, 0f);
        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 down => new Vector3(0f, -1f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        public static Vector3 back => new Vector3(0f, 0f, -1f);
        public static Vector3 left => new Vector3(-1f, 0f, 0f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity => new Quaternion { w = 1f };
        /// <summary>
        /// The angles are stored as they are, with w set to 1, instead of being turned into a
        /// rotation as Unity does.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { x = x, y = y, z = z, w = 1f };
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Mathf
    {
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Max(int a, int b) => Math.Max(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)rng.NextDouble() * (maxInclusive - minInclusive);
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);
    }

    public class Time
    {
        /// <summary>
        /// Fixed at 0.02, unlike Unity, where it is the time the last frame took.
        /// </summary>
        public static float deltaTime => 0.02f;
    }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public enum TextureFormat { RGBA32 = 4 }

    public class Texture : Object
    {
        public FilterMode filterMode { get; set; }
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }
    }

    public static class ImageConversion
    {
        /// <summary>Reads the size from a PNG header, as Unity resizes the texture to the image.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            // Only PNG is recognised and no pixels are read; Unity also decodes JPG and fills the
            // texture.
            if (data == null || data.Length < 24 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G')
                return false;
            tex.width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            tex.height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name };
    }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
        public Material(Material source) { mainTexture = source?.mainTexture; }
    }

    public class Renderer : Component
    {
        public Material material { get; set; }
    }

    public sealed class ParticleSystemRenderer : Renderer { }

    public sealed class ParticleSystem : Component
    {
        /// <summary>A particle system brings its renderer, as Unity's does.</summary>
        void Awake() => gameObject.AddComponent<ParticleSystemRenderer>();

        public Color startColor { get; set; }
        public MainModule main => new MainModule { system = this };
        /// <summary>
        /// Gives a new module each time, so setting enabled on it changes nothing, unlike Unity's,
        /// where it switches that module on the system.
        /// </summary>
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule();

        public struct MainModule
        {
            internal ParticleSystem system;
            public MinMaxGradient startColor { set { system.startColor = value.color; } }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
        }

        public struct VelocityOverLifetimeModule
        {
            public bool enabled { get; set; }
        }
    }

    /// <summary>An asset bundle read from a stream; a named GameObject asset comes back blank.</summary>
    public sealed class AssetBundle : Object
    {
        public static AssetBundle LoadFromStream(Stream stream) => stream == null ? null : new AssetBundle();

        public T LoadAsset<T>(string name) where T : Object =>
            typeof(T) == typeof(GameObject) ? new GameObject(name) as T : null;
    }
}

namespace UnityEngine.Rendering
{
    internal sealed class Marker { }
}

namespace UnityEngine.SceneManagement
{
    internal sealed class Marker { }
}
