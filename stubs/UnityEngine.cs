// Stand-in for the Unity engine (namespace UnityEngine), written from what the game's scripts call:
// objects and components, the transform, camera, renderer, animator, audio, time, touch input,
// screen and application, and the engine's frame (Engine.Frame), which the host calls once per
// frame. There is no renderer, physics or sound: values are only held. A Transform keeps its own
// world position and rotation and does not follow its parent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;
        internal virtual bool Dead => destroyed;

        // As in Unity, an object that has been destroyed compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.Dead, bNull = b is null || b.Dead;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        // Marks the object; it goes at the end of the frame.
        public static void Destroy(Object o)
        {
            // Destroying a component does nothing in this stub; Unity removes that component.
            if (o is GameObject g) Engine.Doomed.Add(g);
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Copy(original, map);
            copy.transform.parent = null;
            // References inside the copy are pointed at the copy's own objects.
            foreach (Object o in map.Values)
                for (Type t = o.GetType(); t != null; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(o) is Object v && map.TryGetValue(v, out Object n)) f.SetValue(o, n);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        static GameObject Copy(GameObject o, Dictionary<Object, Object> map)
        {
            var g = (GameObject)o.MemberwiseClone();
            map[o] = g;
            g.components = o.components.Select(c => { var k = (Component)c.MemberwiseClone(); map[c] = k; k.Copied(); return k; }).ToList();
            g.transform = (Transform)map[o.transform];
            g.transform.children = new List<Transform>();
            Engine.Objects.Add(g);
            foreach (Transform child in o.transform.children) Copy(child.gameObject, map).transform.SetParent(g.transform);
            return g;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public Transform transform;
        public string tag = "Untagged";
        public bool activeSelf = true;

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = (Transform)AddComponent(types.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            foreach (Type t in types.Where(t => t != typeof(RectTransform))) AddComponent(t);
            Engine.Objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only sets the flag; Unity also calls OnEnable or OnDisable on the object's scripts.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() =>
            GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        // Calls the named method on every component of the object that has it.
        public void SendMessage(string method)
        {
            // A method that no component has is skipped silently here; Unity's SendMessage logs an
            // error when nothing receives it.
            foreach (Component c in components.ToList())
                c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(c, null);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.Objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal override bool Dead => gameObject.Dead;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public void SendMessage(string method) => gameObject.SendMessage(method);
        // Called on a component's copy made by Instantiate.
        internal virtual void Copied() { }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal override void Copied() => started = false;
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        public Transform parent;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        protected Vector3 worldPosition;

        public virtual Vector3 position { get => worldPosition; set => worldPosition = value; }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => eulerAngles; set => eulerAngles = value; }
        public Vector3 forward => rotation * Vector3.forward;

        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }

        // Turns to face the point, keeping the world's up: no roll.
        public void LookAt(Vector3 point)
        {
            Vector3 d = (point - position).normalized;
            rotation = Quaternion.Euler(-Mathf.Asin(d.y) * Mathf.Rad2Deg, Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, 0);
        }
    }

    // A screen-space UI rectangle: its position is its anchor's point on the screen plus anchoredPosition.
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchorMin;

        public override Vector3 position
        {
            get => new Vector3(anchorMin.x * Screen.width + anchoredPosition.x, anchorMin.y * Screen.height + anchoredPosition.y);
            set => anchoredPosition = new Vector2(value.x - anchorMin.x * Screen.width, value.y - anchorMin.y * Screen.height);
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera")
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
    }

    public class Material
    {
        public Color color = Color.white;
        public Material() { }
        public Material(Material source) { color = source.color; }
    }

    public class Renderer : Component
    {
        // Each renderer has its own material; a copy gets its own too.
        public Material material = new Material();
        internal override void Copied() => material = new Material(material);
    }

    public class MeshRenderer : Renderer { }

    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        internal override void Copied() => bools = new Dictionary<string, bool>(bools);
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop; in Unity it turns false once the clip has finished.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Sprite : Object { }
    public class TextAsset : Object { }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { Escape }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        public static int touchCount => Engine.Touches.Count;
        public static Touch GetTouch(int index) => Engine.Touches[index];
        public static bool GetKeyUp(KeyCode key) => Engine.KeysUp.Contains(key);
    }

    public static class Screen
    {
        // Set by the host.
        public static int width = 800, height = 480;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum RuntimePlatform { LinuxPlayer, OSXPlayer, IPhonePlayer, Android }

    public static class Application
    {
        // Set by the host.
        public static string persistentDataPath = ".";
        /// <summary>
        /// Always LinuxPlayer in this stub; Unity reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        // Whether the game asked to quit; the host ends the run.
        public static bool quitRequested;
        public static void Quit() => quitRequested = true;
    }

    // The engine's player loop, run by the host.
    public static class Engine
    {
        public static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<GameObject> Doomed = new List<GameObject>();
        // What the host delivers for the next frame; cleared after it.
        public static readonly List<Touch> Touches = new List<Touch>();
        public static readonly HashSet<KeyCode> KeysUp = new HashSet<KeyCode>();

        // A new, empty scene at time 0.
        public static void Reset()
        {
            Objects.Clear();
            Doomed.Clear();
            Time.time = 0;
            Application.quitRequested = false;
        }

        /// <summary>
        /// Only Start and Update are called; Unity also calls Awake, OnEnable, LateUpdate and other
        /// messages.
        /// </summary>
        public static void Frame(float step)
        {
            Time.deltaTime = step;
            Time.time += step;
            List<MonoBehaviour> scripts = Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour s in scripts.Where(s => !s.started)) if (Live(s)) { s.started = true; Call(s, "Start"); }
            foreach (MonoBehaviour s in scripts.Where(s => s.started)) if (Live(s)) Call(s, "Update");
            foreach (GameObject g in Doomed) Remove(g);
            Doomed.Clear();
            Touches.Clear();
            KeysUp.Clear();
        }

        static bool Live(MonoBehaviour s) => s.enabled && !s.Dead && s.gameObject.activeInHierarchy;

        static void Call(MonoBehaviour s, string method)
        {
            try
            {
                s.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(s, null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }

        static void Remove(GameObject g)
        {
            g.destroyed = true;
            Objects.Remove(g);
            g.transform.SetParent(null);
            foreach (Transform c in g.transform.children.ToList()) Remove(c.gameObject);
        }
    }
}
