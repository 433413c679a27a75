// The host side of the Unity engine stand-in: the world of objects, one frame of Unity's player
// loop, scene loading through layouts the host registers, prefabs, the log, and a reset between
// tests. This is not a Unity API; the host program and the tests call it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal const int DontDestroyOnLoadHandle = -1;
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<Component> _components = new List<Component>();
        private static readonly List<MonoBehaviour> _pendingStarts = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, float>> _pendingDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly List<KeyValuePair<string, AsyncOperation>> _pendingLoads = new List<KeyValuePair<string, AsyncOperation>>();
        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<int, string> _scenePaths = new Dictionary<int, string>();
        private static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
        private static int _layoutDepth;
        private static int _nextSceneHandle = 1;
        private static double _fixedAccumulator;
        private static bool _inFrame;

        /// <summary>Every line the game logged, in order.</summary>
        public static readonly List<string> LogLines = new List<string>();

        /// <summary>Exceptions thrown by the game's code while the engine called it.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Where log lines go as they are written (the example prints them).</summary>
        public static Action<string> LogWriter;

        /// <summary>Set by Application.Quit: the host loop should end.</summary>
        public static bool QuitRequested { get; internal set; }

        internal static int ActiveSceneHandle { get; private set; } = 1;

        public static void SetScreenSize(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        /// <summary>Registers the method that creates a scene's objects, by scene name or path.</summary>
        public static void RegisterScene(string nameOrPath, Action layout)
        {
            _scenes[nameOrPath] = layout;
        }

        /// <summary>Makes a prefab: an object outside every scene that Instantiate copies. With a path,
        /// Resources.Load finds it there.</summary>
        public static GameObject CreatePrefab(string name, Action<GameObject> build, string resourcesPath = null)
        {
            GameObject prefab;
            using (Layout())
            {
                prefab = new GameObject(name);
                build(prefab);
                MarkAsset(prefab);
            }
            if (resourcesPath != null)
            {
                _prefabs[resourcesPath] = prefab;
            }
            return prefab;
        }

        private static void MarkAsset(GameObject go)
        {
            go.isAsset = true;
            foreach (Transform child in go.transform.children)
            {
                MarkAsset(child.gameObject);
            }
        }

        internal static GameObject FindPrefab(string path)
        {
            GameObject prefab;
            return _prefabs.TryGetValue(path, out prefab) ? prefab : null;
        }

        /// <summary>While a layout is open, new objects wait with Awake and OnEnable until it closes,
        /// as the objects of a scene do while it loads.</summary>
        public static IDisposable Layout()
        {
            _layoutDepth++;
            return new LayoutScope();
        }

        private sealed class LayoutScope : IDisposable
        {
            private bool _closed;

            public void Dispose()
            {
                if (_closed)
                {
                    return;
                }
                _closed = true;
                if (--_layoutDepth == 0)
                {
                    foreach (GameObject root in SceneObjects().Where(g => g.transform.parent == null).ToList())
                    {
                        Reconcile(root);
                    }
                }
            }
        }

        /// <summary>Runs one frame in Unity's order: time, input, pending Awake/OnEnable/Start, fixed
        /// steps with physics, Update, coroutines, LateUpdate, visibility, OnGUI, end of frame,
        /// destroys, scene loads.</summary>
        public static void RunFrame()
        {
            _inFrame = true;
            try
            {
                // What the host's calls destroyed between frames goes first, as at the end of the
                // frame in which the event system would have delivered those calls.
                ProcessDestroys();
                // Each frame lasts exactly Time.frameDelta and unscaled, real and scaled time all
                // advance by it; in Unity deltaTime follows each frame's real length and
                // realtimeSinceStartup the wall clock.
                float dt = Time.frameDelta;
                Time.frameCount++;
                Time.unscaledTime += dt;
                Time.realtimeSinceStartup += dt;
                Time.time += dt * Time.timeScale;
                Input.BeginFrame();
                RunStarts();
                _fixedAccumulator += dt * Time.timeScale;
                // Unity caps a frame's fixed steps through Time.maximumDeltaTime; here a long
                // frame runs every step it owes, and the small tolerance keeps a step from
                // slipping to the next frame on a rounding error.
                while (_fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
                {
                    _fixedAccumulator -= Time.fixedDeltaTime;
                    Time.fixedTime += Time.fixedDeltaTime;
                    Time.inFixedStep = true;
                    try
                    {
                        Call("FixedUpdate");
                        Physics2D.FixedStep(Time.fixedDeltaTime);
                        foreach (Coroutine c in Coroutines())
                        {
                            c.MarkFixedStep();
                        }
                        Resume(Coroutine.Phase.FixedUpdate);
                    }
                    finally
                    {
                        Time.inFixedStep = false;
                    }
                }
                RunStarts();
                Call("Update");
                Resume(Coroutine.Phase.Frame);
                RunInvokes();
                foreach (Component c in _components.ToList())
                {
                    if (!c.destroyed && c.enabledNow)
                    {
                        c.EngineUpdate();
                    }
                }
                Call("LateUpdate");
                UpdateVisibility();
                // Sent once a frame here; Unity can call OnGUI several times a frame, once per GUI
                // event.
                Call("OnGUI");
                Resume(Coroutine.Phase.EndOfFrame);
                ProcessDestroys();
                ProcessSceneLoads();
            }
            finally
            {
                _inFrame = false;
            }
        }

        public static void Step(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                RunFrame();
            }
        }

        /// <summary>Runs frames for that much unscaled time.</summary>
        public static void RunSeconds(float seconds)
        {
            Step(Mathf.Max(1, Mathf.RoundToInt(seconds / Time.frameDelta)));
        }

        /// <summary>Sends OnApplicationQuit and writes PlayerPrefs, as the player does when it closes.</summary>
        public static void Shutdown()
        {
            // Unity then destroys the remaining objects, sending OnDisable and OnDestroy; this
            // stub sends neither.
            Call("OnApplicationQuit", requireStarted: false);
            PlayerPrefs.Save();
        }

        /// <summary>Destroys every object and forgets scenes, prefabs, time, input and settings, for
        /// the next test. PlayerPrefs are read again from their file.</summary>
        public static void Reset()
        {
            foreach (GameObject go in _objects.Where(g => g.transform.parent == null && !g.destroyed).ToList())
            {
                DestroyNow(go);
            }
            _objects.Clear();
            _components.Clear();
            _pendingStarts.Clear();
            _pendingDestroys.Clear();
            _pendingLoads.Clear();
            _scenes.Clear();
            _scenePaths.Clear();
            _prefabs.Clear();
            LogLines.Clear();
            Exceptions.Clear();
            LogWriter = null;
            _layoutDepth = 0;
            _fixedAccumulator = 0;
            ActiveSceneHandle = _nextSceneHandle++;
            QuitRequested = false;
            Time.Reset();
            Time.frameDelta = 1f / 60f;
            Input.Reset();
            Screen.Reset();
            QualitySettings.Reset();
            Resources.Reset();
            SceneManager.Reset();
            PlayerPrefs.Reload();
            Physics2D.ResetWorld();
            Caching.ClearCache();
            Social.AchievementsUIShown = 0;
            // A fixed seed makes each test draw the same numbers; Unity seeds its generator
            // differently at each start.
            Random.InitState(12345);
        }

        internal static void WriteLog(string line)
        {
            LogLines.Add(line);
            LogWriter?.Invoke(line);
        }

        internal static void Register(GameObject go)
        {
            go.sceneHandle = ActiveSceneHandle;
            _objects.Add(go);
        }

        internal static void Register(Component component)
        {
            _components.Add(component);
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return _objects.Where(g => !g.destroyed && !g.isAsset);
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in SceneObjects().Where(g => g.activeInHierarchy).ToList())
            {
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go.LiveComponents.Where(type.IsInstanceOfType).ToList())
                {
                    yield return c;
                }
            }
        }

        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            return _components.OfType<MonoBehaviour>().ToList();
        }

        private static IEnumerable<Coroutine> Coroutines()
        {
            return Behaviours().SelectMany(b => b.coroutines.ToList()).ToList();
        }

        /// <summary>Brings the object and its children in line with their active and enabled flags:
        /// Awake on first activation, then OnEnable or OnDisable as they change. Inside a layout
        /// this waits until the layout closes.</summary>
        internal static void Reconcile(GameObject go)
        {
            if (_layoutDepth > 0 || go.isAsset)
            {
                return;
            }
            bool active = go.activeInHierarchy;
            foreach (Component c in go.components.ToList())
            {
                if (c.destroyed)
                {
                    continue;
                }
                var behaviour = c as MonoBehaviour;
                if (active && !c.awoken)
                {
                    c.awoken = true;
                    if (behaviour != null)
                    {
                        Messages.Send(behaviour, "Awake");
                    }
                }
                bool shouldBeEnabled = !c.destroyed && go.activeInHierarchy && c.IsEnabledSelf;
                if (shouldBeEnabled && !c.enabledNow)
                {
                    c.enabledNow = true;
                    c.EngineEnable();
                    if (behaviour != null)
                    {
                        Messages.Send(behaviour, "OnEnable");
                        if (!behaviour.started && !_pendingStarts.Contains(behaviour))
                        {
                            _pendingStarts.Add(behaviour);
                        }
                    }
                }
                else if (!shouldBeEnabled && c.enabledNow)
                {
                    c.enabledNow = false;
                    c.EngineDisable();
                    if (behaviour != null)
                    {
                        Messages.Send(behaviour, "OnDisable");
                    }
                }
                if (behaviour != null && !go.activeInHierarchy)
                {
                    behaviour.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                Reconcile(child.gameObject);
            }
        }

        private static void RunStarts()
        {
            while (_pendingStarts.Count > 0)
            {
                List<MonoBehaviour> starting = _pendingStarts.ToList();
                _pendingStarts.Clear();
                foreach (MonoBehaviour b in starting)
                {
                    if (!b.destroyed && b.enabledNow && !b.started)
                    {
                        b.started = true;
                        Messages.Send(b, "Start");
                    }
                }
            }
        }

        private static void Call(string message, bool requireStarted = true)
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (!b.destroyed && b.enabledNow && (b.started || !requireStarted))
                {
                    Messages.Send(b, message);
                }
            }
        }

        /// <summary>Sends a message with one argument to every script on the object, as Unity sends
        /// physics messages (disabled scripts included).</summary>
        internal static void SendToObject(GameObject go, string message, object arg)
        {
            foreach (MonoBehaviour b in go.LiveComponents.OfType<MonoBehaviour>().ToList())
            {
                if (go.activeInHierarchy && !b.destroyed)
                {
                    Messages.Send(b, message, arg, true);
                }
            }
        }

        private static void Resume(Coroutine.Phase phase)
        {
            foreach (Coroutine c in Coroutines())
            {
                if (c.Ready(phase))
                {
                    c.Advance();
                }
            }
        }

        private static void RunInvokes()
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                foreach (var due in b.invokes.Where(i => i.Value <= Time.time).ToList())
                {
                    b.invokes.Remove(due);
                    if (!b.destroyed && b.gameObject.activeInHierarchy)
                    {
                        Messages.Send(b, due.Key);
                    }
                }
            }
        }

        private static void UpdateVisibility()
        {
            // Only Camera.main counts, and only through a 2D overlap of bounds; Unity counts a
            // renderer as visible to any camera, the Scene view included, by its frustum.
            Camera camera = Camera.main;
            Bounds? view = camera == null ? (Bounds?)null : camera.ViewBounds;
            foreach (Renderer r in _components.OfType<Renderer>().ToList())
            {
                if (r.destroyed)
                {
                    continue;
                }
                bool visible = view != null && r.enabledNow && r.bounds.Intersects(view.Value);
                if (visible != r.wasVisible)
                {
                    r.wasVisible = visible;
                    foreach (MonoBehaviour b in r.gameObject.LiveComponents.OfType<MonoBehaviour>().ToList())
                    {
                        if (b.enabledNow)
                        {
                            Messages.Send(b, visible ? "OnBecameVisible" : "OnBecameInvisible");
                        }
                    }
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            _pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void ProcessDestroys()
        {
            foreach (var due in _pendingDestroys.Where(d => d.Value <= Time.time).ToList())
            {
                _pendingDestroys.Remove(due);
                if (!due.Key.destroyed)
                {
                    DestroyNow(due.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                DisableForDestroy(go);
                DestroyHierarchy(go);
                if (go.transform.parentTransform != null)
                {
                    go.transform.parentTransform.children.Remove(go.transform);
                }
                _objects.RemoveAll(o => o.destroyed);
                _components.RemoveAll(c => c.destroyed);
            }
            else if (obj is Component component)
            {
                // Unity logs an error when asked to destroy a Transform; here the call is ignored
                // without a message.
                if (component is Transform)
                {
                    return;
                }
                DestroyComponent(component);
                component.owner.components.Remove(component);
                _components.Remove(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DisableForDestroy(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                if (c.enabledNow)
                {
                    c.enabledNow = false;
                    c.EngineDisable();
                    if (c is MonoBehaviour b)
                    {
                        Messages.Send(b, "OnDisable");
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                DisableForDestroy(child.gameObject);
            }
        }

        private static void DestroyHierarchy(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToList())
            {
                DestroyHierarchy(child.gameObject);
            }
            foreach (Component c in go.components.ToList())
            {
                DestroyComponent(c);
            }
            go.destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            if (c.enabledNow)
            {
                c.enabledNow = false;
                c.EngineDisable();
                if (c is MonoBehaviour disabled)
                {
                    Messages.Send(disabled, "OnDisable");
                }
            }
            if (c is MonoBehaviour b)
            {
                b.StopAllCoroutines();
                if (b.awoken)
                {
                    Messages.Send(b, "OnDestroy");
                }
            }
            c.destroyed = true;
        }

        internal static AsyncOperation RequestSceneLoad(string sceneName)
        {
            var operation = new AsyncOperation();
            _pendingLoads.Add(new KeyValuePair<string, AsyncOperation>(sceneName, operation));
            if (!_inFrame)
            {
                ProcessSceneLoads();
            }
            return operation;
        }

        internal static string ScenePath(int handle)
        {
            string path;
            return _scenePaths.TryGetValue(handle, out path) ? path : handle == DontDestroyOnLoadHandle ? "DontDestroyOnLoad" : "";
        }

        private static string FindSceneKey(string name)
        {
            if (_scenes.ContainsKey(name))
            {
                return name;
            }
            return _scenes.Keys.FirstOrDefault(k => System.IO.Path.GetFileNameWithoutExtension(k) == name
                || System.IO.Path.GetFileNameWithoutExtension(name) == k);
        }

        private static void ProcessSceneLoads()
        {
            while (_pendingLoads.Count > 0)
            {
                var load = _pendingLoads[0];
                _pendingLoads.RemoveAt(0);
                string key = FindSceneKey(load.Key);
                if (key == null)
                {
                    Debug.LogError("Scene '" + load.Key + "' couldn't be loaded because it has not been added to the build settings");
                    continue;
                }
                Scene previous = SceneManager.GetActiveScene();
                foreach (GameObject root in SceneObjects().Where(g => g.transform.parent == null && g.sceneHandle != DontDestroyOnLoadHandle).ToList())
                {
                    DestroyNow(root);
                }
                _pendingDestroys.RemoveAll(d => d.Key.destroyed);
                ActiveSceneHandle = _nextSceneHandle++;
                _scenePaths[ActiveSceneHandle] = key.Contains("/") ? key : load.Key;
                using (Layout())
                {
                    _scenes[key]();
                }
                SceneManager.RaiseLoaded(previous, SceneManager.GetActiveScene());
                load.Value.Finish();
            }
        }
    }
}
