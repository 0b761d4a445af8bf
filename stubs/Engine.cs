// Stand-in for the game engine's player loop and services (UnityEngine): frames, time, the log,
// saved settings, the screen, quitting and pressed buttons. EngineLoop is the entry that the
// example and the tests drive: Load a scene, run Frame or Run(seconds), Reset for a new scene.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameLength = 0.02f;

        internal class Invoke
        {
            public MonoBehaviour owner;
            public MethodInfo method;
            public double next;
            public float rate;
        }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<Invoke> Invokes = new List<Invoke>();
        internal static bool Loading;
        private static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();

        internal static void Register(GameObject go) => Objects.Add(go);

        public static void Load(Action build)
        {
            Loading = true;
            try
            {
                build();
            }
            finally
            {
                Loading = false;
            }
            foreach (GameObject root in Objects.Where(go => go.transform.parent == null).ToArray())
            {
                if (root.activeInHierarchy)
                {
                    Activate(root);
                }
            }
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameLength); i++)
            {
                Frame();
            }
        }

        /// <summary>
        /// Each frame advances scaled time by exactly 0.02 s times timeScale and runs FixedUpdate
        /// and the physics step at most once, unlike Unity, where frame length follows real time
        /// and FixedUpdate can run zero, one or several times a frame.
        /// </summary>
        public static void Frame()
        {
            Time.frameCount++;
            Time.deltaTime = FrameLength * Time.timeScale;
            Time.timeAsDouble += Time.deltaTime;
            StartNew();
            if (Time.timeScale > 0f)
            {
                foreach (Behaviour b in Live().Where(b => b.started))
                {
                    Call(b, "FixedUpdate");
                }
                Physics.Simulate(Time.deltaTime);
            }
            StartNew();
            foreach (Behaviour b in Live().Where(b => b.started))
            {
                Call(b, "Update");
            }
            foreach (Coroutine c in Coroutines.ToArray())
            {
                if (!c.owner || !c.owner.gameObject.activeInHierarchy)
                {
                    Coroutines.Remove(c);
                }
                else if (Time.frameCount > c.waitFrame && Time.timeAsDouble >= c.resumeTime - 1e-6 && !Step(c))
                {
                    Coroutines.Remove(c);
                }
            }
            foreach (Invoke invoke in Invokes.ToArray())
            {
                while (invoke.owner && Time.timeAsDouble >= invoke.next - 1e-6)
                {
                    invoke.next += invoke.rate;
                    Safe(() => invoke.method.Invoke(invoke.owner, null));
                }
                if (!invoke.owner)
                {
                    Invokes.Remove(invoke);
                }
            }
            DG.Tweening.ShortcutExtensions.Advance(Time.deltaTime);
            List<KeyValuePair<Object, double>> due;
            while ((due = destroys.Where(d => d.Value <= Time.timeAsDouble + 1e-6).ToList()).Count > 0)
            {
                destroys.RemoveAll(due.Contains);
                due.ForEach(d => DestroyNow(d.Key));
            }
            Input.pressed.Clear();
        }

        private static void StartNew()
        {
            foreach (Behaviour b in Live().Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
        }

        /// <summary>
        /// Objects are only flagged destroyed here, so no OnDisable or OnDestroy runs, unlike
        /// unloading a scene in Unity; time and frame count are not reset.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in Objects)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            Objects.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            destroys.Clear();
            Time.timeScale = 1f;
            Screen.fullScreen = false;
            Screen.SetResolution(1280, 720, false);
        }

        private static IEnumerable<Behaviour> Live() =>
            Objects.ToArray().SelectMany(go => go.components.ToArray()).OfType<Behaviour>()
                .Where(b => !b.destroyed && b.awoken && b.enabledField && b.gameObject.activeInHierarchy);

        internal static bool Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext())
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
            c.waitFrame = Time.frameCount;
            // Every yielded value other than WaitForSeconds, including a nested IEnumerator or a
            // started Coroutine, resumes on the next frame here, unlike Unity, which waits for a
            // nested routine to finish.
            c.resumeTime = c.routine.Current is WaitForSeconds w ? Time.timeAsDouble + w.seconds : double.NegativeInfinity;
            return true;
        }

        internal static MethodInfo FindMessage(Type type, string name)
        {
            string key = type.FullName + "." + name;
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name);
                }
                messages[key] = method;
            }
            return method;
        }

        internal static void Call(Behaviour b, string name, params object[] args)
        {
            MethodInfo method = FindMessage(b.GetType(), name);
            if (method != null && !b.destroyed)
            {
                Safe(() => method.Invoke(b, method.GetParameters().Length == 0 ? null : args));
            }
        }

        internal static void Safe(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }

        internal static void Wake(Component component)
        {
            if (!(component is Behaviour b))
            {
                return;
            }
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabledField && !b.enabledCalled && !b.destroyed)
            {
                b.enabledCalled = true;
                Call(b, "OnEnable");
            }
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy || go.destroyed)
            {
                return;
            }
            go.components.ToList().ForEach(Wake);
            foreach (Transform child in go.transform)
            {
                Activate(child.gameObject);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            Coroutines.RemoveAll(c => c.owner.gameObject == go);
            foreach (Behaviour b in go.components.OfType<Behaviour>().ToList())
            {
                SetEnabledState(b, false);
            }
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        internal static void SetEnabledState(Behaviour b, bool on)
        {
            if (on && !b.enabledCalled)
            {
                b.enabledCalled = true;
                Call(b, "OnEnable");
            }
            else if (!on && b.enabledCalled)
            {
                b.enabledCalled = false;
                Call(b, "OnDisable");
            }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (!(obj is null))
            {
                destroys.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + t));
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    Deactivate(go);
                }
                SendDestroy(go);
                go.transform.SetParent(null, false);
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b)
                {
                    SetEnabledState(b, false);
                    if (b.awoken)
                    {
                        Call(b, "OnDestroy");
                    }
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        private static void SendDestroy(GameObject go)
        {
            foreach (Behaviour b in go.components.OfType<Behaviour>().Where(b => b.awoken).ToList())
            {
                Call(b, "OnDestroy");
            }
            foreach (Transform child in go.transform)
            {
                SendDestroy(child.gameObject);
            }
            go.destroyed = true;
            go.components.ForEach(c => c.destroyed = true);
            Objects.Remove(go);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        public static double timeAsDouble { get; internal set; }
        public static float time => (float)timeAsDouble;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class PlayerPrefs
    {
        private static string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ??
            System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "kart-battle", "settings.prefs");
        private static Dictionary<string, string> values;

        public static string FilePath
        {
            get { return path; }
            set { path = value; values = null; }
        }

        private static Dictionary<string, string> Values =>
            values ??= File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();

        public static int GetInt(string key) => Values.TryGetValue(key, out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : 0;
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));

        /// <summary>
        /// Every set rewrites the whole file at once, unlike Unity, which keeps changes in memory
        /// until PlayerPrefs.Save or a normal quit.
        /// </summary>
        private static void Set(string key, string value)
        {
            Values[key] = value;
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path)));
            File.WriteAllLines(path, Values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Screen
    {
        public static bool fullScreen { get; set; }
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;

        /// <summary>
        /// The new size shows in width and height at once, unlike Unity, which applies a resolution
        /// change only when the current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen)
        {
            width = w;
            height = h;
            fullScreen = fullscreen;
        }
    }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>
        /// Only raises quitting; the loop and the program keep running, unlike Unity, where a built
        /// player shuts down.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    public static class Input
    {
        internal static readonly HashSet<string> pressed = new HashSet<string>();

        /// <summary>
        /// Any button name is accepted and unknown names give false here, unlike Unity, which
        /// throws an ArgumentException for a button not set up in the Input Manager.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => pressed.Contains(buttonName);

        // For the example and the tests: the button is down during the next frame.
        public static void PressButton(string buttonName) => pressed.Add(buttonName);
    }
}
