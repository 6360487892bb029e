// Stand-in for Unity's engine (part of stubs/): UnityEngine.Object (destroy, null semantics, Instantiate) and the serialization attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    public class Object
    {
        string m_Name = "";
        internal bool m_Destroyed;

        public virtual string name { get => m_Name; set => m_Name = value; }

        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        static bool IsNull(Object o) => (object)o == null || o.m_Destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);

        // ---- Destroy: really done at the end of the frame (EngineHost.Step) ----
        static readonly List<Object> s_PendingDestroy = new List<Object>();

        public static void Destroy(Object obj)
        {
            if ((object)obj == null) return;
            lock (s_PendingDestroy) if (!s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
        }
        public static void DestroyImmediate(Object obj) { if ((object)obj != null) DestroyNow(obj); }

        internal static void ProcessPendingDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                Object[] batch;
                lock (s_PendingDestroy) { batch = s_PendingDestroy.ToArray(); s_PendingDestroy.Clear(); }
                if (batch.Length == 0) return;
                foreach (var o in batch) DestroyNow(o);
            }
        }
        internal static void ClearPendingDestroys() { lock (s_PendingDestroy) s_PendingDestroy.Clear(); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go) GameObject.DestroyHierarchy(go);
            else if (obj is Transform t) Debug.LogError("Can't destroy Transform component of '" + t.name + "'.");
            else if (obj is Component c) c.DestroyComponent();
            else obj.m_Destroyed = true;
        }

        // ---- Instantiate: deep copy of a GameObject hierarchy with references remapped ----
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static Object Instantiate(Object original) => Instantiate(original, null);

        public static Object Instantiate(Object original, Transform parent)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // Anything that is neither a GameObject nor a Component gets a shallow memberwise
                // copy, so lists and other reference fields stay shared with the original. Unity
                // clones such objects through serialization, which gives the copy its own data.
                var copy = (Object)CloneObjectShallow(original);
                copy.m_Destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject root = CloneTree(src, map, pairs);
            foreach (var (s, d) in pairs) CopyFields(s, d, map);
            root.name = src.name + "(Clone)";
            root.transform.SetParentInternal(parent);
            root.SetActiveSelfInternal(src.activeSelf);
            GameObject.RefreshTree(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name, false);
            dst.tag = src.tag;
            map[src] = dst;
            var st = src.transform; var dt = dst.transform;
            map[st] = dt;
            dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
            ((RectTransform)dt).sizeDelta = ((RectTransform)st).sizeDelta;
            foreach (var c in src.ComponentsSnapshot())
            {
                if (c is Transform || c.m_Destroyed) continue;
                var d = dst.AddComponentInternal(c.GetType());
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (Transform child in st)
            {
                var cc = CloneTree(child.gameObject, map, pairs);
                cc.SetActiveSelfInternal(child.gameObject.activeSelf);
                cc.transform.SetParentInternal(dt);
            }
            return dst;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); t != typeof(Component) && t != typeof(Object) && t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Every instance field not marked [NonSerialized] is copied, including private
                    // fields without [SerializeField]. Unity's Instantiate copies only serialized
                    // fields.
                    if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
        }

        internal static object Remap(object v, Dictionary<object, object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var r) ? r : o;
                case UnityEventBase e: return e.CloneRemapped(map);
                case Array a:
                    if (a.GetType().GetElementType().IsValueType) return a.Clone();
                    var na = (Array)a.Clone();
                    for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) nl.Add(x is Object || x is UnityEventBase ? Remap(x, map) : x);
                    return nl;
                // Other reference values, such as instances of [Serializable] classes, stay shared
                // with the source here. Unity's serialization gives the clone its own copy of
                // them.
                default: return v;
            }
        }

        // A delegate target: a component of the copied hierarchy, or a compiler-made closure capturing some.
        internal static object RemapTarget(object target, Dictionary<object, object> map)
        {
            if (target == null) return null;
            if (target is Object) return Remap(target, map);
            var t = target.GetType();
            if (t.GetCustomAttribute<CompilerGeneratedAttribute>() == null || t.IsValueType) return target;
            if (map.TryGetValue(target, out var done)) return done;
            var copy = RuntimeHelpers.GetUninitializedObject(t);
            map[target] = copy;
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                f.SetValue(copy, RemapTarget(f.GetValue(target), map));
            return copy;
        }

        static object CloneObjectShallow(object o) =>
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
    }
}
