// A plain stand-in for the Unity engine, which can't be had here and is not rebuilt: only the members
// that the scripts in src/ and the host in example/ call, and a fixed-step frame loop to run them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal static List<GameObject> scene = new List<GameObject>();
        public virtual string name { get; set; }

        /// <summary>
        /// Unity names a copy with (Clone) added and keeps the original's active state, so a copy
        /// of an inactive prefab stays inactive there; here the name is kept and the copy is
        /// active.
        /// </summary>
        public static Object Instantiate(Object original) => ((GameObject)original).Copy(null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var copy = (GameObject)Instantiate(original);
            copy.transform.position = position;
            return copy;
        }

        /// <summary>
        /// Removes the object at once; Unity's destroy waits until after the current frame's
        /// updates.
        /// </summary>
        public static void DestroyObject(Object obj) => ((GameObject)obj).Destroy();

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            scene.Where(g => g.active).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeSelf = true, destroyed;
        public Transform transform { get; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)Add(typeof(Transform));
            foreach (var type in components) Add(type);
            scene.Add(this);
        }

        internal bool active => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.active);

        Component Add(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public void SetActive(bool value) => activeSelf = value;
        public static GameObject Find(string name) => scene.FirstOrDefault(g => g.active && g.name == name);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() =>
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        // A prefab's copy: active, each component a new instance holding the template's public field values.
        internal GameObject Copy(Transform parent)
        {
            var copy = new GameObject(name);
            foreach (var component in components)
            {
                var target = component is Transform ? copy.transform : copy.Add(component.GetType());
                // Only public fields are copied; Unity also copies private fields marked
                // SerializeField.
                foreach (var field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    field.SetValue(target, field.GetValue(component));
            }
            copy.transform.parent = parent;
            foreach (var child in transform.children.ToList()) child.gameObject.Copy(copy.transform);
            return copy;
        }

        internal void Destroy()
        {
            destroyed = true;
            scene.Remove(this);
            foreach (var child in transform.children) child.gameObject.Destroy();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public Camera camera => GetComponent<Camera>();
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Transform : Component
    {
        /// <summary>
        /// A field here, so position.z can be set in place; in Unity position is a property
        /// returning a copy, and that assignment does not compile.
        /// </summary>
        public Vector3 position;
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;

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
    }

    public class MonoBehaviour : Component
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        class Routine
        {
            public MonoBehaviour owner;
            public string name;
            public IEnumerator body;
            public int frame;
            public double resumeAt;
            public bool done;
        }

        static List<Routine> routines = new List<Routine>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static int frame;
        static double now;
        bool started;
        public bool enabled = true;

        object Call(string method, params object[] args) => GetType().GetMethod(method, Any)?.Invoke(this, args);

        public void StartCoroutine(string methodName, object value = null)
        {
            var method = GetType().GetMethod(methodName, Any);
            var routine = new Routine { owner = this, name = methodName };
            routine.body = (IEnumerator)method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
            routines.Add(routine);
            Resume(routine);
        }

        public void StopCoroutine(string methodName) => routines.FindAll(r => r.owner == this && r.name == methodName).ForEach(r => r.done = true);
        public void StopAllCoroutines() => routines.FindAll(r => r.owner == this).ForEach(r => r.done = true);

        static void Resume(Routine routine)
        {
            if (!routine.body.MoveNext()) routine.done = true;
            routine.frame = frame;
            routine.resumeAt = now + (routine.body.Current is WaitForSeconds wait ? wait.seconds : 0);
        }

        internal static void Clear() => routines.Clear();

        // One frame, in Unity's order: Start, OnTriggerEnter, Update, due coroutines, LateUpdate.
        internal static void Frame()
        {
            frame++;
            now += Time.deltaTime;
            var live = FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled).ToArray();
            foreach (var behaviour in live.Where(b => !b.started))
            {
                behaviour.started = true;
                // Only Start is sent here; Awake, OnEnable and OnDestroy, which Unity also calls,
                // never run.
                behaviour.Call("Start");
            }
            var colliders = FindObjectsOfType<Collider>();
            var overlaps = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    if (Vector3.Distance(a.transform.position, b.transform.position) >= a.radius + b.radius) continue;
                    overlaps.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    // Any two overlapping colliders get OnTriggerEnter here; Unity sends it only
                    // when one collider is a trigger and one of the objects has a Rigidbody.
                    foreach (var behaviour in a.gameObject.components.OfType<MonoBehaviour>()) behaviour.Call("OnTriggerEnter", b);
                    foreach (var behaviour in b.gameObject.components.OfType<MonoBehaviour>()) behaviour.Call("OnTriggerEnter", a);
                }
            touching = overlaps;
            foreach (var behaviour in live) behaviour.Call("Update");
            foreach (var routine in routines.ToList())
                if (!routine.done && !routine.owner.gameObject.destroyed && routine.frame < frame && routine.resumeAt <= now + 1e-6)
                    Resume(routine);
            routines.RemoveAll(r => r.done || r.owner.gameObject.destroyed);
            foreach (var behaviour in live) behaviour.Call("LateUpdate");
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class SerializeField : Attribute { }
    public struct Quaternion { }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp(t, 0f, 1f);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public static float Distance(Vector3 a, Vector3 b) =>
            (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) => (this.r, this.g, this.b, this.a) = (r, g, b, a);
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color white => new Color(1, 1, 1);

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp(t, 0f, 1f);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public override string ToString() => $"RGBA({r:F2}, {g:F2}, {b:F2}, {a:F2})";
    }

    public static class Mathf
    {
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Min(float a, float b) => Math.Min(a, b);
    }

    public class Random
    {
        static System.Random generator = new System.Random();
        public static float value => (float)generator.NextDouble();
        public static int Range(int min, int max) => generator.Next(min, max);
        public static float Range(float min, float max) => min + value * (max - min);
    }

    public static class Time
    {
        /// <summary>
        /// A fixed step; in Unity deltaTime is measured anew each frame.
        /// </summary>
        public static float deltaTime = 0.02f;
    }

    public static class Input
    {
        public static bool[] mouseButtons = new bool[3];
        public static Dictionary<string, float> axes = new Dictionary<string, float>();
        public static bool GetMouseButton(int button) => mouseButtons[button];
        /// <summary>
        /// An axis never set gives 0; Unity throws for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var value) ? value : 0f;
    }

    public static class Application
    {
        public static Dictionary<string, Action> levels = new Dictionary<string, Action>();
        public static bool hasQuit;

        public static void LoadLevel(string name)
        {
            foreach (var obj in Object.scene.ToList()) obj.Destroy();
            MonoBehaviour.Clear();
            levels[name]();
        }

        public static void Quit() => hasQuit = true;

        // Runs that much game time, a frame of Time.deltaTime at a time.
        public static void Run(float seconds)
        {
            for (int n = (int)Math.Round(seconds / Time.deltaTime); n > 0 && !hasQuit; n--) MonoBehaviour.Frame();
        }
    }

    public class Sprite : Object { }
    public class Camera : Component { public float orthographicSize = 5f; }
    public class Collider : Component { public float radius = 0.5f; }
    public class SpriteRenderer : Component { public Color color = Color.white; }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public bool interactable = true;
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            Action listeners;
            public void AddListener(Action call) => listeners += call;
            public void Invoke() => listeners?.Invoke();
        }
    }

    public class Text : Component { public string text; }
    public class Image : Component { public Sprite sprite; public Color color = Color.white; }
    /// <summary>
    /// A plain field that takes any number; Unity's Slider clamps its value between its minimum and
    /// maxValue.
    /// </summary>
    public class Slider : Component { public float value, maxValue = 1f; }
}
