// Stand-in for the Unity engine: Instantiate (copy of a hierarchy with its serialized state, references remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Copies what Unity's serializer would copy. A new component is constructed (so field
    /// initializers run), then the fields Unity serializes are copied: for the game's types public or
    /// [SerializeField] fields of serializable types (primitives, enums, strings, engine structs,
    /// UnityEngine.Object references, [Serializable] classes/structs, arrays and List of those); for the
    /// engine's own types every field not marked [NonSerialized]. Arrays, lists, [Serializable] objects
    /// and UnityEvents are copied, not shared. A reference to an object or component of the original
    /// hierarchy is pointed at its copy, also when it is the target of a UnityEvent listener; other
    /// references stay shared.
    /// </summary>
    internal static class Cloner
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        sealed class ByReference : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
        }

        internal static Object Instantiate(Object original, Transform parent, bool placeInWorld, Vector3 position, Quaternion rotation)
        {
            if (Object.IsDead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(new ByReference());
            GameObject source = original as GameObject ?? (original is Component ? ((Component)original).go : null);
            if (source == null)
            {
                var asset = (Object)Create(original.GetType());
                CopyFields(original, asset, map, 0);
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CopyTree(source, map, pairs);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map, 0);
            copy.name = source.name + "(Clone)";
            if (IsDead(parent)) parent = null;
            if (parent != null) { copy.tr.parentT = parent; parent.children.Add(copy.tr); }
            if (placeInWorld) { copy.tr.position = position; copy.tr.rotation = rotation; }
            else if (parent == null) copy.tr.position = source.tr.position;
            foreach (var p in pairs) PlayerLoop.Track(p.Value);
            if (copy.activeInHierarchy) PlayerLoop.Activate(copy);
            return (Object)map[original];
        }

        static bool IsDead(Object o) { return Object.IsDead(o); }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var dst = new GameObject(src.name, false) { tag = src.tag, activeSelfValue = src.activeSelfValue };
            map[src] = dst;
            foreach (var c in src.components)
            {
                var cc = (Component)Create(c.GetType());
                dst.Attach(cc);
                if (c == src.tr) dst.tr = (Transform)cc;
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (var child in src.tr.children)
            {
                var cc = CopyTree(child.go, map, pairs);
                cc.tr.parentT = dst.tr;
                dst.tr.children.Add(cc.tr);
            }
            return dst;
        }

        static object Create(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return FormatterServices.GetUninitializedObject(t); }
        }

        static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] fields;
            if (fieldCache.TryGetValue(type, out fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsCopied(f)) list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        static bool IsCopied(FieldInfo f)
        {
            if (f.IsNotSerialized) return false;
            if (f.DeclaringType.Assembly == engine) return true;
            return !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType, true);
        }

        static bool Serializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && Serializable(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return allowCollection && Serializable(t.GetGenericArguments()[0], false);
            if (t.Assembly == engine) return t.IsValueType || t.IsSerializable;
            return t.IsSerializable && !t.IsGenericType && t.Assembly != typeof(object).Assembly;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
        }

        static object CloneValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string) return v;
            object mapped;
            if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
            if (v is Delegate) return Remap((Delegate)v, map);
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            // Past ten levels of nesting the value is shared with the original instead of copied,
            // whereas Unity's serializer stops at its depth limit of ten and never shares a plain
            // serialized object between an original and its clone.
            if (depth > 10) return v;
            var array = v as Array;
            if (array != null)
            {
                var copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v) list.Add(CloneValue(item, map, depth + 1));
                return list;
            }
            if (!Serializable(t, false) || (t.IsValueType && t.Assembly == engine)) return v;
            var clone = Create(t);
            CopyFields(v, clone, map, depth + 1);
            return clone;
        }

        /// <summary>A listener on a copied object, or a closure capturing one, is rebound to the copy.</summary>
        static Delegate Remap(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (var call in d.GetInvocationList())
            {
                object target = call.Target, mapped;
                if (target is Object) { if (map.TryGetValue(target, out mapped)) target = mapped; }
                else if (target != null && target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false)) target = RemapClosure(target, map);
                result = Delegate.Combine(result, ReferenceEquals(target, call.Target) ? call : Delegate.CreateDelegate(call.GetType(), target, call.Method));
            }
            return result;
        }

        static object RemapClosure(object closure, Dictionary<object, object> map)
        {
            var fields = closure.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var values = new object[fields.Length];
            bool changed = false;
            for (int i = 0; i < fields.Length; i++)
            {
                object v = fields[i].GetValue(closure), mapped;
                if (v is Object && map.TryGetValue(v, out mapped)) v = mapped;
                else if (v != null && v.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false)) v = RemapClosure(v, map);
                changed |= !ReferenceEquals(v, fields[i].GetValue(closure));
                values[i] = v;
            }
            if (!changed) return closure;
            object copy = FormatterServices.GetUninitializedObject(closure.GetType());
            for (int i = 0; i < fields.Length; i++) fields[i].SetValue(copy, values[i]);
            return copy;
        }
    }
}
