// Stands in for the Unity player: scenes, frames, the player loop, lifecycle calls, scene-file filling and Instantiate.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public static Dictionary<string, int> Layers = new();
        internal static List<GameObject> objects = new();
        internal static List<Component> all = new();
        internal static List<Behaviour> behs = new();
        internal static List<Coroutine> routines = new();
        internal static List<(string name, Action build)> scenes = new();
        static List<Action> queued = new();
        internal static int frame;
        internal static bool inStep, inEof;
        internal static double now;
        internal static Scene active = new(-1, "");
        static int pending = -1;
        static AsyncOperation pendingOp;

        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int AWAKE = 0, ENABLE = 1, START = 2, UPDATE = 3, FIXED = 4, LATE = 5, DISABLE = 6, DESTROY = 7;
        static readonly string[] names = { "Awake", "OnEnable", "Start", "Update", "FixedUpdate", "LateUpdate", "OnDisable", "OnDestroy" };
        static Dictionary<Type, MethodInfo[]> cache = new();

        public static void AddScene(string name, Action build) => scenes.Add((name, build));
        public static void NextFrame(Action action) { lock (queued) queued.Add(action); }
        public static IEnumerable<T> FindAll<T>() where T : Component => all.Where(c => !c.dead).OfType<T>().ToList();

        public static void Reset()
        {
            foreach (var g in objects.ToArray()) if (!g.dead && g.tf.parentT == null) Kill(g);
            objects.Clear(); all.Clear(); behs.Clear(); routines.Clear(); scenes.Clear();
            lock (queued) queued.Clear();
            PlayerPrefs.DeleteAll();
            Layers = new();
            now = 0; frame = 0; Time.deltaTime = 0; pending = -1; pendingOp = null;
            active = new(-1, "");
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Application.systemLanguage = Application.Language();
            Screen.width = 1080; Screen.height = 1920;
        }

        public static void Step(float deltaTime = 0.02f)
        {
            frame++; inStep = true; Time.deltaTime = deltaTime; now += deltaTime;
            try
            {
                Action[] acts;
                lock (queued) { acts = queued.ToArray(); queued.Clear(); }
                foreach (var a in acts)
                    try { a(); } catch (Exception e) { Debug.LogException(e); }
                var snap = behs.ToArray();
                foreach (var b in snap) if (b.live && !b.started) { b.started = true; Call(b, START); }
                // FixedUpdate runs exactly once per Step whatever deltaTime is, whereas Unity runs
                // it zero or more times a frame on a fixed timestep.
                foreach (var b in snap) if (b.live && b.started) Call(b, FIXED);
                foreach (var c in all.ToArray()) if (c is Rigidbody r && !r.dead && r.go.activeInHierarchy) r.Tick(deltaTime);
                foreach (var b in snap) if (b.live && b.started) Call(b, UPDATE);
                RunRoutines(false);
                foreach (var b in snap) if (b.live && b.started) Call(b, LATE);
                inEof = true;
                RunRoutines(true);
                inEof = false;
                var op = pendingOp;
                if (op != null && (op.progress < 0.9f || !op.allowSceneActivation))
                    op.progress = Math.Min(0.9f, op.progress + 0.45f);
                else if (pending >= 0)
                {
                    int i = pending;
                    pending = -1; pendingOp = null;
                    Switch(i);
                    if (op != null) { op.done = true; op.progress = 1f; }
                }
                objects.RemoveAll(g => g.dead); all.RemoveAll(c => c.dead); behs.RemoveAll(b => b.dead);
            }
            finally { inStep = inEof = false; }
        }

        public static void RunFor(float seconds, float deltaTime = 0.02f) { for (double end = now + seconds - deltaTime * 0.5; now < end;) Step(deltaTime); }

        public static bool RunUntil(Func<bool> done, float maxSeconds = 30f, float deltaTime = 0.02f)
        {
            double end = now + maxSeconds - deltaTime * 0.5;
            while (!done())
            {
                if (now >= end) return false;
                Step(deltaTime);
                Thread.Sleep(1);
            }
            return true;
        }

        /// <summary>Blank children the setup replaced are dropped before anything wakes.</summary>
        public static T Add<T>(GameObject go, Action<T> setup = null) where T : Component
        {
            var c = (T)Create(go, typeof(T));
            var made = new List<(FieldInfo f, GameObject g, object v)>();
            Fill(c, new HashSet<Type> { typeof(T) }, made);
            setup?.Invoke(c);
            foreach (var m in made) if (!ReferenceEquals(m.f.GetValue(c), m.v)) Kill(m.g);
            Wake(c);
            foreach (var m in made) if (Object.Alive(m.g) && m.g.activeInHierarchy) SetLive(m.g, true);
            return c;
        }

        static void Fill(Component c, HashSet<Type> chain, List<(FieldInfo, GameObject, object)> made)
        {
            for (var t = c.GetType(); !t.Namespace?.StartsWith("UnityEngine") ?? true; t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || f.GetValue(c) != null)
                        continue;
                    var ft = f.FieldType;
                    object v = null;
                    GameObject g = null;
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
                    else if (ft == typeof(GameObject)) v = g = Child(c, f.Name);
                    else if (typeof(Transform).IsAssignableFrom(ft)) v = (g = Child(c, f.Name)).tf;
                    else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)
                    {
                        var k = Create(g = Child(c, f.Name), ft);
                        if (chain.Add(ft)) { Fill(k, chain, null); chain.Remove(ft); }
                        v = k;
                    }
                    else if (typeof(Object).IsAssignableFrom(ft) && !ft.IsAbstract && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        // An empty asset field, such as a Sprite or Material, gets a blank asset
                        // named after the field, whereas Unity leaves it null.
                        var a = (Object)Activator.CreateInstance(ft);
                        a.name = f.Name;
                        v = a;
                    }
                    if (v == null) continue;
                    f.SetValue(c, v);
                    if (g != null) made?.Add((f, g, v));
                }
        }

        static GameObject Child(Component c, string name)
        {
            var g = new GameObject(name);
            g.tf.parentT = c.go.tf;
            c.go.tf.kids.Add(g.tf);
            return g;
        }

        internal static GameObject GoOf(Object o) => o as GameObject ?? (o as Component)?.go;

        internal static Component Create(GameObject g, Type t) { var c = (Component)Activator.CreateInstance(t, true); Attach(g, c); return c; }

        internal static void Attach(GameObject g, Component c)
        {
            c.go = g;
            g.comps.Add(c);
            g.tf ??= c as Transform;
            all.Add(c);
            if (c is Behaviour b) behs.Add(b);
        }

        internal static void Call(Behaviour b, int k)
        {
            var t = b.GetType();
            if (!cache.TryGetValue(t, out var ms))
            {
                cache[t] = ms = new MethodInfo[names.Length];
                for (int i = 0; i < ms.Length; i++)
                    for (var x = t; x != null && ms[i] == null; x = x.BaseType)
                        ms[i] = x.GetMethod(names[i], Fields, null, Type.EmptyTypes, null);
            }
            // A message declared as IEnumerator, such as a coroutine Start, only creates its
            // iterator here and its body never runs, whereas Unity runs it as a coroutine.
            try { ms[k]?.Invoke(b, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Wake(Component c)
        {
            if (c is not Behaviour b || b.dead || !b.go.activeInHierarchy) return;
            if (!b.awoken) { b.awoken = true; Call(b, AWAKE); }
            if (b.enabled && !b.live && !b.dead && b.go.activeInHierarchy) { b.live = true; Call(b, ENABLE); }
        }

        internal static void Sleep(Component c, bool stop)
        {
            if (c is Behaviour b && b.live) { b.live = false; Call(b, DISABLE); }
            if (stop && c is MonoBehaviour m) StopAll(m);
        }

        internal static void SetLive(GameObject g, bool on)
        {
            foreach (var c in g.comps.ToArray()) if (on) Wake(c); else Sleep(c, true);
            foreach (var k in g.tf.kids.ToArray()) if (k.go.self) SetLive(k.go, on);
        }

        internal static void StopAll(MonoBehaviour m) { foreach (var r in routines) if (r.owner == (object)m) r.done = true; }

        static void RunRoutines(bool eofPhase)
        {
            foreach (var c in routines.ToArray())
            {
                if (c.done) continue;
                if (!Object.Alive(c.owner) || !c.owner.go.activeInHierarchy) c.done = true;
                else if (c.Ready(eofPhase)) c.Advance();
            }
            routines.RemoveAll(c => c.done);
        }

        internal static void Kill(GameObject g)
        {
            if (!Object.Alive(g)) return;
            if (g.activeInHierarchy) SetLive(g, false);
            g.tf.parentT?.kids.Remove(g.tf);
            Bury(g);
        }

        static void Bury(GameObject g)
        {
            foreach (var k in g.tf.kids.ToArray()) Bury(k.go);
            foreach (var c in g.comps.ToArray()) End(c);
            g.dead = true;
        }

        static void End(Component c)
        {
            if (c is Behaviour b && b.awoken && !b.dead) Call(b, DESTROY);
            c.dead = true;
            if (c is MonoBehaviour m) StopAll(m);
        }

        internal static bool Load(int i, AsyncOperation op)
        {
            if (i < 0 || i >= scenes.Count)
            {
                Debug.LogError("Scene " + i + " is not in the build settings");
                return false;
            }
            // Outside a Step the scene switches at once, whereas Unity's LoadScene takes effect on
            // the next frame.
            if (op == null && !inStep) Switch(i);
            else { pending = i; pendingOp = op; }
            return true;
        }

        internal static int IndexOf(string name) => scenes.FindIndex(s => s.name == name);

        static void Switch(int i)
        {
            foreach (var g in objects.ToArray()) if (!g.dead && g.tf.parentT == null && !g.keep) Kill(g);
            active = new(i, scenes[i].name);
            scenes[i].build();
        }

        /// <summary>Deep-copies the hierarchy; fields pointing inside it are re-pointed to the copies.</summary>
        internal static Object Clone(Object o)
        {
            if (!Object.Alive(o)) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = GoOf(o);
            if (src == null)
            {
                var a = o.Copy();
                a.name = o.name + "(Clone)";
                return a;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var made = new List<GameObject>();
            var g = CopyTree(src, map, made);
            foreach (var x in map.Values) if (x is Component k) Remap(k, map);
            g.name = src.name + "(Clone)";
            if (src.tf.parentT != null) { g.tf.localPosition = src.tf.position; g.tf.localRotation = src.tf.rotation; }
            foreach (var m in made)
            {
                objects.Add(m);
                foreach (var k in m.comps) { all.Add(k); if (k is Behaviour b) behs.Add(b); }
            }
            if (g.activeInHierarchy) SetLive(g, true);
            return (Object)map[o];
        }

        static GameObject CopyTree(GameObject s, Dictionary<object, object> map, List<GameObject> made)
        {
            var g = new GameObject(s.name, false) { self = s.self };
            map[s] = g;
            made.Add(g);
            foreach (var c in s.comps.Where(c => !c.dead))
            {
                var k = (Component)c.Copy();
                k.go = g;
                k.OnCopy();
                g.comps.Add(k);
                g.tf ??= k as Transform;
                map[c] = k;
            }
            foreach (var t in s.tf.kids)
            {
                var cg = CopyTree(t.go, map, made);
                cg.tf.parentT = g.tf;
                g.tf.kids.Add(cg.tf);
            }
            return g;
        }

        static void Remap(Component k, Dictionary<object, object> map)
        {
            for (var t = k.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t == typeof(Transform) ? new FieldInfo[0] : t.GetFields(Fields))
                {
                    var v = f.GetValue(k);
                    if (v == null) continue;
                    if (map.TryGetValue(v, out var n)) { f.SetValue(k, n); continue; }
                    // Only Object arrays are copied and re-pointed. Any other reference-typed
                    // field, such as a List, stays the same instance the original holds, whereas
                    // Unity's Instantiate gives the copy its own serialized collections.
                    if (v is not Object[] a) continue;
                    a = (Object[])a.Clone();
                    for (int i = 0; i < a.Length; i++)
                        if (a[i] is not null && map.TryGetValue(a[i], out n)) a[i] = (Object)n;
                    f.SetValue(k, a);
                }
        }
    }

    public class AsyncOperation : CustomYieldInstruction
    {
        internal bool done;
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public override bool keepWaiting => !done;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(int index, string name) { buildIndex = index; this.name = name; }
        public string name { get; }
        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => Host.active;
        public static void LoadScene(int sceneBuildIndex) => Host.Load(sceneBuildIndex, null);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation();
            return Host.Load(sceneBuildIndex, op) ? op : null;
        }
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(Host.IndexOf(sceneName));
    }
}
