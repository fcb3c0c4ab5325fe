// Plain stand-in for the Unity player loop, written for this headless build: it keeps the scene's
// objects, wakes and updates behaviours, runs coroutines, Invoke and tweens on simulated time,
// destroys objects and loads scenes. Engine is the host's side (not a Unity API): the start in
// player/ and the tests register scenes, advance frames and send input through it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Keeps root objects and registered behaviours in static lists and runs them one simulated
    /// frame per Step: Start for behaviours not yet started, then Update, tweens, coroutines, due
    /// timers, audio, LateUpdate, queued destroys, a requested scene load and the end of input.
    /// Registering a behaviour on an active object fills its empty scene fields and then calls
    /// Awake and OnEnable. Activating, enabling and destroying call the matching messages, which
    /// are found by reflection and run through Guard so that an exception is logged and the frame
    /// goes on. Pointer input goes to the nearest handlers up the parent chain of a reachable
    /// object.
    /// </summary>
    public static class Engine
    {
        /// <summary>Seconds of simulated time per frame.</summary>
        public const float FrameLength = 0.02f;

        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static int pendingScene = -1;
        internal static int activeScene = -1;

        class Timer { public float at; public Action action; public MonoBehaviour owner; public string method; }
        static readonly List<Timer> timers = new List<Timer>();

        public static bool QuitRequested { get; internal set; }
        public static int FrameCount { get; private set; }
        /// <summary>Every message Debug logged, in order, for the host and the tests.</summary>
        public static readonly List<string> Log = new List<string>();
        public static Action<string> LogWriter = s => Console.Error.WriteLine(s);

        /// <summary>Clears every object, scene and timer so a new game can be started in this process.</summary>
        public static void Reset()
        {
            foreach (GameObject go in roots.ToArray()) DestroyNow(go);
            roots.Clear(); behaviours.Clear(); pendingDestroy.Clear(); scenes.Clear(); timers.Clear();
            pendingScene = activeScene = -1;
            QuitRequested = false;
            FrameCount = 0;
            Time.Reset();
            Input.Reset();
            Log.Clear();
            DG.Tweening.DOTween.KillAll();
            SceneManagement.SceneManager.ClearHandlers();
        }

        public static void RegisterScene(int buildIndex, Action build) => scenes[buildIndex] = build;
        internal static void RequestScene(int buildIndex) => pendingScene = buildIndex;

        /// <summary>Loads a scene at once, as Unity loads the first scene at start.</summary>
        public static void LoadFirstScene(int buildIndex)
        {
            pendingScene = buildIndex;
            LoadPendingScene();
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            FrameCount++;
            // Each frame advances time by the same FrameLength, whereas Unity measures each frame
            // and its length varies.
            Time.Advance(FrameLength);
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!Live(mb) || mb.started) continue;
                mb.started = true;
                Call(mb, "Start");
            }
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (Live(mb) && mb.started) Call(mb, "Update");
            DG.Tweening.DOTween.Tick(Time.deltaTime, Time.unscaledDeltaTime); // in Update, as DOTween's own component runs
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.gameObject.activeInHierarchy && !mb.destroyed)
                    foreach (Coroutine c in mb.coroutines.ToArray()) c.Step();
            foreach (Timer t in timers.Where(t => t.at <= Time.time).ToArray())
            {
                timers.Remove(t);
                Guard(t.action);
            }
            AudioSource.TickAll();
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (Live(mb) && mb.started) Call(mb, "LateUpdate");
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
            LoadPendingScene();
            Input.EndFrame();
        }

        /// <summary>Runs frames until the given simulated seconds have passed.</summary>
        public static void Advance(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameLength - 0.0001));
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        static void LoadPendingScene()
        {
            if (pendingScene < 0) return;
            int index = pendingScene;
            pendingScene = -1;
            foreach (GameObject go in roots.ToArray())
                if (!go.keptOnLoad && !go.isAsset) DestroyNow(go);
            activeScene = index;
            // For a build index that is not in the build, Unity logs an error and keeps the
            // current scene; here the old scene's objects are already destroyed and RaiseLoaded
            // still runs.
            if (scenes.TryGetValue(index, out Action build)) build();
            else Debug.LogError("Scene with build index " + index + " is not registered");
            SceneManagement.SceneManager.RaiseLoaded(index);
        }

        static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) => roots.Remove(go);

        internal static IEnumerable<GameObject> AllObjects()
        {
            foreach (GameObject root in roots.ToArray())
                if (!root.isAsset)
                    foreach (GameObject go in Walk(root)) yield return go;
        }
        static IEnumerable<GameObject> Walk(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
                foreach (GameObject g in Walk(child.gameObject)) yield return g;
        }

        /// <summary>An active object by name, or by path from a root object.</summary>
        internal static GameObject FindActive(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.Trim('/').Split('/');
                foreach (GameObject root in roots.ToArray())
                {
                    if (root.isAsset || root.name != parts[0] || !root.activeInHierarchy) continue;
                    Transform t = root.transform.FindExisting(string.Join("/", parts.Skip(1)));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        /// <summary>
        /// The object at a path from a root ("Canvas/BaseScene/SleepButton"), active or not, without
        /// creating it. "Name" is the first child of that name, "Name#2" the second.
        /// </summary>
        public static GameObject Lookup(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject root in roots.ToArray().OrderBy(r => r.activeInHierarchy ? 0 : 1))
            {
                if (root.isAsset || root.name != parts[0]) continue;
                Transform t = root.transform;
                foreach (string part in parts.Skip(1).Where(p => p.Length > 0))
                    if ((t = Child(t, part)) == null) break;
                if (t != null) return t.gameObject;
            }
            return null;
        }

        static Transform Child(Transform parent, string part)
        {
            int hash = part.LastIndexOf('#'), n = 1;
            if (hash > 0 && int.TryParse(part.Substring(hash + 1), out int k)) (n, part) = (k, part.Substring(0, hash));
            return parent.children.Where(c => c.gameObject.name == part).Skip(n - 1).FirstOrDefault();
        }

        /// <summary>The object's name in a path: a second or later child of the same name is "Name#2", "Name#3".</summary>
        public static string PathName(Transform t)
        {
            string name = t.gameObject.name;
            int n = t.parent == null ? 1 : t.parent.children.TakeWhile(c => c != t).Count(c => c.gameObject.name == name) + 1;
            return n == 1 ? name : name + "#" + n;
        }

        public static string PathOf(Transform t) => t.parent == null ? PathName(t) : PathOf(t.parent) + "/" + PathName(t);

        public static IReadOnlyList<GameObject> Roots => roots.Where(r => !r.isAsset).ToList();

        internal static void Register(MonoBehaviour mb)
        {
            behaviours.Add(mb);
            if (mb.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.filled)
            {
                mb.filled = true;
                Cloner.FillSceneFields(mb);
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy && !mb.enabledCalled)
            {
                mb.enabledCalled = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            foreach (GameObject g in Walk(go).ToArray())
            {
                if (g != go && !g.activeSelf) continue;
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (active) Wake(mb);
                    else
                    {
                        mb.StopAllCoroutines();
                        if (mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable"); }
                    }
                }
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb, bool enabled)
        {
            if (enabled) Wake(mb);
            else if (mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable"); }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                go.destroyed = true;
                go.transform.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                roots.Remove(go);
            }
            else if (obj is Component c)
            {
                // Unity refuses to destroy a Transform and logs an error; here destroying one
                // destroys its whole GameObject.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is Transform) return;
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                if (mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable"); }
                if (mb.awoken) Call(mb, "OnDestroy");
                behaviours.Remove(mb);
                CancelInvokes(mb, null);
            }
            c.destroyed = true;
        }

        internal static void After(float delay, Action action, MonoBehaviour owner = null, string method = null) =>
            timers.Add(new Timer { at = Time.time + delay, action = action, owner = owner, method = method });
        internal static void CancelInvokes(MonoBehaviour owner, string method) =>
            timers.RemoveAll(t => t.owner == (object)owner && (method == null || t.method == method));

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                if (m != null) break;
            }
            methods[(type, name)] = m;
            return m;
        }

        static void Call(MonoBehaviour mb, string name) => CallMessage(mb, name, null, false);

        internal static void CallMessage(MonoBehaviour mb, string name, object arg, bool withArg = true)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return;
            object[] args = m.GetParameters().Length == 1 ? new[] { arg } : null;
            if (args != null && !withArg) return;
            Guard(() => m.Invoke(mb, args));
        }

        /// <summary>Runs a callback as Unity does: an exception is logged and the frame goes on.</summary>
        public static void Guard(Action action)
        {
            try { action(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- input from the host ----

        /// <summary>True when a pointer reaches the object: active, no parent group blocks raycasts, and no panel covers it.</summary>
        public static bool Reachable(GameObject go) => go != null && go.activeInHierarchy && RaycastsOn(go) && CoveredBy(go) == null;

        static bool RaycastsOn(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.gameObject.components.OfType<CanvasGroup>())
                    if (!g.blocksRaycasts) return false;
            return true;
        }

        /// <summary>
        /// The panel drawn above the object that takes the pointer, or null: an active Image with
        /// raycastTarget that stretches over its canvas, with raycasts on. Canvases draw by
        /// sortingOrder, then the order they were made; within one, later objects draw above.
        /// </summary>
        public static GameObject CoveredBy(GameObject go)
        {
            List<GameObject> drawn = roots.Where(r => !r.isAsset && r.activeInHierarchy)
                .OrderBy(r => r.components.OfType<Canvas>().Select(c => c.sortingOrder).FirstOrDefault())
                .SelectMany(Walk).Where(g => g.activeInHierarchy).ToList();
            // Unity's raycaster tests each graphic's rectangle against the pointer position; here
            // the position is ignored and only an image anchored to stretch over its whole parent
            // counts as covering.
            return drawn.Skip(drawn.IndexOf(go) + 1).FirstOrDefault(g =>
                g.components.OfType<UI.Image>().Any(i => i.enabled && i.raycastTarget) && g.transform is RectTransform r
                && r.anchorMin == Vector2.zero && r.anchorMax == Vector2.one && RaycastsOn(g));
        }

        static bool Send<T>(GameObject go, Action<T, PointerEventData> send) where T : class
        {
            if (!Reachable(go)) return false;
            var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                T[] handlers = t.gameObject.components.Where(c => c is T && (c is not Behaviour b || b.enabled)).Cast<T>().ToArray();
                if (handlers.Length == 0) continue;
                foreach (T h in handlers) Guard(() => send(h, data));
                return true;
            }
            return false;
        }

        public static bool Click(GameObject go)
        {
            // Unity sends a click only after a press and a release on the same object; here the
            // click is sent on its own, with no pointer down and no change to the mouse button
            // state.
            return Send<IPointerClickHandler>(go, (h, d) => h.OnPointerClick(d));
        }
        public static bool PointerDown(GameObject go)
        {
            Input.SetMouseDown();
            return Send<IPointerDownHandler>(go, (h, d) => h.OnPointerDown(d));
        }
        public static bool PointerEnter(GameObject go) => Send<IPointerEnterHandler>(go, (h, d) => h.OnPointerEnter(d));
        public static bool PointerExit(GameObject go) => Send<IPointerExitHandler>(go, (h, d) => h.OnPointerExit(d));
        public static void PointerUp() => Input.SetMouseUp();
    }
}
