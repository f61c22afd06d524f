// Stand-in for the Unity engine: the player loop (lifecycle messages, coroutines, deferred destroys, cloning) and EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>Stand-in-only API for the host and the tests: scene loading, templates, frames and input.</summary>
    public static class EngineHost
    {
        public static event Action Resetting;
        public static bool QuitRequested { get; set; }
        public static Vector3 Acceleration { get; set; }

        public static IEnumerable<GameObject> SceneObjects
        {
            get { return Engine.objects.Where(g => !g.destroyed && !g.IsTemplate).ToArray(); }
        }

        public static void Reset(string persistentDataPath)
        {
            foreach (var go in Engine.objects)
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
            }
            Engine.objects.Clear();
            Engine.pending.Clear();
            Coroutine.running.Clear();
            Engine.loading = false;
            QuitRequested = false;
            Acceleration = Vector3.zero;
            Application.persistentDataPath = persistentDataPath;
            Application.targetFrameRate = 45;
            Application.reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            if (Resetting != null) Resetting();
        }

        public static void BeginLoad() { Engine.loading = true; }

        public static void EndLoad()
        {
            Engine.loading = false;
            foreach (var go in Engine.objects.ToArray())
                if (go.Live) foreach (var c in go.components.ToArray()) Engine.SyncOne(go, c);
        }

        public static void MarkAsPrefab(GameObject root)
        {
            root.prefab = true;
            foreach (var go in root.Descend(true))
                foreach (var c in go.components)
                {
                    if (c is Behaviour b) b.enabledState = false;
                    if (c is MonoBehaviour mb) Coroutine.StopAll(mb);
                }
        }

        public static void Frame()
        {
            Time.Advance();
            Input.Advance();
            Engine.Phase(null);
            // FixedUpdate and the 2D physics step run exactly once per Frame, while Unity runs
            // them zero or more times per frame, as many times as the fixed timestep fits into the
            // elapsed time.
            Engine.Phase("FixedUpdate");
            Physics2D.Step();
            Engine.Phase("Update");
            Coroutine.Resume(false);
            Engine.Phase("LateUpdate");
            Coroutine.Resume(true);
            Engine.DestroyPending();
        }

        public static void QueueTouches(params Touch[] touches) { Input.queue.Enqueue(touches); }
        public static void PressKey(KeyCode key) { Input.pressed.Add(key); }
    }

    static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<KeyValuePair<Object, float>> pending = new List<KeyValuePair<Object, float>>();
        internal static bool loading;

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static void Sync(GameObject go)
        {
            foreach (var c in go.components.ToArray()) SyncOne(go, c);
            foreach (var child in go.transform.children.ToArray()) Sync(child.gameObject);
        }

        // Brings one component's Awake/OnEnable/OnDisable state in line with its object; stops coroutines when it leaves the scene.
        internal static void SyncOne(GameObject go, Component c)
        {
            var b = c as Behaviour;
            if (b == null) return;
            Func<bool> live = () => !c.destroyed && !c.dying && go.Live;
            if (live() && !loading && !b.awoken)
            {
                b.awoken = true;
                if (b is MonoBehaviour) Messages.Invoke(b, "Awake");
            }
            var on = live() && !loading && b.awoken && b.enabled;
            if (on != b.enabledState)
            {
                b.enabledState = on;
                if (b is MonoBehaviour) Messages.Invoke(b, on ? "OnEnable" : "OnDisable");
            }
            if (!live() && b is MonoBehaviour mb) Coroutine.StopAll(mb);
        }

        internal static bool Running(MonoBehaviour mb) { return !mb.destroyed && mb.enabledState && mb.go.Live; }

        internal static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in objects.ToArray())
                foreach (var c in go.components)
                    if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }

        // null: Start for those not started yet; else the named message for started ones.
        internal static void Phase(string message)
        {
            foreach (var mb in Behaviours())
            {
                if (!Running(mb)) continue;
                if (message == null)
                {
                    if (mb.started) continue;
                    mb.started = true;
                    Messages.Invoke(mb, "Start");
                }
                else if (mb.started) Messages.Invoke(mb, message);
            }
        }

        internal static void DestroyLater(Object o, float t) { pending.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }

        internal static void DestroyPending()
        {
            foreach (var p in pending.ToArray())
                if (Time.time >= p.Value)
                {
                    pending.Remove(p);
                    DestroyNow(p.Key);
                }
        }

        internal static void DestroyNow(Object o)
        {
            if (!o || o.dying) return;
            var go = o as GameObject;
            if (go != null)
            {
                var tree = go.Descend(true).ToList();
                foreach (var g in tree) g.dying = true;
                Sync(go);
                foreach (var g in tree)
                    foreach (var c in g.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken) Messages.Invoke(mb, "OnDestroy");
                go.transform.Attach(null);
                foreach (var g in tree)
                {
                    g.destroyed = true;
                    foreach (var c in g.components) c.destroyed = true;
                }
                objects.RemoveAll(g => g.destroyed);
                return;
            }
            var comp = o as Component;
            if (comp is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            if (comp != null && comp.go != null)
            {
                comp.dying = true;
                SyncOne(comp.go, comp);
                if (comp is MonoBehaviour mb && mb.awoken) Messages.Invoke(mb, "OnDestroy");
                comp.go.components.Remove(comp);
            }
            // An Object that is neither a GameObject nor a Component gets only this flag and no
            // message, while Unity sends OnDestroy to a destroyed ScriptableObject.
            o.destroyed = true;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        enum Wait { NextFrame, EndOfFrame, Seconds, Other }
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        readonly List<Coroutine> _waiters = new List<Coroutine>();
        readonly MonoBehaviour _owner;
        internal readonly IEnumerator routine;
        bool _done;
        Wait _wait;
        int _frame;
        float _until;

        Coroutine(MonoBehaviour owner, IEnumerator routine) { _owner = owner; this.routine = routine; }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            var go = owner.go;
            if (owner.destroyed || owner.dying || go == null || go.dying || go.IsTemplate || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine);
            owner.coroutines.Add(c);
            running.Add(c);
            c.Step();
            return c;
        }

        void Step()
        {
            while (!_done)
            {
                bool more;
                try { more = routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, _owner); Finish(); return; }
                if (_done) return;
                if (!more) { Finish(); return; }
                _frame = Time.frameCount;
                var y = routine.Current;
                if (y is WaitForEndOfFrame) _wait = Wait.EndOfFrame;
                else if (y is WaitForSeconds s) { _wait = Wait.Seconds; _until = Time.time + s.seconds; }
                else if (y is Coroutine || y is IEnumerator)
                {
                    var other = y as Coroutine ?? Start(_owner, (IEnumerator)y);
                    if (other == null || other._done) continue;
                    other._waiters.Add(this);
                    _wait = Wait.Other;
                }
                else _wait = Wait.NextFrame;
                return;
            }
        }

        void Finish()
        {
            Stop();
            foreach (var w in _waiters.ToArray()) w.Step();
            _waiters.Clear();
        }

        internal void Stop()
        {
            if (_done) return;
            _done = true;
            _owner.coroutines.Remove(this);
            running.Remove(this);
        }

        internal static void StopAll(MonoBehaviour mb) { foreach (var c in mb.coroutines.ToArray()) c.Stop(); }

        internal static void Resume(bool endOfFrame)
        {
            foreach (var c in running.ToArray())
            {
                if (c._done) continue;
                var due = endOfFrame ? c._wait == Wait.EndOfFrame
                    : c._frame < Time.frameCount && (c._wait == Wait.NextFrame || (c._wait == Wait.Seconds && Time.time >= c._until));
                if (due) c.Step();
            }
        }
    }

    // Instantiate: clones an object tree with its serialized fields; references inside the tree point at the clones.
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent, bool worldSpace)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var copy = (Object)Create(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var root = CloneTree(src, map, null);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, 0);
            root.name = src.name + "(Clone)";
            var t = root.transform;
            if (parent == null && position == null) { position = src.transform.position; rotation = src.transform.rotation; }
            if (parent != null)
            {
                t.Attach(parent);
                if (worldSpace && position == null) { position = src.transform.position; rotation = src.transform.rotation; }
            }
            if (position != null) { t.position = position.Value; t.rotation = rotation.Value; }
            Engine.Sync(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, Transform parent)
        {
            var g = new GameObject(src.name);
            g.SetActiveSilently(src.activeSelf);
            g.tag = src.tag;
            g.layer = src.layer;
            map[src] = g;
            map[src.transform] = g.transform;
            foreach (var c in src.components)
                if (!c.destroyed && !(c is Transform)) map[c] = g.AddComponentSilently(c.GetType());
            if (parent != null) g.transform.Attach(parent);
            foreach (var child in src.transform.children.ToArray()) CloneTree(child.gameObject, map, g.transform);
            return g;
        }

        static object Create(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (var t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (!Serializable(f.FieldType)) continue;
                    f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map, depth));
                }
        }

        static Type Element(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Every non-nullable struct is copied here whole, all its fields included, while Unity
            // serializes a custom struct only when it is marked Serializable.
            if (t.IsValueType) return Nullable.GetUnderlyingType(t) == null;
            var e = Element(t);
            if (e != null) return Element(e) == null && Serializable(e);
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
                && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
        }

        static object Copy(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            // A null field of a Serializable class type stays null in the clone, while Unity's
            // serializer keeps no null for such fields and gives the clone a new instance.
            if (value == null || type.IsValueType || value is string) return value;
            if (value is Object o) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            var e = Element(type);
            if (value is Array a)
            {
                var n = Array.CreateInstance(e, a.Length);
                for (var i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), e, map, depth), i);
                return n;
            }
            if (e != null)
            {
                var n = (IList)Activator.CreateInstance(type);
                foreach (var x in (IList)value) n.Add(Copy(x, e, map, depth));
                return n;
            }
            if (depth > 7) return null;
            var copy = Create(value.GetType());
            CopyFields(value, copy, map, depth + 1);
            return copy;
        }
    }
}
