// Stand-in for the Unity engine: UnityEngine.Object, GameObject, Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the engine owns. A destroyed object compares equal to null and converts to
    /// false, as in Unity, while the C# reference stays valid.
    /// </summary>
    public class Object
    {
        static int lastId;
        [NonSerialized] readonly int id = ++lastId;
        [NonSerialized] internal bool destroyed;
        string m_name = "";

        internal virtual Object NameOwner { get { return this; } }
        public string name { get { return NameOwner.m_name; } set { NameOwner.m_name = value; } }
        public int GetInstanceID() { return id; }

        internal static bool IsDead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool deadA = IsDead(a), deadB = IsDead(b);
            return deadA || deadB ? deadA && deadB : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsDead(o); }
        public override bool Equals(object other) { return (other == null || other is Object) && this == (Object)other; }
        public override int GetHashCode() { return id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>Takes effect at the end of the current frame (or t seconds of game time later).</summary>
        public static void Destroy(Object obj) { PlayerLoop.ScheduleDestroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { PlayerLoop.ScheduleDestroy(obj, t); }

        public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, false, default(Vector3), default(Quaternion)); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, false, default(Vector3), default(Quaternion));
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, true, position, rotation);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, true, position, rotation);
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal Transform tr;
        internal bool activeSelfValue = true;
        string m_tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            if (withTransform) { tr = new Transform(); Attach(tr); }
            PlayerLoop.objects.Add(this);
        }
        internal void Attach(Component c) { c.go = this; components.Add(c); }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return tr; } }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag { get { return m_tag; } set { m_tag = value; } }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy { get { return activeSelfValue && (tr.parentT == null || tr.parentT.go.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            PlayerLoop.HierarchyActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) return tr as RectTransform ?? ReplaceTransform();
            if (typeof(Transform).IsAssignableFrom(type)) return tr;
            // Only m_Type0 of each RequireComponent is added here, while Unity also adds the types
            // given as m_Type1 and m_Type2.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            PlayerLoop.Track(c);
            if (activeInHierarchy) PlayerLoop.Enable(c);
            return c;
        }

        /// <summary>Unity swaps the Transform for a RectTransform, keeping place, values and children.</summary>
        RectTransform ReplaceTransform()
        {
            var rt = new RectTransform { go = this, parentT = tr.parentT, localPosition = tr.localPosition, rotation = tr.rotation, localScale = tr.localScale };
            rt.children.AddRange(tr.children);
            foreach (var child in rt.children) child.parentT = rt;
            if (tr.parentT != null) tr.parentT.children[tr.parentT.children.IndexOf(tr)] = rt;
            components[components.IndexOf(tr)] = rt;
            tr.destroyed = true;
            return (RectTransform)(tr = rt);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T) return (T)(object)c;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        /// <summary>
        /// Depth first from this object; by default only objects whose activeSelf is set on the way
        /// down from here (so a prefab under an inactive holder is searched like a prefab asset).
        /// </summary>
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(tr, includeInactive, list, true);
            return list.Count > 0 ? list[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(tr, includeInactive, list, false);
            return list.ToArray();
        }
        static bool Collect<T>(Transform t, bool includeInactive, List<T> list, bool firstOnly)
        {
            if (!includeInactive && !t.go.activeSelfValue) return false;
            foreach (var c in t.go.components)
                if (c is T) { list.Add((T)(object)c); if (firstOnly) return true; }
            foreach (var child in t.children)
                if (Collect(child, includeInactive, list, firstOnly)) return true;
            return false;
        }
        /// <summary>
        /// Components on inactive objects are returned too in this stub, while Unity's
        /// GetComponentInParent without includeInactive returns them only from active GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = tr; t != null; t = t.parentT)
            {
                var c = t.go.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        [NonSerialized] internal bool awoken, live;   // Awake done; OnEnable called and not yet OnDisable

        internal override Object NameOwner { get { return go != null ? go : (Object)this; } }
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.tr; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

        /// <summary>Hooks for the engine's own components (enable: object active and component enabled).</summary>
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (go == null || !go.activeInHierarchy || destroyed) return;
                if (value) PlayerLoop.Enable(this); else PlayerLoop.Disable(this);
            }
        }
        public bool isActiveAndEnabled { get { return m_enabled && go != null && !destroyed && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public static void print(object message) { Debug.Log(message); }

        /// <summary>Runs to the first yield at once; refused (null) when the object is inactive, as in Unity.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (destroyed || go == null || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            coroutines.Add(c);
            PlayerLoop.coroutines.Add(c);
            PlayerLoop.Step(c);
            return c;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Messages.Find(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return StartCoroutine(m.Invoke(this, null) as IEnumerator);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in coroutines.ToArray()) if (c.root == routine) PlayerLoop.Finish(c, false);
        }
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) PlayerLoop.Finish(routine, false);
        }
        public void StopAllCoroutines()
        {
            foreach (var c in coroutines.ToArray()) PlayerLoop.Finish(c, false);
        }
    }

    /// <summary>Finds Unity messages (Awake, Start, ...) on a behaviour's type, private ones and inherited ones too.</summary>
    internal static class Messages
    {
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The method of that name with no parameters, or else (oneString) one taking a single string.</summary>
        internal static MethodInfo Find(Type type, string name, bool oneString = false)
        {
            Dictionary<string, MethodInfo> byName;
            if (!cache.TryGetValue(type, out byName)) cache[type] = byName = new Dictionary<string, MethodInfo>();
            string key = oneString ? name + "(string)" : name;
            MethodInfo found;
            if (byName.TryGetValue(key, out found)) return found;
            var args = oneString ? new[] { typeof(string) } : Type.EmptyTypes;
            for (var t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethod(name, Flags, null, args, null);
            return byName[key] = found;
        }

        /// <summary>Calls the message if the behaviour has it; an exception is logged, as Unity does.</summary>
        internal static void Send(MonoBehaviour target, string message)
        {
            MethodInfo m = Find(target.GetType(), message);
            if (m == null) return;
            object result = Invoke(target, m, null);
            var routine = result as IEnumerator;
            if (routine != null) target.StartCoroutine(routine);
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException, target, m.Name); }
            return null;
        }

        internal static void LogException(Exception e, object target, string where)
        {
            var o = target as Object;
            Console.Error.WriteLine("Exception in " + (o != null ? o.GetType().Name + " on '" + o.name + "'" : "?") + " (" + where + "): " + e);
        }
    }
}
