// Stand-in for the Unity engine: the frame loop (lifecycle messages, coroutines, Destroy) and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>As in Unity, a nested enumerator that keeps the coroutine waiting while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;          // what the coroutine yielded last
        internal float resumeAt;       // for WaitForSeconds
        internal int yieldFrame;       // frame of the last yield
        internal bool done;
        internal Coroutine waiter;     // the coroutine that yielded this one
        internal Coroutine(MonoBehaviour owner, IEnumerator root) { this.owner = owner; this.root = root; stack.Push(root); }
    }

    /// <summary>
    /// Stand-in only: the host drives the game with Frame(deltaTime, input) on one thread. A frame
    /// runs Start (for behaviours not started yet), the host's input (where Unity's event system
    /// delivers touches), Update, resumes coroutines, advances Animators, runs end-of-frame
    /// coroutines, then carries out Destroy calls that are due.
    /// </summary>
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Animator> animators = new List<Animator>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        internal static int frameCount;

        public static void Frame(float deltaTime, Action input = null)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var snapshot = behaviours.ToArray();
            foreach (var b in snapshot)
                if (!b.started && b.awoken && b.isActiveAndEnabled) { b.started = true; Messages.Send(b, "Start"); }
            if (input != null) input();
            // Update is the only per-frame message this loop sends; unlike Unity, it sends no
            // FixedUpdate or LateUpdate.
            foreach (var b in snapshot)
                if (b.started && b.isActiveAndEnabled) Messages.Send(b, "Update");
            foreach (var c in coroutines.ToArray())
                if (!c.done && (c.yieldFrame < frameCount || c.wait is Coroutine) && Ready(c)) { c.wait = null; Step(c); }
            foreach (var a in animators.ToArray())
                if (a.isActiveAndEnabled) a.Advance(deltaTime);
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.wait is WaitForEndOfFrame) { c.wait = null; Step(c); }
            coroutines.RemoveAll(c => c.done);
            var due = pendingDestroy.FindAll(p => p.Value <= Time.time);
            pendingDestroy.RemoveAll(p => p.Value <= Time.time);
            foreach (var p in due) DestroyNow(p.Key);
        }

        /// <summary>
        /// Destroys every live object at once (OnDisable/OnDestroy run after all are marked destroyed)
        /// and drops pending work; prefabs registered with Resources are kept.
        /// </summary>
        public static void Clear()
        {
            var all = objects.FindAll(o => { var t = o.tr; while (t.parentT != null) t = t.parentT; return t.go != Resources.store; });
            var live = new List<Component>();
            foreach (var o in all) live.AddRange(o.components.FindAll(c => c.live));
            foreach (var c in coroutines) c.done = true;
            coroutines.Clear();
            pendingDestroy.Clear();
            foreach (var o in all) { o.destroyed = true; foreach (var c in o.components) Forget(c); }
            objects.RemoveAll(o => o.destroyed);
            foreach (var c in live)
            {
                c.EngineDisable();
                if (c is MonoBehaviour) Messages.Send((MonoBehaviour)c, "OnDisable");
            }
            foreach (var o in all) SendOnDestroy(o);
        }

        /// <summary>Stand-in only: sends OnApplicationQuit to every live behaviour (call before Clear when the host quits).</summary>
        public static void Quit()
        {
            foreach (var b in behaviours.ToArray()) if (!b.destroyed) Messages.Send(b, "OnApplicationQuit");
        }

        internal static void Track(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb != null) behaviours.Add(mb);
            var a = c as Animator;
            if (a != null) animators.Add(a);
            var cam = c as Camera;
            if (cam != null) cameras.Add(cam);
        }

        // ---- activation ----

        /// <summary>Awake (once) and, if enabled, OnEnable, for a component of an object active in hierarchy.</summary>
        internal static void Enable(Component c)
        {
            var mb = c as MonoBehaviour;
            if (!c.awoken)
            {
                c.awoken = true;
                if (mb != null) Messages.Send(mb, "Awake");
            }
            var b = c as Behaviour;
            if (c.live || c.destroyed || (b != null && !b.enabled) || !c.go.activeInHierarchy) return;
            c.live = true;
            c.EngineEnable();
            if (mb != null) Messages.Send(mb, "OnEnable");
        }

        internal static void Disable(Component c)
        {
            if (!c.live) return;
            c.live = false;
            c.EngineDisable();
            var mb = c as MonoBehaviour;
            if (mb != null) Messages.Send(mb, "OnDisable");
        }

        /// <summary>The root and every descendant whose activeSelf is set on the way down.</summary>
        static List<GameObject> ActiveTree(GameObject root)
        {
            var list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++)
                foreach (var child in list[i].tr.children)
                    if (child.go.activeSelfValue) list.Add(child.go);
            return list;
        }

        internal static void HierarchyActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (was == now || go.destroyed) return;
            if (now) Activate(go); else Deactivate(go);
        }

        internal static void Activate(GameObject root)
        {
            foreach (var o in ActiveTree(root))
                foreach (var c in o.components.ToArray())
                    if (o.activeInHierarchy && !o.destroyed) Enable(c);
        }

        static void Deactivate(GameObject root)
        {
            foreach (var o in ActiveTree(root))
                foreach (var c in o.components.ToArray())
                {
                    Disable(c);
                    var mb = c as MonoBehaviour;
                    if (mb != null) mb.StopAllCoroutines();
                }
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (Object.IsDead(obj)) return;
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, delay > 0f ? Time.time + delay : float.NegativeInfinity));
        }

        static void DestroyNow(Object obj)
        {
            if (Object.IsDead(obj)) return;
            var go = obj as GameObject;
            var c = obj as Component;
            if (go != null)
            {
                if (go.activeInHierarchy) Deactivate(go);
                foreach (var o in Tree(go)) SendOnDestroy(o);
                if (go.tr.parentT != null) go.tr.parentT.children.Remove(go.tr);
                go.tr.parentT = null;
                MarkDestroyed(go);
            }
            else if (c is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (c != null)
            {
                Disable(c);
                var mb = c as MonoBehaviour;
                if (mb != null) { mb.StopAllCoroutines(); if (c.awoken) Messages.Send(mb, "OnDestroy"); }
                c.go.components.Remove(c);
                Forget(c);
            }
            else obj.destroyed = true;
        }

        static void SendOnDestroy(GameObject o)
        {
            foreach (var c in o.components.ToArray())
                if (c is MonoBehaviour && c.awoken) Messages.Send((MonoBehaviour)c, "OnDestroy");
        }

        static List<GameObject> Tree(GameObject root)
        {
            var all = new List<GameObject> { root };
            for (int i = 0; i < all.Count; i++) foreach (var child in all[i].tr.children) all.Add(child.go);
            return all;
        }

        static void MarkDestroyed(GameObject root)
        {
            foreach (var o in Tree(root))
            {
                o.destroyed = true;
                objects.Remove(o);
                foreach (var c in o.components) Forget(c);
            }
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            c.live = false;
            var mb = c as MonoBehaviour;
            if (mb != null) { foreach (var co in mb.coroutines) co.done = true; mb.coroutines.Clear(); behaviours.Remove(mb); }
            if (c is Animator) animators.Remove((Animator)c);
            if (c is Camera) cameras.Remove((Camera)c);
        }

        // ---- coroutines ----

        static bool Ready(Coroutine c)
        {
            if (c.wait is WaitForSeconds) return Time.time >= c.resumeAt;
            if (c.wait is Coroutine) return ((Coroutine)c.wait).done;
            return !(c.wait is WaitForEndOfFrame);
        }

        /// <summary>Runs the coroutine until its next real wait; nested enumerators run inline.</summary>
        internal static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Messages.LogException(e, c.owner, "coroutine"); Finish(c, false); return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c, true); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
                var sub = y as Coroutine;
                if (sub != null) { if (sub.done) continue; sub.waiter = c; }
                c.wait = y;
                c.yieldFrame = frameCount;
                if (y is WaitForSeconds) c.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
                return;
            }
        }

        /// <summary>Ends a coroutine; one that ran to its end resumes the coroutine waiting on it at once.</summary>
        internal static void Finish(Coroutine c, bool completed)
        {
            if (c.done) return;
            c.done = true;
            c.owner.coroutines.Remove(c);
            var w = c.waiter;
            if (completed && w != null && !w.done && w.wait == c) { w.wait = null; Step(w); }
        }
    }
}
