// Stand-in for the Unity engine (UnityEngine): only the members the game calls, plus Engine, the
// frame loop that the start drives. Nothing is drawn: what a player would see or hear is written as
// one line to standard output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Clones the whole object tree. Fields that point inside the tree point at the clones;
        /// arrays, lists and [Serializable] classes are copied (Unity's Instantiate does the same).
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            // Unlike Unity, which names the clone after the original plus "(Clone)", the clone
            // here keeps the original's name, copied with the other public fields.
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            source.transform.CloneTree(map);
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            GameObject copy = (GameObject)map[source];
            copy.transform.parentTransform = null;
            Engine.objects.Add(copy);
            if (copy.activeSelf)
            {
                Engine.Enable(copy);
            }
            return (T)map[original];
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            bool engineType = from.GetType().Assembly == typeof(Object).Assembly;
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private fields of the game's own scripts are never copied here, even with
                    // [SerializeField], which Unity does copy; only the engine's own types have
                    // their private fields copied.
                    if (!f.IsNotSerialized && (engineType || f.IsPublic))
                    {
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
                    }
                }
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            if (value is Delegate call)
            {
                // Delegates, such as a UnityEvent's listeners, go to the clone and are rebound to
                // the cloned target when it lies in the tree; Unity carries only listeners set up
                // in the editor, not ones added with AddListener.
                return call.Target != null && map.TryGetValue(call.Target, out object target) ? Delegate.CreateDelegate(call.GetType(), target, call.Method) : call;
            }
            if (map.TryGetValue(value, out object mapped))
            {
                return mapped;
            }
            if (value is Object)
            {
                return value;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            if (value.GetType().IsSerializable)
            {
                object copy = Activator.CreateInstance(value.GetType());
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        [NonSerialized] internal List<Engine.Routine> routines = new List<Engine.Routine>();

        public void StartCoroutine(IEnumerator routine)
        {
            StartCoroutine(routine, null);
        }

        public void StartCoroutine(string methodName)
        {
            StartCoroutine((IEnumerator)Engine.Find(GetType(), methodName).Invoke(this, null), methodName);
        }

        void StartCoroutine(IEnumerator routine, string methodName)
        {
            var r = new Engine.Routine { it = routine, name = methodName };
            routines.Add(r);
            Engine.Advance(this, r);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Engine.Routine r in routines.ToArray())
            {
                if (r.name == methodName)
                {
                    r.stopped = true;
                    routines.Remove(r);
                }
            }
        }

        internal void StopAllCoroutines()
        {
            foreach (Engine.Routine r in routines)
            {
                r.stopped = true;
            }
            routines.Clear();
        }
    }

    public class GameObject : Object
    {
        List<Component> components = new List<Component>();
        public Transform transform;
        public bool activeSelf = true;

        GameObject()
        {
        }

        /// <summary>
        /// A new object of the scene, with a RectTransform when one is asked for, else a Transform.
        /// </summary>
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = (Transform)Attach(Array.IndexOf(types, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform());
            Engine.objects.Add(this);
            foreach (Type t in types)
            {
                if (t != typeof(RectTransform))
                {
                    // These components get no Awake or OnEnable here until the object is enabled
                    // again, though Start still comes on the next frame; Unity sends Awake and
                    // OnEnable as the object is made.
                    Attach((Component)Activator.CreateInstance(t));
                }
            }
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            Engine.Changed(this, was);
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return null;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // Enable covers the whole object, so components already on it and its active children
            // get OnEnable once more; Unity sends Awake and OnEnable only to the added component.
            T c = (T)Attach(new T());
            if (activeInHierarchy)
            {
                Engine.Enable(this);
            }
            return c;
        }

        Component Attach(Component c)
        {
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            return c;
        }

        internal List<Component> Components
        {
            get { return components; }
        }

        internal GameObject Clone(Dictionary<object, object> map)
        {
            var copy = new GameObject();
            map[this] = copy;
            foreach (Component c in components)
            {
                map[c] = Activator.CreateInstance(c.GetType());
            }
            return copy;
        }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 position;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public void SetParent(Transform newParent)
        {
            bool was = gameObject.activeInHierarchy;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            Engine.Changed(gameObject, was);
        }

        public void SetAsFirstSibling()
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
                parentTransform.children.Insert(0, this);
            }
        }

        internal void CloneTree(Dictionary<object, object> map)
        {
            gameObject.Clone(map);
            foreach (Transform child in children)
            {
                child.CloneTree(map);
                Engine.objects.Add((GameObject)map[child.gameObject]);
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 one { get { return new Vector2(1, 1); } }
        public static Vector2 up { get { return new Vector2(0, 1); } }
        public static Vector2 right { get { return new Vector2(1, 0); } }
        public static Vector2 left { get { return new Vector2(-1, 0); } }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static bool operator ==(Vector2 a, Vector2 b) { return (a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) < 1e-10f; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public override bool Equals(object other) { return other is Vector2 v && this == v; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode(); }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }

        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static bool operator ==(Vector3 a, Vector3 b) { Vector3 d = a - b; return d.x * d.x + d.y * d.y + d.z * d.z < 1e-10f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object other) { return other is Vector3 v && this == v; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1, 1, 1, 1); } }

        public static Color operator -(Color x, Color y) { return new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a); }
        public static Color operator *(Color x, float d) { return new Color(x.r * d, x.g * d, x.b * d, x.a * d); }
    }

    public static class Mathf
    {
        public static float Round(float f) { return (float)Math.Round(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static float Abs(float f) { return Math.Abs(f); }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
    }

    public static class Application
    {
        public static int targetFrameRate;

        /// <summary>
        /// A phone when the setting UNITY_PLATFORM is Android or IPhonePlayer.
        /// </summary>
        public static bool isMobilePlatform
        {
            // Unity reads the platform it actually runs on; here only the setting decides, so any
            // other value, or no setting, counts as not mobile.
            get { return Environment.GetEnvironmentVariable("UNITY_PLATFORM") is "Android" or "IPhonePlayer"; }
        }

        public static void OpenURL(string url) { Engine.Report("url: " + url); }

        public static void Quit()
        {
            Engine.Report("application: quit");
            Engine.quit = true;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These sizes are fixed here; Unity reports the real screen or window.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
    }

    public static class GUILayout
    {
        /// <summary>
        /// Draws a button for this frame; true when the player pressed it.
        /// </summary>
        public static bool Button(string text)
        {
            Engine.guiDrawn.Add(text);
            if (Engine.guiPress == text)
            {
                Engine.guiPress = null;
                return true;
            }
            return false;
        }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] public Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        /// <summary>
        /// A trigger is only reported, not kept in parameters; in Unity it sets a parameter that
        /// the animator controller consumes.
        /// </summary>
        public void SetTrigger(string name) { Engine.Report("animation: " + this.name + " " + name); }
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public bool mute;
        public float pitch = 1;
        public AudioClip clip;

        public void Play() { PlayOneShot(clip); }

        public void PlayOneShot(AudioClip sound)
        {
            if (!mute)
            {
                Engine.Report("sound: " + sound.name + (pitch != 1 ? " pitch " + pitch.ToString("0.0") : ""));
            }
        }
    }

    /// <summary>
    /// The engine's social API; the platform behind it (Play Games) reports each call.
    /// </summary>
    public static class Social
    {
        public static LocalUser localUser = new LocalUser();

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Engine.Report("play games: achievement " + achievementID + " " + progress);
            // The callback runs before the call returns and always gets true; the real platform
            // answers later and can report failure.
            callback(true);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Engine.Report("play games: leaderboard " + board + " score " + score);
            callback(true);
        }

        public class LocalUser
        {
            public void Authenticate(Action<bool> callback)
            {
                Engine.Report("play games: signed in");
                callback(true);
            }
        }
    }

    /// <summary>
    /// The frame loop: Awake and OnEnable when an object becomes active, Start before its first
    /// frame, FixedUpdate every 0.02 s, Update, coroutines and OnGUI, on simulated time.
    /// </summary>
    public static class Engine
    {
        public static List<GameObject> objects = new List<GameObject>();
        static double time;
        static double fixedTime;
        static int frame;
        public static bool loading;
        public static bool quit;
        public static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static List<string> guiDrawn = new List<string>();
        public static string guiPress;
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal class Routine
        {
            public IEnumerator it;
            public string name;
            public bool stopped;
            public double wakeAt;
            public int wakeFrame;
        }

        /// <summary>
        /// Forgets the scene, for a fresh one.
        /// </summary>
        public static void Reset()
        {
            objects.Clear();
            time = fixedTime = frame = 0;
            quit = false;
            keysDown.Clear();
            guiDrawn.Clear();
            guiPress = null;
        }

        public static void Report(string line)
        {
            Console.WriteLine(line);
        }

        /// <summary>
        /// Ends the scene's loading: every active object gets Awake and OnEnable.
        /// </summary>
        public static void EndLoad()
        {
            loading = false;
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null && go.activeSelf)
                {
                    Enable(go);
                }
            }
        }

        internal static MethodInfo Find(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                }
                methods[(type, name)] = m;
            }
            return m;
        }

        static void Send(MonoBehaviour target, string name)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m != null)
            {
                try
                {
                    m.Invoke(target, null);
                }
                catch (TargetInvocationException e)
                {
                    Report("error: " + e.InnerException);
                }
            }
        }

        internal static void Changed(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (!was && now)
            {
                Enable(go);
            }
            else if (was && !now)
            {
                Disable(go);
            }
        }

        internal static void Enable(GameObject go)
        {
            if (loading)
            {
                return;
            }
            foreach (Component c in go.Components.ToArray())
            {
                // Here Awake waits for the component to be enabled; Unity sends Awake to a
                // disabled script too when its object becomes active.
                if (c is MonoBehaviour mb && mb.enabled)
                {
                    if (!mb.awoken)
                    {
                        mb.awoken = true;
                        Send(mb, "Awake");
                    }
                    Send(mb, "OnEnable");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Enable(child.gameObject);
                }
            }
        }

        static void Disable(GameObject go)
        {
            // No OnDisable is sent here, only coroutines are stopped; Unity calls OnDisable on
            // each enabled script as its object goes inactive.
            foreach (Component c in go.Components)
            {
                (c as MonoBehaviour)?.StopAllCoroutines();
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Disable(child.gameObject);
                }
            }
        }

        internal static void Advance(MonoBehaviour owner, Routine r)
        {
            bool more;
            try
            {
                more = r.it.MoveNext();
            }
            catch (Exception e)
            {
                Report("error: " + e);
                more = false;
            }
            if (!more || r.stopped)
            {
                owner.routines.Remove(r);
                return;
            }
            // Any yielded value other than WaitForSeconds waits one frame; Unity also honours its
            // other yield instructions, such as WaitForEndOfFrame or WaitUntil.
            r.wakeAt = time + (r.it.Current is WaitForSeconds w ? w.seconds : 0);
            r.wakeFrame = frame + 1;
        }

        static List<MonoBehaviour> Active()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
            {
                foreach (Component c in go.Components)
                {
                    if (c is MonoBehaviour mb && mb.enabled && go.activeInHierarchy)
                    {
                        list.Add(mb);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// One frame of 1/60 s.
        /// </summary>
        public static void Frame()
        {
            frame++;
            // Each frame adds 1/60 s of simulated time, whatever targetFrameRate holds; in Unity,
            // frames take real time.
            time += 1.0 / 60;
            foreach (MonoBehaviour mb in Active())
            {
                if (!mb.started)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            while (fixedTime + 0.02 <= time + 1e-9)
            {
                fixedTime += 0.02;
                foreach (MonoBehaviour mb in Active())
                {
                    Send(mb, "FixedUpdate");
                }
            }
            foreach (MonoBehaviour mb in Active())
            {
                Send(mb, "Update");
            }
            foreach (MonoBehaviour mb in Active())
            {
                foreach (Routine r in mb.routines.ToArray())
                {
                    if (!r.stopped && frame >= r.wakeFrame && time + 1e-9 >= r.wakeAt)
                    {
                        Advance(mb, r);
                    }
                }
            }
            guiDrawn.Clear();
            // OnGUI runs once per frame here; Unity calls it several times a frame, once per GUI
            // event such as layout and repaint.
            foreach (MonoBehaviour mb in Active())
            {
                Send(mb, "OnGUI");
            }
            guiPress = null;
            keysDown.Clear();
        }

        /// <summary>
        /// Frames pass until the given seconds have.
        /// </summary>
        public static void Wait(double seconds)
        {
            double end = time + seconds;
            while (time + 1e-9 < end)
            {
                Frame();
            }
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.iOS
{
    public static class Device
    {
        public static void RequestStoreReview() { Engine.Report("review: store review requested"); }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Present so that the namespace exists; the game loads no scene.
    /// </summary>
    public static class SceneManager
    {
    }
}
