// Stand-in for the Unity engine (UnityEngine), which no registry serves: the members that the
// game's scripts, example/ and tests call, and a small frame loop of its own (Engine) that plays
// the engine's part: lifecycle messages, time, coroutines, a box-trigger physics step and saves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspectorAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        // Rounds halves to even, as Unity does.
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Clamp01(float f) => f < 0 ? 0 : f > 1 ? 1 : f;
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) : this(x, y, 0) { }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1) { }

        public static Color Lerp(Color from, Color to, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t,
                from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
        }
    }

    public struct Bounds
    {
        public Vector3 extents;
    }

    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        readonly Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        /// <summary>Linear between the keys, held flat before the first and after the last.</summary>
        public float Evaluate(float time)
        {
            // Unity's keyframes carry tangents, and a curve built from bare time-value keys bends
            // smoothly between them; this stub joins keys with straight lines, so values between
            // keys can differ from Unity's.
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed) { random = new System.Random(seed); }

        /// <summary>The top is excluded; an empty range gives its bottom.</summary>
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive <= minInclusive ? minInclusive : random.Next(minInclusive, maxExclusive);

        /// <summary>
        /// NextDouble stays below 1, so this stub never returns the top of the range, while Unity's
        /// float Range can return it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);

        public static float value => (float)random.NextDouble();
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Input
    {
        /// <summary>Set by the host: the number of fingers on the screen.</summary>
        public static int touchCount { get; set; }
    }

    public static class RenderSettings
    {
        public static Color fogColor { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; }
    }

    public static class Application
    {
        static string dataPath = "save";

        /// <summary>Set by the host or a test; the folder is made if missing and the saves are read anew.</summary>
        public static string persistentDataPath
        {
            get => dataPath;
            set
            {
                dataPath = value;
                Directory.CreateDirectory(value);
                PlayerPrefs.Forget();
            }
        }
    }

    /// <summary>Integer preferences kept in one JSON file in persistentDataPath, written on each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, int> Values =>
            values ??= File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(FilePath))
                : new Dictionary<string, int>();

        internal static void Forget() { values = null; }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }
    }

    /// <summary>Handed on to Newtonsoft.Json over the public fields, as Unity serializes them.</summary>
    public static class JsonUtility
    {
        class PublicFields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                objectType.GetFields(BindingFlags.Public | BindingFlags.Instance).Cast<MemberInfo>().ToList();
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new PublicFields() };

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);

        public static void FromJsonOverwrite(string json, object objectToOverwrite) =>
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
    }

    /// <summary>
    /// Equality here is plain reference equality. Unity's Object overloads == so that a destroyed
    /// object compares equal to null; here Engine.Unload only drops objects from the engine's
    /// lists, and a script's reference still compares unequal to null.
    /// </summary>
    public class Object
    {
        public virtual string name { get; set; } = "";

        /// <summary>The components of that type on active objects, in an array of that very type.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = Engine.ActiveComponents().Where(type.IsInstanceOfType).ToArray();
            var result = (Object[])Array.CreateInstance(type, found.Length);
            Array.Copy(found, result, found.Length);
            return result;
        }

        /// <summary>
        /// Unity's Object.ToString adds the type in parentheses after the name; this stub returns
        /// the bare name.
        /// </summary>
        public override string ToString() => name;
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            Engine.Add(this);
            AddComponent<Transform>();
        }

        public Transform transform { get; private set; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => active;

        /// <summary>
        /// Only a flag is set, with no OnEnable or OnDisable sent, unlike Unity; with no parents,
        /// activeSelf also stands in for activeInHierarchy.
        /// </summary>
        public void SetActive(bool value) { active = value; }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Unity runs Awake inside AddComponent when the object is active; here the component is
        /// only listed, and its Awake waits for the next Engine.Step.
        /// </summary>
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            if (component is Transform t)
            {
                if (transform != null) components.Remove(transform);
                transform = t;
            }
            components.Add(component);
            Engine.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public bool CompareTag(string tag) => gameObject.tag == tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    /// <summary>Transforms are flat: there are no parents, so local and world values are the same.</summary>
    public class Transform : Component
    {
        public Vector3 position { get; set; }
        public Vector3 localPosition { get => position; set => position = value; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 eulerAngles { get; set; }
        public Vector3 localEulerAngles { get => eulerAngles; set => eulerAngles = value; }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => position;
            set => position = new Vector3(value.x, value.y, position.z);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled sends no OnEnable or OnDisable here, unlike Unity; it only decides
        /// whether Engine.Step calls Start, FixedUpdate and Update.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.Start(new Coroutine(routine));

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.stopped = true;
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly IEnumerator routine;
        internal bool stopped;
        internal long frame;
        internal double resumeAt;

        internal Coroutine(IEnumerator routine) { this.routine = routine; }
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public RigidbodyConstraints constraints { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        internal virtual (Vector3 min, Vector3 max) Box => (transform.position, transform.position);
    }

    /// <summary>An axis-aligned box of size around the transform's position plus center.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override (Vector3 min, Vector3 max) Box
        {
            get
            {
                Vector3 middle = transform.position + center, half = size * 0.5f;
                return (middle - half, middle + half);
            }
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;

        /// <summary>A plain perspective projection from the camera's position, looking along z.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            float half = (float)Math.Tan(fieldOfView * Math.PI / 360) * d.z;
            // Unity's fieldOfView is vertical and its x coordinate is scaled by the aspect ratio;
            // this stub scales x by the vertical half-height and ignores the camera's rotation, so
            // x differs from Unity on screens that are not square.
            return half == 0 ? new Vector3(0.5f, 0.5f, d.z) : new Vector3(0.5f + d.x / (2 * half), 0.5f + d.y / (2 * half), d.z);
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class Sprite : Object
    {
    }

    public class Mesh : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Texture mainTexture { get; set; }
        public Color color { get => colors.TryGetValue("_Color", out Color c) ? c : new Color(1, 1, 1); set => SetColor("_Color", value); }

        public void SetColor(string name, Color value) { colors[name] = value; }
    }

    public class Renderer : Component
    {
        Material own;

        public bool enabled { get; set; } = true;
        public Bounds bounds { get; set; }

        /// <summary>The renderer's own instance, made on first use.</summary>
        public Material material { get => own ??= new Material(); set => own = value; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1, 1, 1);
    }

    /// <summary>Nothing is drawn here, so pausing the particles has nothing to stop.</summary>
    public class ParticleSystem : Component
    {
        public void Pause() { }
    }

    /// <summary>Remembers the parameters and triggers that the scripts set.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public readonly List<string> triggers = new List<string>();

        public void SetBool(string name, bool value) { bools[name] = value; }
        public void SetTrigger(string name) { triggers.Add(name); }
    }

    /// <summary>Holds what the scripts set; a one-shot of a blank clip ends at once.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool isPlaying { get; private set; }
        public AudioClip lastOneShot { get; private set; }

        /// <summary>
        /// isPlaying turns true here and never turns false, even with no clip or with loop off; in
        /// Unity it turns false when a clip that does not loop ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void PlayOneShot(AudioClip clip) { lastOneShot = clip; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    /// <summary>
    /// The frame loop of the stand-in. Step(dt) runs one frame: Awake of every new behaviour,
    /// Start of each not yet started, the fixed steps that the scaled time allows (FixedUpdate, then
    /// physics), Update, coroutines, then tweens. Unload destroys the scene.
    /// </summary>
    public static class Engine
    {
        const float FixedStep = 0.02f;
        public const float FrameTime = 1f / 60;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>();
        static double fixedTime, scaledTime;
        static long frame;

        public static IReadOnlyList<GameObject> Objects => objects;

        internal static void Add(GameObject gameObject) => objects.Add(gameObject);

        internal static void Add(Component component)
        {
            if (component is MonoBehaviour behaviour) behaviours.Add(behaviour);
        }

        /// <summary>Runs frames at 60 a second for that many seconds.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames; i++) Step(FrameTime);
        }

        public static void Step(float dt)
        {
            frame++;
            float scaled = dt * Time.timeScale;
            Time.deltaTime = scaled;
            scaledTime += scaled;

            for (int i = 0; i < behaviours.Count; i++)
            {
                var b = behaviours[i];
                if (!b.awoken && b.gameObject.activeSelf)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }
            }
            for (int i = 0; i < behaviours.Count; i++)
            {
                var b = behaviours[i];
                if (b.awoken && !b.started && b.enabled && b.gameObject.activeSelf)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }

            fixedTime += scaled;
            while (fixedTime >= FixedStep - 1e-6)
            {
                fixedTime -= FixedStep;
                Time.deltaTime = FixedStep;
                foreach (var b in Running()) Send(b, "FixedUpdate");
                Physics();
            }
            Time.deltaTime = scaled;

            foreach (var b in Running()) Send(b, "Update");

            foreach (var c in coroutines.ToArray())
            {
                if (!c.stopped && c.frame < frame && scaledTime >= c.resumeAt - 1e-6) Advance(c);
            }
            coroutines.RemoveAll(c => c.stopped);

            DG.Tweening.DOTween.Update(scaled, dt);
        }

        /// <summary>Destroys every object (OnDestroy first), kills every tween, resets time and input.</summary>
        public static void Unload()
        {
            foreach (var b in behaviours.ToArray()) Send(b, "OnDestroy");
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            overlaps.Clear();
            DG.Tweening.DOTween.KillAll();
            Time.timeScale = 1;
            Input.touchCount = 0;
            fixedTime = 0;
        }

        static List<MonoBehaviour> Running() =>
            behaviours.Where(b => b.started && b.enabled && b.gameObject.activeSelf).ToList();

        internal static Coroutine Start(Coroutine coroutine)
        {
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        /// <summary>Runs a routine to its next yield; null and WaitForEndOfFrame resume next frame.</summary>
        static void Advance(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more)
            {
                c.stopped = true;
                return;
            }
            c.frame = frame;
            // Every yield other than WaitForSeconds resumes on the next frame, including a yielded
            // Coroutine; in Unity, a routine that yields a Coroutine waits until that coroutine
            // finishes.
            c.resumeAt = c.routine.Current is WaitForSeconds wait ? scaledTime + wait.seconds : 0;
        }

        /// <summary>
        /// Moves every rigidbody that is not frozen, then sends OnTriggerEnter and OnTriggerExit for
        /// the boxes on rigidbody objects that start or stop overlapping trigger boxes. A disabled
        /// collider or an inactive object drops its overlaps with no message.
        /// </summary>
        static void Physics()
        {
            foreach (var body in Components<Rigidbody>())
            {
                // No gravity is applied here, unlike a Unity rigidbody, whose useGravity is on by
                // default. Only FreezeAll stops movement, so other freeze flags, such as a single
                // position axis, are ignored, and a frozen body's velocity is kept rather than
                // stopped.
                if (body.constraints != RigidbodyConstraints.FreezeAll)
                    body.transform.position += body.velocity * FixedStep;
            }

            var colliders = Components<Collider>().Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var mover in colliders.Where(c => c.GetComponent<Rigidbody>() != null))
            {
                foreach (var trigger in colliders.Where(c => c.isTrigger && c.gameObject != mover.gameObject))
                {
                    if (!now.Contains((trigger, mover)) && Overlap(mover.Box, trigger.Box)) now.Add((mover, trigger));
                }
            }
            foreach (var (a, b) in now.Where(p => !overlaps.Contains(p)).ToList()) SendPair(a, b, "OnTriggerEnter");
            foreach (var (a, b) in overlaps.Where(p => !now.Contains(p)).ToList())
            {
                if (Live(a) && Live(b)) SendPair(a, b, "OnTriggerExit");
            }
            overlaps = now;
        }

        static bool Live(Collider c) => c.enabled && c.gameObject.activeSelf && objects.Contains(c.gameObject);

        static bool Overlap((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b) =>
            a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y && a.min.z < b.max.z && b.min.z < a.max.z;

        static void SendPair(Collider a, Collider b, string message)
        {
            foreach (var behaviour in a.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(behaviour, message, b);
            foreach (var behaviour in b.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(behaviour, message, a);
        }

        static IEnumerable<T> Components<T>() where T : Component => ActiveComponents().OfType<T>().ToList();

        /// <summary>The components of the active objects, in the order they were added.</summary>
        internal static IEnumerable<Component> ActiveComponents() => objects.Where(o => o.activeSelf).SelectMany(o => o.components);

        /// <summary>Calls a Unity message found by name, private ones and those of base classes too.</summary>
        static void Send(MonoBehaviour target, string message, params object[] args)
        {
            var key = (target.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = target.GetType(); method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                }
                messages[key] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }
}
