// Stand-in for Unity's player loop (engine not available here): object registry, message dispatch, the frame, level loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    // The message methods of one MonoBehaviour type, found by reflection once (private ones too).
    internal sealed class Messages
    {
        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationQuit, OnLevelWasLoaded;
    }

    public static class EngineHost
    {
        const BindingFlags Methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The start's builder: creates the named level's objects, false if unknown.</summary>
        public static Func<string, bool> LevelBuilder;

        static string s_persistentDataPath;

        public static string PersistentDataPath
        {
            get
            {
                // Unity's Application.persistentDataPath is a per-platform user folder. Here it is
                // the GAME_DATA_PATH environment variable or, when that is unset, a savedata
                // folder under the current directory, read once and then cached.
                if (s_persistentDataPath == null)
                    s_persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH")
                        ?? Path.Combine(Directory.GetCurrentDirectory(), "savedata");
                return s_persistentDataPath;
            }
        }

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_startQueue = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_awakeQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static readonly List<Object> s_destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<Object, double>> s_timedDestroys = new List<KeyValuePair<Object, double>>();
        static readonly List<string> s_levelNames = new List<string>();
        static readonly Dictionary<Type, Messages> s_messages = new Dictionary<Type, Messages>();
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        static bool s_inFrame;
        static int s_building;
        static bool s_quitSent;
        static bool s_dirty;
        static string s_pendingLevel;
        static double s_fixedAccum;

        sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string name;
            public double at;
            public double rate;
            public bool done;
        }

        // ================= host hooks =================

        /// <summary>Runs one frame of dt seconds (unscaled).</summary>
        public static void Frame(float dt)
        {
            s_inFrame = true;
            try
            {
                // What the start did between frames (a click) Unity does inside the frame before: its Destroy()s are done by now.
                RunDestroys();
                Time.Advance(dt);
                RunStarts();

                s_fixedAccum += Time.s_deltaTime;
                float step = Time.fixedDeltaTime;
                while (step > 0f && s_fixedAccum >= step - 1e-6)
                {
                    s_fixedAccum -= step;
                    Time.s_inFixedUpdate = true;
                    try
                    {
                        CallAll(1);
                        try { Physics.Step(step); }
                        catch (Exception e) { Debug.LogException(e); }
                    }
                    finally { Time.s_inFixedUpdate = false; }
                }

                CallAll(0);
                RunInvokes();
                RunCoroutines(false);
                CallAll(2);
                GUI.BeginFrame();
                try { CallAll(3); }
                finally { GUI.EndFrame(); }
                RunCoroutines(true);
                RunDestroys();
                while (s_pendingLevel != null)
                {
                    string level = s_pendingLevel;
                    s_pendingLevel = null;
                    DoLoadLevel(level);
                }
            }
            finally
            {
                Input.EndFrame();
                s_inFrame = false;
            }
        }

        /// <summary>Destroys every object, clears prefabs and resources, resets Time, Input and GUI.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects)
            {
                go.m_destroyed = true;
                foreach (Component c in go.m_components) c.m_destroyed = true;
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_startQueue.Clear();
            s_awakeQueue.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_destroyQueue.Clear();
            s_timedDestroys.Clear();
            s_resources.Clear();
            s_levelNames.Clear();
            s_pendingLevel = null;
            s_building = 0;
            s_quitSent = false;
            s_fixedAccum = 0;
            Application.s_loadedLevelName = "";
            Application.s_loadedLevel = 0;
            Time.Reset();
            Input.Reset();
            GUI.Reset();
        }

        /// <summary>A GameObject that is an asset (a prefab): never updated or found, no Awake/OnEnable/Start, survives level loads.</summary>
        public static GameObject NewPrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.m_isPrefabRoot = true;
            go.m_isAsset = true;
            return go;
        }

        /// <summary>Resources.Load(path) returns asset.</summary>
        public static void Register(string resourcePath, Object asset)
        {
            s_resources[resourcePath] = asset;
        }

        /// <summary>Sends OnApplicationQuit to every behaviour (once): the host ends the run.</summary>
        public static void Quit()
        {
            // Only OnApplicationQuit is sent here. When Unity quits it then also sends OnDisable
            // and OnDestroy as objects are torn down. In this stub even Reset only flags objects
            // as destroyed and calls neither message.
            if (s_quitSent) return;
            s_quitSent = true;
            foreach (MonoBehaviour b in s_behaviours.ToArray())
                if (!b.m_destroyed && b.m_awoken && b.m_messages.OnApplicationQuit != null)
                    Call(b, b.m_messages.OnApplicationQuit, null);
        }

        // ================= level loading =================

        internal static void LoadLevel(string name)
        {
            if (s_inFrame) s_pendingLevel = name;
            else DoLoadLevel(name);
        }

        static void DoLoadLevel(string name)
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.m_destroyed || go.m_isAsset || (object)go.m_transform.m_parent != null || go.m_dontDestroy) continue;
                DestroyNow(go);
            }
            Compact();

            // Unity's loadedLevel is the level's index in the build settings. Here a name gets the
            // next index the first time it is loaded, so the first level loaded is 0 and the next
            // new name is 1.
            int index = s_levelNames.IndexOf(name);
            if (index < 0)
            {
                s_levelNames.Add(name);
                index = s_levelNames.Count - 1;
            }
            Time.s_levelLoadTime = Time.s_time;

            bool ok;
            s_building++;
            try { ok = LevelBuilder != null && LevelBuilder(name); }
            finally { s_building--; }
            MonoBehaviour[] queued = s_awakeQueue.ToArray();
            s_awakeQueue.Clear();
            foreach (MonoBehaviour b in queued)
            {
                b.m_awakeQueued = false;
                if (!b.m_destroyed && !b.m_awoken && !b.m_gameObject.m_isAsset && b.m_gameObject.activeInHierarchy) Awake(b);
            }
            if (!ok)
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Application.s_loadedLevelName = name;
            Application.s_loadedLevel = index;

            object[] args = { index };
            foreach (MonoBehaviour b in s_behaviours.ToArray())
            {
                MethodInfo m = b.m_messages.OnLevelWasLoaded;
                if (m != null && b.m_live) Call(b, m, m.GetParameters().Length == 1 ? args : null);
            }
        }

        // ================= registry and life cycle =================

        static Messages MessagesOf(Type type)
        {
            Messages m;
            if (s_messages.TryGetValue(type, out m)) return m;
            m = new Messages
            {
                Awake = FindMessage(type, "Awake", 0),
                OnEnable = FindMessage(type, "OnEnable", 0),
                Start = FindMessage(type, "Start", 0),
                Update = FindMessage(type, "Update", 0),
                LateUpdate = FindMessage(type, "LateUpdate", 0),
                FixedUpdate = FindMessage(type, "FixedUpdate", 0),
                OnGUI = FindMessage(type, "OnGUI", 0),
                OnDisable = FindMessage(type, "OnDisable", 0),
                OnDestroy = FindMessage(type, "OnDestroy", 0),
                OnApplicationQuit = FindMessage(type, "OnApplicationQuit", 0),
                OnLevelWasLoaded = FindMessage(type, "OnLevelWasLoaded", 1) ?? FindMessage(type, "OnLevelWasLoaded", 0)
            };
            s_messages[type] = m;
            return m;
        }

        static MethodInfo FindMessage(Type type, string name, int parameters)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(Methods))
                    if (mi.Name == name && mi.GetParameters().Length == parameters && !mi.ContainsGenericParameters) return mi;
            return null;
        }

        static Action MakeAction(MonoBehaviour b, MethodInfo m)
        {
            if (m == null) return null;
            if (m.ReturnType == typeof(void)) return (Action)Delegate.CreateDelegate(typeof(Action), b, m);
            // Unity will not run an Update that is a coroutine and reports a script error instead.
            // Here an Update, LateUpdate, FixedUpdate or OnGUI that returns a value is still
            // invoked by reflection and its result is dropped, so an IEnumerator Update's body
            // never runs.
            return () => m.Invoke(b, null);
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.m_gameObject = go;
            go.m_components.Add(c);
            MonoBehaviour b = c as MonoBehaviour;
            if ((object)b == null) return;
            Messages m = MessagesOf(b.GetType());
            b.m_messages = m;
            b.m_update = MakeAction(b, m.Update);
            b.m_lateUpdate = MakeAction(b, m.LateUpdate);
            b.m_fixedUpdate = MakeAction(b, m.FixedUpdate);
            b.m_onGUI = MakeAction(b, m.OnGUI);
            s_behaviours.Add(b);
        }

        // After AddComponent: Awake/OnEnable now, or queued while a level is being built.
        internal static void Wake(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if ((object)b == null) return;
            GameObject go = b.m_gameObject;
            if (go.m_isAsset || !go.activeInHierarchy) return;
            if (s_building > 0) QueueAwake(b);
            else Awake(b);
        }

        static void QueueAwake(MonoBehaviour b)
        {
            if (b.m_awakeQueued) return;
            b.m_awakeQueued = true;
            s_awakeQueue.Add(b);
        }

        static void Awake(MonoBehaviour b)
        {
            b.m_awoken = true;
            if (b.m_messages.Awake != null) Call(b, b.m_messages.Awake, null);
            if (!b.m_destroyed && b.m_enabled && !b.m_live && b.m_gameObject.activeInHierarchy) Enable(b);
        }

        static void Enable(MonoBehaviour b)
        {
            b.m_live = true;
            if (!b.m_started && !b.m_startQueued)
            {
                b.m_startQueued = true;
                s_startQueue.Add(b);
            }
            if (b.m_messages.OnEnable != null) Call(b, b.m_messages.OnEnable, null);
        }

        static void Disable(MonoBehaviour b)
        {
            b.m_live = false;
            if (b.m_messages.OnDisable != null) Call(b, b.m_messages.OnDisable, null);
        }

        // After SetActive: wakes, enables or disables the behaviours of go and its children.
        internal static void Refresh(GameObject go)
        {
            bool active = !go.m_destroyed && !go.m_isAsset && go.activeInHierarchy;
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if ((object)b != null && !b.m_destroyed) RefreshBehaviour(b, !active);
            }
            foreach (Transform child in go.m_transform.m_children.ToArray()) Refresh(child.m_gameObject);
        }

        internal static void RefreshBehaviour(MonoBehaviour b, bool inactive)
        {
            GameObject go = b.m_gameObject;
            bool active = !go.m_isAsset && go.activeInHierarchy;
            if (active)
            {
                if (!b.m_awoken)
                {
                    if (s_building > 0) QueueAwake(b);
                    else Awake(b);
                }
                else if (b.m_enabled && !b.m_live) Enable(b);
                else if (!b.m_enabled && b.m_live) Disable(b);
            }
            else
            {
                if (b.m_live) Disable(b);
                if (inactive) StopCoroutines(b, null, null);
            }
        }

        internal static void Reparented(GameObject go)
        {
            bool asset = go.m_isPrefabRoot || ((object)go.m_transform.m_parent != null && go.m_transform.m_parent.m_gameObject.m_isAsset);
            SetAsset(go, asset);
            Refresh(go);
        }

        static void SetAsset(GameObject go, bool asset)
        {
            go.m_isAsset = asset;
            foreach (Transform child in go.m_transform.m_children) SetAsset(child.m_gameObject, asset || child.m_gameObject.m_isPrefabRoot);
        }

        // ================= destroy =================

        internal static void QueueDestroy(Object obj, float t)
        {
            if (t > 0f) s_timedDestroys.Add(new KeyValuePair<Object, double>(obj, Time.s_time + t));
            else if (!s_destroyQueue.Contains(obj)) s_destroyQueue.Add(obj);
        }

        static void RunDestroys()
        {
            for (int i = 0; i < s_timedDestroys.Count; i++)
            {
                if (s_timedDestroys[i].Value > Time.s_time + 1e-6) continue;
                s_destroyQueue.Add(s_timedDestroys[i].Key);
                s_timedDestroys.RemoveAt(i--);
            }
            for (int i = 0; i < s_destroyQueue.Count; i++) DestroyNow(s_destroyQueue[i]);
            s_destroyQueue.Clear();
            Compact();
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_destroyed) return;
            GameObject go = obj as GameObject;
            if ((object)go != null)
            {
                if ((object)go.m_transform.m_parent != null) go.m_transform.m_parent.m_children.Remove(go.m_transform);
                go.m_transform.m_parent = null;
                List<GameObject> all = new List<GameObject>();
                Collect(go, all);
                foreach (GameObject g in all)
                    foreach (Component c in g.m_components.ToArray())
                    {
                        MonoBehaviour b = c as MonoBehaviour;
                        if ((object)b != null && b.m_live && !b.m_destroyed) Disable(b);
                    }
                foreach (GameObject g in all)
                    foreach (Component c in g.m_components.ToArray())
                    {
                        MonoBehaviour b = c as MonoBehaviour;
                        if ((object)b != null && b.m_awoken && !b.m_destroyed && b.m_messages.OnDestroy != null) Call(b, b.m_messages.OnDestroy, null);
                    }
                foreach (GameObject g in all)
                {
                    g.m_destroyed = true;
                    foreach (Component c in g.m_components) c.m_destroyed = true;
                }
                s_dirty = true;
                return;
            }
            Component comp = obj as Component;
            if ((object)comp != null)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + comp.name + "'.");
                    return;
                }
                MonoBehaviour b = comp as MonoBehaviour;
                if ((object)b != null)
                {
                    if (b.m_live) Disable(b);
                    if (b.m_awoken && b.m_messages.OnDestroy != null) Call(b, b.m_messages.OnDestroy, null);
                }
                comp.m_destroyed = true;
                if ((object)comp.m_gameObject != null) comp.m_gameObject.m_components.Remove(comp);
                s_dirty = true;
                return;
            }
            obj.m_destroyed = true;
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.m_transform.m_children) Collect(child.m_gameObject, all);
        }

        static void Compact()
        {
            if (!s_dirty) return;
            s_dirty = false;
            s_objects.RemoveAll(g => g.m_destroyed);
            s_behaviours.RemoveAll(b => b.m_destroyed);
        }

        // ================= the frame's passes =================

        static void RunStarts()
        {
            for (int i = 0; i < s_startQueue.Count; i++)
            {
                MonoBehaviour b = s_startQueue[i];
                b.m_startQueued = false;
                if (b.m_destroyed || !b.m_live || b.m_started) continue;
                b.m_started = true;
                MethodInfo m = b.m_messages.Start;
                if (m == null) continue;
                object result = Call(b, m, null);
                IEnumerator routine = result as IEnumerator;
                if (routine != null && !b.m_destroyed) StartCoroutine(b, routine, "Start");
            }
            s_startQueue.Clear();
        }

        // 0 Update, 1 FixedUpdate, 2 LateUpdate, 3 OnGUI
        static void CallAll(int pass)
        {
            int n = s_behaviours.Count;
            for (int i = 0; i < n; i++)
            {
                MonoBehaviour b = s_behaviours[i];
                if (!b.m_live || !b.m_started || b.m_destroyed) continue;
                Action a = pass == 0 ? b.m_update : pass == 1 ? b.m_fixedUpdate : pass == 2 ? b.m_lateUpdate : b.m_onGUI;
                if (a == null) continue;
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        static object Call(MonoBehaviour b, MethodInfo m, object[] args)
        {
            try { return m.Invoke(b, args); }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        // ================= coroutines =================

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (owner.m_destroyed || !owner.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { m_owner = owner, m_routine = routine, m_methodName = methodName, m_lastStepFrame = Time.frameCount };
            c.m_stack.Push(routine);
            s_coroutines.Add(c);
            c.Step();
            return c;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            int frame = Time.frameCount;
            int n = s_coroutines.Count;
            for (int i = 0; i < n; i++)
            {
                Coroutine c = s_coroutines[i];
                if (c.m_done) continue;
                MonoBehaviour b = c.m_owner;
                if (b.m_destroyed || !b.m_gameObject.activeInHierarchy)
                {
                    c.m_done = true;
                    continue;
                }
                if (endOfFrame)
                {
                    if (c.m_wait != Coroutine.Wait.EndOfFrame) continue;
                }
                else if (c.m_lastStepFrame == frame || !c.Ready) continue;
                c.m_lastStepFrame = frame;
                c.Step();
                ResumeWaiters(c, frame);
            }
            s_coroutines.RemoveAll(c => c.m_done);
        }

        // As in Unity, a routine that waits on a finished coroutine (yield return StartCoroutine) goes on in the same frame.
        static void ResumeWaiters(Coroutine done, int frame)
        {
            if (!done.m_done) return;
            foreach (Coroutine w in s_coroutines.ToArray())
            {
                if (w.m_done || w.m_wait != Coroutine.Wait.Coroutine || w.m_waitFor != done) continue;
                if (w.m_owner.m_destroyed || !w.m_owner.m_gameObject.activeInHierarchy) continue;
                w.m_lastStepFrame = frame;
                w.Step();
                ResumeWaiters(w, frame);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName, IEnumerator routine)
        {
            foreach (Coroutine c in s_coroutines)
            {
                if (!ReferenceEquals(c.m_owner, owner)) continue;
                if (methodName != null && c.m_methodName != methodName) continue;
                if (routine != null && !ReferenceEquals(c.m_routine, routine)) continue;
                c.m_done = true;
            }
        }

        // ================= Invoke =================

        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate)
        {
            s_invokes.Add(new InvokeEntry { owner = owner, name = name, at = Time.s_time + time, rate = rate });
        }

        static void RunInvokes()
        {
            int n = s_invokes.Count;
            for (int i = 0; i < n; i++)
            {
                InvokeEntry e = s_invokes[i];
                if (e.done) continue;
                if (e.owner.m_destroyed)
                {
                    e.done = true;
                    continue;
                }
                if (e.at > Time.s_time + 1e-6 || !e.owner.m_gameObject.activeInHierarchy) continue;
                if (e.rate > 0) e.at += e.rate;
                else e.done = true;
                if (!CallMethod(e.owner, e.name, null, false))
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called.");
            }
            s_invokes.RemoveAll(e => e.done);
        }

        // ================= messages by name =================

        static MethodInfo[] MethodsNamed(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!s_methods.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo[]>();
                s_methods[type] = byName;
            }
            MethodInfo[] found;
            if (byName.TryGetValue(name, out found)) return found;
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(Methods))
                    if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.ContainsGenericParameters) list.Add(mi);
            found = list.ToArray();
            byName[name] = found;
            return found;
        }

        static bool Accepts(Type parameterType, object value)
        {
            return value == null ? !parameterType.IsValueType : parameterType.IsInstanceOfType(value);
        }

        // Finds the method a message or Invoke reaches: with one argument when one is given and fits, else without.
        internal static bool TryInvoke(MonoBehaviour b, string name, object value, out object result)
        {
            result = null;
            MethodInfo[] candidates = MethodsNamed(b.GetType(), name);
            if (candidates.Length == 0) return false;
            MethodInfo chosen = null;
            object[] args = null;
            if (value != null)
                foreach (MethodInfo mi in candidates)
                {
                    ParameterInfo[] ps = mi.GetParameters();
                    if (ps.Length == 1 && Accepts(ps[0].ParameterType, value)) { chosen = mi; args = new[] { value }; break; }
                }
            if (chosen == null)
                foreach (MethodInfo mi in candidates)
                    if (mi.GetParameters().Length == 0) { chosen = mi; break; }
            // Unity reports that it cannot call a method needing one parameter when SendMessage
            // gives no value. This stub calls the first candidate anyway: a mismatched
            // IConvertible value goes through Convert.ChangeType (null if that throws), and null
            // becomes the parameter type's default. For example, "Hit" with no value calls
            // Hit(int) with 0, and "Hit" with "5" calls it with 5.
            if (chosen == null)
            {
                chosen = candidates[0];
                Type pt = chosen.GetParameters()[0].ParameterType;
                object arg = value;
                if (arg != null && !pt.IsInstanceOfType(arg) && arg is IConvertible)
                {
                    try { arg = Convert.ChangeType(arg, pt); }
                    catch (Exception) { arg = null; }
                }
                if (arg == null && pt.IsValueType) arg = Activator.CreateInstance(pt);
                args = new[] { arg };
            }
            result = Call(b, chosen, args);
            return true;
        }

        // SendMessage / Invoke delivery; an IEnumerator result is started as a coroutine.
        internal static bool CallMethod(MonoBehaviour b, string name, object value, bool startCoroutines)
        {
            object result;
            if (!TryInvoke(b, name, value, out result)) return false;
            IEnumerator routine = result as IEnumerator;
            if (routine != null && startCoroutines && !b.m_destroyed) StartCoroutine(b, routine, name);
            return true;
        }

        // ================= types by name =================

        internal static Type FindType(string name)
        {
            Type found;
            if (s_types.TryGetValue(name, out found)) return found;
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            string[] order = { "Assembly-CSharp", "Assembly-CSharp-firstpass", "UnityEngine" };
            foreach (string asmName in order)
                foreach (Assembly a in assemblies)
                    if (a.GetName().Name == asmName && (found = FindIn(a, name)) != null) break;
            if (found == null)
                foreach (Assembly a in assemblies)
                    if ((found = FindIn(a, name)) != null) break;
            if (found != null) s_types[name] = found;
            return found;
        }

        static Type FindIn(Assembly a, string name)
        {
            Type t = a.GetType(name, false);
            if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
            Type[] types;
            try { types = a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types; }
            foreach (Type type in types)
                if (type != null && type.Name == name && typeof(Component).IsAssignableFrom(type)) return type;
            return null;
        }

        // ================= Instantiate =================

        internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if ((object)original == null || original.m_destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Component comp = original as Component;
            GameObject source = (object)comp != null ? comp.m_gameObject : original as GameObject;
            if ((object)source == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<object, object> map = new Dictionary<object, object>(RefComparer.Instance);
            List<GameObject> sources = new List<GameObject>();
            Collect(source, sources);
            List<GameObject> copies = new List<GameObject>();
            foreach (GameObject g in sources)
            {
                GameObject c = new GameObject(g.name, false);
                c.tag = g.tag;
                c.layer = g.layer;
                c.m_activeSelf = g.m_activeSelf;
                map[g] = c;
                map[g.m_transform] = c.m_transform;
                foreach (Component sc in g.m_components)
                {
                    if (sc is Transform || sc.m_destroyed) continue;
                    Component cc = (Component)Activator.CreateInstance(sc.GetType(), true);
                    map[sc] = cc;
                }
                copies.Add(c);
            }
            for (int i = 0; i < sources.Count; i++)
            {
                GameObject g = sources[i], c = copies[i];
                Transform st = g.m_transform, ct = c.m_transform;
                ct.m_localPosition = st.m_localPosition;
                ct.m_localRotation = st.m_localRotation;
                ct.m_localScale = st.m_localScale;
                if (i > 0)
                {
                    Transform p = (Transform)map[st.m_parent];
                    ct.m_parent = p;
                    p.m_children.Add(ct);
                }
                foreach (Component sc in g.m_components)
                {
                    if (sc is Transform || sc.m_destroyed) continue;
                    Component cc = (Component)map[sc];
                    Behaviour sb = sc as Behaviour;
                    if ((object)sb != null) ((Behaviour)cc).m_enabled = sb.m_enabled;
                    Attach(c, cc);
                }
            }
            foreach (GameObject g in sources)
                foreach (Component sc in g.m_components)
                    if (!(sc is Transform) && !sc.m_destroyed) Cloner.CopyFields(sc, map[sc], map);

            GameObject root = copies[0];
            root.name = source.name + "(Clone)";
            Transform rt = root.m_transform;
            rt.m_localPosition = place ? position : source.m_transform.position;
            rt.m_localRotation = place ? rotation : source.m_transform.rotation;
            s_objects.AddRange(copies);
            Refresh(root);
            return (Object)map[original];
        }
    }
}
