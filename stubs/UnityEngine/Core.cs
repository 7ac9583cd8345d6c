// Stands in for the Unity engine: objects, game objects, components, behaviours, transforms and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal int id = Interlocked.Increment(ref lastId);
        internal bool dead;
        string _name = "";

        public virtual string name { get => _name; set => _name = value; }
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override int GetHashCode() => id;
        public override bool Equals(object other) => (other == null || other is Object) && this == (Object)other;

        internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.dead;
        public static bool operator ==(Object a, Object b) =>
            ReferenceEquals(b, null) ? !Alive(a) : ReferenceEquals(a, null) ? !Alive(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        internal Object Copy() { var o = (Object)MemberwiseClone(); o.id = Interlocked.Increment(ref lastId); return o; }

        public static void DontDestroyOnLoad(Object target) { var g = Host.GoOf(target); if (g != null) g.keep = true; }
        public static T Instantiate<T>(T original) where T : Object => (T)Host.Clone(original);
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Host.all.FirstOrDefault(c => !c.dead && type.IsInstanceOfType(c) && c.go.activeInHierarchy);
    }

    public sealed class GameObject : Object
    {
        internal List<Component> comps = new();
        internal Transform tf;
        internal bool self = true, keep;
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool full)
        {
            this.name = name;
            if (!full) return;
            Host.objects.Add(this);
            // Every object gets a RectTransform here, whereas Unity gives a plain Transform to
            // objects outside a UI.
            Host.Attach(this, new RectTransform());
        }

        public Transform transform => tf;
        public bool activeSelf => self;
        public bool activeInHierarchy => self && (tf.parentT == null || tf.parentT.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            // A destroyed object silently ignores this here, whereas Unity throws a
            // MissingReferenceException.
            if (self == value || dead) return;
            bool was = activeInHierarchy;
            self = value;
            if (was != activeInHierarchy) Host.SetLive(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) { var c = Host.Create(this, type); Host.Wake(c); return c; }

        public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
        public Component GetComponent(Type type) => comps.FirstOrDefault(c => !c.dead && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => comps.Where(c => !c.dead).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject g, bool all, List<T> list)
        {
            list.AddRange(g.GetComponents<T>());
            foreach (var k in g.tf.kids)
                if (all || k.go.self) Collect(k.go, all, list);
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go?.tf;
        public override string name
        {
            get => go == null ? base.name : go.name;
            set { if (go == null) base.name = value; else go.name = value; }
        }
        public T GetComponent<T>() => go.GetComponent<T>();
        internal virtual void OnCopy() { }
    }

    public class Behaviour : Component
    {
        bool on = true;
        internal bool awoken, live, started;

        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (go == null || !awoken || !go.activeInHierarchy) return;
                if (value) Host.Wake(this); else Host.Sleep(this, false);
            }
        }
        public bool isActiveAndEnabled => on && go != null && go.activeInHierarchy;
        internal override void OnCopy() => awoken = live = started = false;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Host.routines.Add(c);
            c.Advance();
            return c;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> kids = new();
        internal Vector3? eul;
        Quaternion rot = Quaternion.identity;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get => rot; set { rot = value; eul = null; } }
        /// <summary>
        /// This reads back the angles last set rather than angles recomputed from the rotation, so
        /// setting y to -90 reads -90. Unity reads 270 in that case.
        /// </summary>
        public Vector3 localEulerAngles { get => eul ?? rot.eulerAngles; set { rot = Quaternion.Euler(value); eul = value; } }
        public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);
        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.position + parentT.rotation * Vector3.Scale(parentT.lossyScale, localPosition);
            set => localPosition = parentT == null ? value : Div(Quaternion.Inverse(parentT.rotation) * (value - parentT.position), parentT.lossyScale);
        }
        public Quaternion rotation
        {
            get => parentT == null ? rot : parentT.rotation * rot;
            set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        bool Flat => parentT == null || parentT.rotation.IsIdentity;
        public Vector3 eulerAngles
        {
            get => Flat ? localEulerAngles : rotation.eulerAngles;
            set { if (Flat) localEulerAngles = value; else rotation = Quaternion.Euler(value); }
        }
        static Vector3 Div(Vector3 v, Vector3 s) => new(s.x == 0 ? v.x : v.x / s.x, s.y == 0 ? v.y : v.y / s.y, s.z == 0 ? v.z : v.z / s.z);

        public Transform parent { get => parentT; set => SetParent(value); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            bool was = go.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            var e = eul;
            parentT?.kids.Remove(this);
            parentT = p;
            p?.kids.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                if (Flat) eul = e;
                localScale = p == null ? ws : Div(ws, p.lossyScale);
            }
            if (was != go.activeInHierarchy) Host.SetLive(go, !was);
        }
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
                if ((t = t.kids.FirstOrDefault(k => k.name == part)) == null) return null;
            return t;
        }
        public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();
        internal override void OnCopy() { kids = new(); parentT = null; }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// This equals the x and y of localPosition, whereas Unity measures it from the anchors and
        /// pivot.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new();
        internal bool done;
        internal int after, eof = -1;
        internal double until;
        internal Coroutine on;

        internal Coroutine(MonoBehaviour o, IEnumerator e) { owner = o; stack.Push(e); }

        internal bool Ready(bool eofPhase) => eofPhase ? eof >= 0 && eof <= Host.frame
            : eof < 0 && Host.frame > after && Host.now + 1e-6 >= until && (on == null || on.done);

        /// <summary>Runs the routine to its next yield and notes what it waits for (nested routines run on the stack).</summary>
        internal void Advance()
        {
            eof = -1; until = 0; on = null; after = Host.frame;
            while (!done)
            {
                var e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception x) { Debug.LogException(x); done = true; return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    done = stack.Count == 0;
                    continue;
                }
                switch (e.Current)
                {
                    case WaitForSeconds w: until = Host.now + w.seconds; return;
                    case WaitForEndOfFrame: eof = Host.inStep && !Host.inEof ? Host.frame : Host.frame + 1; return;
                    case Coroutine c: if (c.done) continue; on = c; return;
                    case IEnumerator n: stack.Push(n); continue;
                    default: return;
                }
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
}
