// Stand-in for Unity's GameObject (engine not available here): components, activity, tags, Find and SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_isAsset;
        internal bool m_isPrefabRoot;
        internal bool m_dontDestroy;
        string m_tag = "Untagged";

        /// <summary>
        /// Any int can be stored here, while Unity accepts only layers 0 to 31 and logs an error
        /// for any other value.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            if (register) EngineHost.s_objects.Add(this);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }

        public string tag
        {
            get { return m_tag; }
            // Any string is stored as the tag, while Unity throws a UnityException when the tag is
            // not defined in the project's tag list.
            set { m_tag = value; }
        }

        // ---- activity ----

        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; (object)t != null; t = t.m_parent)
                    if (!t.m_gameObject.m_activeSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value || m_destroyed) return;
            m_activeSelf = value;
            EngineHost.Refresh(this);
        }

        // ---- components ----

        public Component AddComponent(Type componentType)
        {
            foreach (object a in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                RequireComponent rc = (RequireComponent)a;
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            EngineHost.Attach(this, c);
            EngineHost.Wake(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(string className)
        {
            Type t = EngineHost.FindType(className);
            if (t == null)
            {
                Debug.LogError("AddComponent: class '" + className + "' not found");
                return null;
            }
            return AddComponent(t);
        }

        public Component GetComponent(Type type)
        {
            for (int i = 0; i < m_components.Count; i++)
            {
                Component c = m_components[i];
                if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            for (int i = 0; i < m_components.Count; i++)
            {
                Component c = m_components[i];
                if (!c.m_destroyed && c is T) return (T)(object)c;
            }
            return default(T);
        }

        void CollectInChildren<T>(List<T> list, Type type, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in m_components)
            {
                if (c.m_destroyed) continue;
                if (type != null ? type.IsInstanceOfType(c) : c is T)
                {
                    list.Add((T)(object)c);
                    if (firstOnly) return;
                }
            }
            foreach (Transform child in m_transform.m_children.ToArray())
            {
                if (firstOnly && list.Count > 0) return;
                child.m_gameObject.CollectInChildren(list, type, includeInactive, firstOnly);
            }
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(list, null, includeInactive, false);
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; (object)t != null; t = t.m_parent)
            {
                if (!t.m_gameObject.activeInHierarchy) continue;
                T c = t.m_gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        // ---- Unity 4 shortcuts ----

        public Camera camera { get { return GetComponent<Camera>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }

        // ---- messages ----

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            int n = Deliver(methodName, value);
            if (n == 0 && options == SendMessageOptions.RequireReceiver && !m_destroyed)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            int n = Broadcast(methodName, parameter);
            if (n == 0 && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        int Broadcast(string methodName, object parameter)
        {
            int n = Deliver(methodName, parameter);
            foreach (Transform child in m_transform.m_children.ToArray()) n += child.m_gameObject.Broadcast(methodName, parameter);
            return n;
        }

        // Calls the named method on every MonoBehaviour of this object (active objects only); IEnumerators start as coroutines.
        internal int Deliver(string methodName, object value)
        {
            if (m_destroyed || !activeInHierarchy) return 0;
            int n = 0;
            foreach (Component c in m_components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if ((object)b == null || b.m_destroyed) continue;
                if (EngineHost.CallMethod(b, methodName, value, true)) n++;
            }
            return n;
        }

        // ---- finding ----

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            string[] path = null;
            bool rooted = false;
            string last = name;
            if (name.IndexOf('/') >= 0)
            {
                rooted = name.StartsWith("/");
                path = name.Trim('/').Split('/');
                last = path[path.Length - 1];
            }
            List<GameObject> objects = EngineHost.s_objects;
            for (int i = 0; i < objects.Count; i++)
            {
                GameObject go = objects[i];
                if (go.m_destroyed || go.m_isAsset || go.name != last || !go.activeInHierarchy) continue;
                if (path == null || MatchesPath(go, path, rooted)) return go;
            }
            return null;
        }

        static bool MatchesPath(GameObject go, string[] path, bool rooted)
        {
            Transform t = go.m_transform;
            for (int i = path.Length - 1; i >= 0; i--)
            {
                if ((object)t == null || t.m_gameObject.name != path[i]) return false;
                t = t.m_parent;
            }
            return !rooted || (object)t == null;
        }
    }
}
