// Stand-in for Unity's Object (engine not available here): identity, Unity's null rules, Destroy, Instantiate, FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;

        int m_id = ++s_nextId;
        string m_name = "";
        internal bool m_destroyed;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return m_name; }
        internal virtual void SetName(string value) { m_name = value; }

        public override string ToString()
        {
            return m_destroyed ? "null" : name + " (" + GetType().FullName + ")";
        }

        public override int GetHashCode() { return m_id; }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object)) return false;
            return CompareBaseObjects(this, o);
        }

        static bool IsNull(Object o) { return (object)o == null || o.m_destroyed; }

        static bool CompareBaseObjects(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object a, Object b) { return CompareBaseObjects(a, b); }
        public static bool operator !=(Object a, Object b) { return !CompareBaseObjects(a, b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        // ---- Destroy ----

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineHost.QueueDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            Component c = target as Component;
            if ((object)c != null) go = c.gameObject;
            if ((object)go == null) return;
            go.transform.root.gameObject.m_dontDestroy = true;
        }

        // ---- Find ----

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            bool wantGo = type.IsAssignableFrom(typeof(GameObject));
            List<GameObject> objects = EngineHost.s_objects;
            for (int i = 0; i < objects.Count; i++)
            {
                GameObject go = objects[i];
                if (go.m_destroyed || go.m_isAsset || !go.activeInHierarchy) continue;
                if (wantGo) found.Add(go);
                List<Component> comps = go.m_components;
                for (int j = 0; j < comps.Count; j++)
                    if (!comps[j].m_destroyed && type.IsInstanceOfType(comps[j])) found.Add(comps[j]);
            }
            Type elem = typeof(Object).IsAssignableFrom(type) ? type : typeof(Object);
            Object[] result = (Object[])Array.CreateInstance(elem, found.Count);
            for (int i = 0; i < found.Count; i++) result[i] = found[i];
            return result;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return EngineHost.Clone(original, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return EngineHost.Clone(original, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        internal Object ShallowCopy()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_id = ++s_nextId;
            copy.m_destroyed = false;
            return copy;
        }
    }

    // Reference identity for the engine's own maps (Unity's Equals treats all destroyed objects as equal).
    internal sealed class RefComparer : IEqualityComparer<object>
    {
        public static readonly RefComparer Instance = new RefComparer();
        public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
        public int GetHashCode(object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
    }

    // The deep copy behind Instantiate.
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(GameObject) || t == typeof(object);
        }

        static FieldInfo[] FieldsOf(Type type, bool stopAtEngine)
        {
            FieldInfo[] result;
            if (s_fields.TryGetValue(type, out result)) return result;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && !(stopAtEngine ? IsEngineBase(t) : t == typeof(object)); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (!f.IsLiteral) list.Add(f);
            result = list.ToArray();
            s_fields[type] = result;
            return result;
        }

        // Copies a component's own fields (those declared below the engine's base classes).
        public static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            // Copies every instance field declared below the engine base classes, private and
            // [NonSerialized] ones included. Unity's Instantiate copies only serialized fields and
            // leaves the others at the values the new object starts with.
            foreach (FieldInfo f in FieldsOf(src.GetType(), true))
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static bool IsGameSerializable(Type t)
        {
            return t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && t.Assembly != typeof(object).Assembly && t.Assembly != typeof(Object).Assembly
                && !t.Assembly.GetName().Name.StartsWith("System");
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            object mapped;
            if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
            if (map.TryGetValue(v, out mapped)) return mapped;

            Array arr = v as Array;
            if (arr != null)
            {
                Type et = t.GetElementType();
                if (arr.Rank != 1 || et.IsValueType || et == typeof(string)) return arr.Clone();
                Array copy = Array.CreateInstance(et, arr.Length);
                map[v] = copy;
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList src = (IList)v;
                IList copy = (IList)Activator.CreateInstance(t, src.Count);
                map[v] = copy;
                foreach (object item in src) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (IsGameSerializable(t))
            {
                object copy = FormatterServices.GetUninitializedObject(t);
                map[v] = copy;
                foreach (FieldInfo f in FieldsOf(t, false))
                    f.SetValue(copy, CopyValue(f.GetValue(v), map));
                return copy;
            }
            // Other collections, such as dictionaries, get a shallow copy through their copying
            // constructor, and other non-serializable classes are shared by reference. Unity's
            // serializer copies neither kind.
            if (v is ICollection)
            {
                try { return Activator.CreateInstance(t, v); }
                catch (Exception) { return v; }
            }
            return v;
        }
    }
}
