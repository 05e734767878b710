// Stand-in for the Unity engine, which can't be had here: only the members that src/ calls, doing
// their work on plain objects, plus EngineHost, the stand-in's own door through which a host steps
// frames, holds keys, clicks GUI buttons and sets the screen size. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        internal bool bDestroyed;

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in GameObject.live)
                if (go.Live)
                    foreach (Component c in go.components)
                        if (type.IsInstanceOfType(c))
                            return c;
            return null;
        }

        // There is one scene here and nothing unloads it.
        public static void DontDestroyOnLoad(Object target) { }

        // As in Unity, a destroyed object compares equal to null.
        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.bDestroyed; }
        public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool bActive = true;
        public string name;
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in its tag manager.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            live.Add(this);
            Attach(new Transform());
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return bActive; } }
        internal bool Live { get { return bActive && !bDestroyed && (transform.parent == null || transform.parent.gameObject.Live); } }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(require.m_Type) == null)
                    AddComponent(require.m_Type);
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (Live)
                Wake(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        Component GetComponent(Type type) { return components.Find(type.IsInstanceOfType); }

        public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public void SetActive(bool value)
        {
            bool bWasLive = Live;
            bActive = value;
            if (bWasLive != Live)
                Changed(Live);
        }

        void Changed(bool bLive)
        {
            foreach (Component c in components.ToArray())
                if (bLive)
                    Wake(c);
                else if (c is MonoBehaviour)
                    ((MonoBehaviour)c).Sleep();
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.bActive)
                    child.gameObject.Changed(bLive);
        }

        static void Wake(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null)
                return;
            if (!b.bAwake)
            {
                b.bAwake = true;
                EngineHost.Call(b, "Awake");
            }
            if (b.enabled)
                EngineHost.Call(b, "OnEnable");
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return live.Find(go => go.Live && go.tag == tag);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        /// <summary>
        /// Messages reach components even on an inactive object in this stub, whereas Unity sends
        /// no message to inactive objects.
        /// </summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool bReceived = false;
            foreach (Component c in components.ToArray())
            {
                MethodInfo method = c is MonoBehaviour ? EngineHost.FindMethod(c.GetType(), methodName) : null;
                if (method == null)
                    continue;
                bReceived = true;
                object result = method.Invoke(c, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { value }, null);
                if (result is IEnumerator)
                    ((MonoBehaviour)c).StartCoroutine((IEnumerator)result);
            }
            if (!bReceived && options == SendMessageOptions.RequireReceiver)
                Debug.Log("SendMessage " + methodName + " has no receiver!");
        }

        // What Instantiate does: the whole hierarchy copied, inactive, its public fields copied and
        // references inside it pointed at the copy.
        internal static GameObject Copy(GameObject source)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, null, map);
            copy.bActive = false;
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is MonoBehaviour)
                    foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                    {
                        object value = field.GetValue(pair.Key);
                        Object target;
                        field.SetValue(pair.Value, value is Object && map.TryGetValue((Object)value, out target) ? target : value);
                    }
            return copy;
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.bActive = false;
            go.tag = source.tag;
            go.transform.parent = parent;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localScale = source.transform.localScale;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
                if (!(c is Transform))
                {
                    Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    if (c is Behaviour)
                        ((Behaviour)copy).bEnabled = ((Behaviour)c).bEnabled;
                    go.Attach(copy);
                    map[c] = copy;
                }
            foreach (Transform child in source.transform.children)
                CopyTree(child.gameObject, go.transform, map);
            go.bActive = source.bActive;
            return go;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }

        public T[] GetComponents<T>() where T : class
        {
            List<T> list = new List<T>();
            foreach (Component c in gameObject.components)
                if (c is T)
                    list.Add(c as T);
            return list.ToArray();
        }
    }

    public class Transform : Component
    {
        Transform mParent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        internal Transform() { }

        public Transform parent
        {
            get { return mParent; }
            set
            {
                if (mParent != null)
                    mParent.children.Remove(this);
                mParent = value;
                if (value != null)
                    value.children.Add(this);
            }
        }

        // Nothing here rotates or scales a parent, so a position is the sum of the local ones.
        public Vector3 position
        {
            get { return mParent == null ? localPosition : mParent.position + localPosition; }
            set { localPosition = mParent == null ? value : value - mParent.position; }
        }

        /// <summary>
        /// Only direct children are matched by name in this stub; Unity's lookup also takes a
        /// slash-separated path to a deeper child.
        /// </summary>
        public Transform FindChild(string name) { return children.Find(t => t.gameObject.name == name); }

        public Transform GetChild(int index) { return children[index]; }
    }

    public class Behaviour : Component
    {
        internal bool bEnabled = true;

        public bool enabled
        {
            get { return bEnabled; }
            set
            {
                if (bEnabled == value)
                    return;
                bEnabled = value;
                if (this is MonoBehaviour && gameObject.Live)
                    EngineHost.Call((MonoBehaviour)this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool bAwake;
        internal bool bStarted;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(this, routine);
            EngineHost.coroutines.Add(coroutine);
            coroutine.Resume();
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            Coroutine coroutine = StartCoroutine((IEnumerator)EngineHost.FindMethod(GetType(), methodName).Invoke(this, null));
            coroutine.methodName = methodName;
            return coroutine;
        }

        // Only coroutines started by name stop here.
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in EngineHost.coroutines)
                if (c.owner == this && c.methodName == methodName)
                    c.bDone = true;
        }

        internal void Sleep()
        {
            if (enabled)
                EngineHost.Call(this, "OnDisable");
            foreach (Coroutine c in EngineHost.coroutines)
                if (c.owner == this)
                    c.bDone = true;
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal string methodName;
        readonly IEnumerator routine;
        internal bool bDone;
        int nResumeFrame;
        float fResumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Ready { get { return EngineHost.nFrame >= nResumeFrame && Time.time >= fResumeTime - 0.0001f; } }

        internal void Resume()
        {
            try
            {
                bDone = !routine.MoveNext();
            }
            catch (Exception e)
            {
                bDone = true;
                EngineHost.Report(e);
            }
            if (bDone)
                return;
            // Any yielded value other than WaitForSeconds waits one frame in this stub, so
            // yielding a nested Coroutine does not wait for it to finish as Unity does.
            WaitForSeconds wait = routine.Current as WaitForSeconds;
            nResumeFrame = EngineHost.nFrame + 1;
            fResumeTime = wait == null ? 0f : Time.time + wait.fSeconds;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float fSeconds;
        public WaitForSeconds(float seconds) { fSeconds = seconds; }
    }

    public class Camera : Behaviour
    {
        // An orthographic view where one screen pixel is one world unit.
        public Ray ScreenPointToRay(Vector3 position) { return new Ray(position, new Vector3(0f, 0f, 1f)); }
    }

    public struct Ray
    {
        Vector3 mOrigin;
        Vector3 mDirection;
        public Ray(Vector3 origin, Vector3 direction) { mOrigin = origin; mDirection = direction; }
        public Vector3 GetPoint(float distance) { return mOrigin + mDirection * distance; }
    }

    public struct Vector2
    {
        public float x;
        public float y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    }

    public struct Quaternion
    {
        public static Quaternion identity { get { return new Quaternion(); } }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static int Min(int a, int b) { return a < b ? a : b; }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    public static class Time
    {
        /// <summary>
        /// Time here advances exactly FrameTime per Step, unlike Unity, where it follows the real
        /// clock.
        /// </summary>
        public static float time { get { return EngineHost.nFrame * EngineHost.FrameTime; } }
        public static float deltaTime { get { return EngineHost.FrameTime; } }
    }

    /// <summary>
    /// Only Escape is defined in this stub, with Unity's value 27, so other key names do not parse.
    /// </summary>
    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        /// <summary>
        /// A key counts as held only during the next Step after HoldKey, since Step clears the set;
        /// Unity reads the actual device state.
        /// </summary>
        public static bool GetKey(KeyCode key) { return EngineHost.keys.Contains(key); }
    }

    public static class Screen
    {
        public static int width { get { return EngineHost.nScreenWidth; } }
        public static int height { get { return EngineHost.nScreenHeight; } }
    }

    public static class Application
    {
        public static void Quit()
        {
            foreach (MonoBehaviour b in EngineHost.LiveBehaviours())
                EngineHost.Call(b, "OnApplicationQuit");
            PlayerPrefs.Save();
            EngineHost.Quitting = true;
        }
    }

    // Kept as JSON in the file that PLAYERPREFS_FILE names, else PlayerPrefs.json here.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath { get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.json"; } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                return values;
            }
        }

        internal static void Reload() { values = null; }

        public static int GetInt(string key, int defaultValue)
        {
            string value;
            int result;
            return Values.TryGetValue(key, out value) && int.TryParse(value, out result) ? result : defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value) { Values[key] = value; }

        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class GUI
    {
        /// <summary>
        /// The rect is ignored in this stub: every button with this text reports a click during the
        /// frame after EngineHost.Click, while Unity reports only a click at the button's position.
        /// </summary>
        public static bool Button(Rect position, string text) { return EngineHost.clicks.Contains(text); }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type;
        public RequireComponent(Type requiredComponent) { m_Type = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    /// <summary>
    /// The stand-in's own door for the host: frames of a fixed length, keys held and GUI buttons
    /// clicked for the next frame, the screen size, and a fresh world for each scene.
    /// </summary>
    public static class EngineHost
    {
        public const float FrameTime = 1f / 30f;
        internal static int nFrame;
        internal static int nScreenWidth = 1280;
        internal static int nScreenHeight = 720;
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static readonly HashSet<string> clicks = new HashSet<string>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        public static int Frame { get { return nFrame; } }
        public static bool Quitting { get; internal set; }

        public static void HoldKey(KeyCode key) { keys.Add(key); }
        public static void Click(string text) { clicks.Add(text); }

        public static void SetScreen(int width, int height)
        {
            nScreenWidth = width;
            nScreenHeight = height;
        }

        /// <summary>
        /// Each frame: Start where it has not run, Update, the coroutines that are due, then OnGUI.
        /// </summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !Quitting; i++)
            {
                ++nFrame;
                List<MonoBehaviour> behaviours = LiveBehaviours();
                foreach (MonoBehaviour b in behaviours)
                    if (!b.bStarted && Runs(b))
                    {
                        b.bStarted = true;
                        Call(b, "Start");
                    }
                // LateUpdate and FixedUpdate are never called in this stub, unlike Unity, which
                // calls both in its frame loop.
                foreach (MonoBehaviour b in behaviours)
                    if (Runs(b))
                        Call(b, "Update");
                foreach (Coroutine c in coroutines.ToArray())
                    if (!c.bDone && c.Ready)
                        c.Resume();
                coroutines.RemoveAll(c => c.bDone);
                // OnGUI runs once a frame in this stub; Unity calls it once for each GUI event,
                // often several times a frame.
                foreach (MonoBehaviour b in LiveBehaviours())
                    if (Runs(b))
                        Call(b, "OnGUI");
                keys.Clear();
                clicks.Clear();
            }
        }

        public static void Wait(float seconds) { Step((int)Math.Round(seconds / FrameTime)); }

        /// <summary>
        /// Destroys every object and starts the clock, the input and PlayerPrefs afresh.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.live)
            {
                go.bDestroyed = true;
                foreach (Component c in go.components)
                    c.bDestroyed = true;
            }
            GameObject.live.Clear();
            coroutines.Clear();
            keys.Clear();
            clicks.Clear();
            nFrame = 0;
            Quitting = false;
            SetScreen(1280, 720);
            PlayerPrefs.Reload();
        }

        static bool Runs(MonoBehaviour b) { return b.enabled && b.gameObject.Live; }

        internal static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in GameObject.live.ToArray())
                if (go.Live)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour)
                            list.Add((MonoBehaviour)c);
            return list;
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + "." + name;
            MethodInfo method;
            if (methods.TryGetValue(key, out method))
                return method;
            for (Type t = type; t != null && method == null; t = t.BaseType)
                method = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), m => m.Name == name && m.GetParameters().Length <= 1);
            return methods[key] = method;
        }

        // As in Unity, a message that throws is reported and the frame goes on.
        internal static void Call(MonoBehaviour b, string name)
        {
            MethodInfo method = FindMethod(b.GetType(), name);
            if (method == null || method.GetParameters().Length != 0)
                return;
            try
            {
                method.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        internal static void Report(Exception e)
        {
            Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message + e.StackTrace.Split('\n')[0]);
        }
    }
}
