// Stand-in for the Unity engine's player loop: scenes and prefabs registered as code, the messages
// Unity sends to scripts, coroutines, delayed destroys and the frame the start program runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<float, Object>> doomed = new List<KeyValuePair<float, Object>>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int building;
        internal static string sceneName, pendingScene;
        internal static AsyncOperation sceneLoad;

        /// <summary>Set by Application.Quit.</summary>
        public static bool quit;
        /// <summary>What the device camera sees; every camera renders it, stretched to its target.</summary>
        public static Texture2D cameraPicture;
        public static Action<string> log = Console.WriteLine;
        /// <summary>Exceptions thrown by scripts, which Unity logs and goes on.</summary>
        public static readonly List<Exception> errors = new List<Exception>();

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        public static void RegisterPrefab(string path, Func<GameObject> build) { prefabs[path] = build; }

        internal static Object LoadPrefab(string path)
        {
            Func<GameObject> build;
            return prefabs.TryGetValue(path, out build) ? new GameObject(path, build) : null;
        }

        internal static GameObject Instantiate(GameObject original) { return Build(original.prefab); }

        public static void LoadScene(string name)
        {
            // Every root object is destroyed here, whereas Unity would keep those marked with
            // DontDestroyOnLoad, which this stub has no way to mark.
            foreach (GameObject g in objects.Where(g => g.transform.parent == null).ToArray())
            {
                DestroyNow(g);
            }
            coroutines.Clear();
            doomed.Clear();
            sceneLoad = null;
            sceneName = name;
            Build(() => { scenes[name](); return (GameObject)null; });
        }

        static T Build<T>(Func<T> build)
        {
            building++;
            T result;
            try
            {
                result = build();
            }
            finally
            {
                building--;
            }
            foreach (Component c in objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => !c.awake).ToArray())
            {
                Wake(c);
            }
            return result;
        }

        /// <summary>Runs frames of 1/30 s of game time for that many seconds.</summary>
        public static void Run(float seconds)
        {
            // Every frame lasts a fixed 1/30 s, unlike Unity, whose deltaTime follows real frame
            // time; Run(1) gives ceil(29.999) = 30 frames and Run(0.05) gives ceil(1.499) = 2.
            for (int i = 0; i < Math.Ceiling(seconds * 30 - 0.001) && !quit; i++)
            {
                Frame(1f / 30);
            }
        }

        public static void Frame(float dt)
        {
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            Behaviour[] live = Live<Behaviour>().Where(b => b.enabled).ToArray();
            foreach (Behaviour b in live.Where(b => !b.started && b && b.enabled && b.gameObject.activeInHierarchy))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (Behaviour b in live.Where(b => b && b.enabled && b.gameObject.activeInHierarchy))
            {
                Send(b, "Update");
            }
            // No FixedUpdate, LateUpdate or OnGUI is sent: after Update come only coroutines,
            // scene-load progress and end-of-frame coroutines, whereas Unity's frame calls those
            // messages too.
            Resume(false);
            if (sceneLoad != null)
            {
                // Progress grows by 0.1 a frame whatever the scene, so it reaches 0.9 on the ninth
                // frame, unlike Unity, where it follows the real load.
                sceneLoad.progress = Math.Min(sceneLoad.progress + 0.1f, 0.9f);
                if (sceneLoad.progress >= 0.9f && sceneLoad.allowSceneActivation)
                {
                    pendingScene = sceneLoad.scene;
                }
            }
            Resume(true);
            foreach (var d in doomed.Where(d => d.Key <= Time.time).ToArray())
            {
                doomed.Remove(d);
                DestroyNow(d.Value);
            }
            if (pendingScene != null)
            {
                string next = pendingScene;
                pendingScene = null;
                LoadScene(next);
            }
            Input.EndFrame();
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.owner || !c.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(c);
                    continue;
                }
                object w = c.waitFor;
                bool ready = w is WaitForEndOfFrame ? endOfFrame
                    : !endOfFrame && (w is WaitForSeconds ? Time.time >= c.resumeAt
                    : w is Coroutine ? ((Coroutine)w).done
                    : w is AsyncOperation ? ((AsyncOperation)w).isDone
                    : c.frame < Time.frameCount);
                if (ready && coroutines.Contains(c))
                {
                    Step(c);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Fail(e);
                more = false;
            }
            if (!more)
            {
                c.done = true;
                coroutines.Remove(c);
                return;
            }
            // Resumed in the order they yielded, as Unity's delayed calls are.
            coroutines.Remove(c);
            coroutines.Add(c);
            c.waitFor = c.routine.Current;
            c.frame = Time.frameCount;
            WaitForSeconds wait = c.waitFor as WaitForSeconds;
            if (wait != null)
            {
                c.resumeAt = Time.time + wait.seconds;
            }
        }

        internal static void Wake(Component c)
        {
            if (building > 0 || c is Transform || !c.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!c.awake)
            {
                c.awake = true;
                Send(c, "Awake");
            }
            Behaviour b = c as Behaviour;
            if (b != null && b.enabled && c)
            {
                Send(c, "OnEnable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (building == 0 && was != go.activeInHierarchy)
            {
                Toggle(go, !was);
            }
        }

        static void Toggle(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (active)
                {
                    Wake(c);
                }
                else if (c.awake && c is Behaviour && ((Behaviour)c).enabled)
                {
                    Send(c, "OnDisable");
                }
            }
            foreach (Transform child in go.transform.children.ToArray().Where(t => t.gameObject.activeSelf))
            {
                Toggle(child.gameObject, active);
            }
        }

        /// <summary>Calls a script's method by name, private ones included, as Unity's messages do.</summary>
        internal static void Send(Component c, string name, object arg = null)
        {
            MethodInfo m;
            if (!methods.TryGetValue((c.GetType(), name), out m))
            {
                for (Type t = c.GetType(); m == null && t != null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                }
                methods[(c.GetType(), name)] = m;
            }
            if (m == null)
            {
                return;
            }
            ParameterInfo[] ps = m.GetParameters();
            try
            {
                object result = m.Invoke(c, ps.Length == 0 ? null : new[] { arg == null ? null : ps[0].ParameterType.IsEnum ? Enum.Parse(ps[0].ParameterType, arg.ToString()) : Convert.ChangeType(arg, ps[0].ParameterType) });
                IEnumerator routine = result as IEnumerator;
                // Any message returning IEnumerator becomes a coroutine here, Awake and Update
                // included, whereas Unity allows this for Start but not for Awake or Update.
                if (routine != null && c is MonoBehaviour)
                {
                    StartCoroutine((MonoBehaviour)c, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Fail(e.InnerException);
            }
        }

        static void Fail(Exception e)
        {
            errors.Add(e);
            log("Exception: " + e);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj)
            {
                doomed.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            GameObject g = obj as GameObject;
            Component c = obj as Component;
            if (g != null)
            {
                if (g.activeInHierarchy && building == 0)
                {
                    Toggle(g, false);
                }
                foreach (Transform t in g.transform.Walk().ToArray())
                {
                    foreach (Component each in t.gameObject.components)
                    {
                        if (each.awake)
                        {
                            Send(each, "OnDestroy");
                        }
                        each.destroyed = true;
                    }
                    t.gameObject.destroyed = true;
                    objects.Remove(t.gameObject);
                }
                g.transform.parent?.children.Remove(g.transform);
            }
            else if (c != null)
            {
                if (c.awake && c is Behaviour && ((Behaviour)c).enabled && c.gameObject.activeInHierarchy)
                {
                    Send(c, "OnDisable");
                }
                if (c.awake)
                {
                    Send(c, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }

        internal static IEnumerable<T> Live<T>()
        {
            return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        /// <summary>The renderer's stand-in: the device camera's picture stretched to w x h, or the background colour.</summary>
        internal static Color[] Picture(int w, int h, Color background)
        {
            Color[] pixels = new Color[w * h];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    pixels[y * w + x] = cameraPicture == null ? background
                        : cameraPicture.GetPixel(x * cameraPicture.width / w, y * cameraPicture.height / h);
                }
            }
            return pixels;
        }

        /// <summary>One frame with these fingers down; a finger not down the frame before begins.</summary>
        public static void Touch(params Vector2[] points)
        {
            // Fingers are matched to the last frame's by index, and a lifted finger simply
            // disappears, whereas Unity tracks fingerId and reports TouchPhase.Ended for a frame.
            Input.touches = points.Select((p, i) => i < Input.last.Length
                ? new Touch { position = p, deltaPosition = p - Input.last[i].position, phase = TouchPhase.Moved }
                : new Touch { position = p, phase = TouchPhase.Began }).ToArray();
            Frame(1f / 30);
        }

        public static void Key(KeyCode key)
        {
            Input.keys.Add(key);
            Frame(1f / 30);
        }

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
