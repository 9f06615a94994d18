// Stands in for the Unity engine: the object registry, the life cycle of MonoBehaviours, destruction, Invoke,
// coroutines, SendMessage, scene loading and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public int frame;
        }

        static readonly List<Transform> s_Roots = new List<Transform>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly Dictionary<int, Action> s_Scenes = new Dictionary<int, Action>();
        static readonly Dictionary<Tuple<Type, string>, MethodInfo[]> s_Methods = new Dictionary<Tuple<Type, string>, MethodInfo[]>();
        internal static int s_Frame;
        internal static int s_PendingScene = -1;
        internal static bool s_Building;

        // ---- registry ----
        internal static void Register(GameObject go) { s_Roots.Add(go.m_Transform); }
        internal static void AddRoot(Transform t) { s_Roots.Add(t); }
        internal static void RemoveRoot(Transform t) { s_Roots.Remove(t); }
        internal static List<Transform> Roots { get { return s_Roots; } }

        internal static IEnumerable<GameObject> AllInHierarchyOrder()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (Transform root in s_Roots.ToArray()) Subtree(root, list);
            return list;
        }

        // The first active object, depth first, that matches.
        internal static GameObject FindActive(Predicate<GameObject> match)
        {
            for (int i = 0; i < s_Roots.Count; i++)
            {
                GameObject found = FindActive(s_Roots[i], match);
                if ((object)found != null) return found;
            }
            return null;
        }

        static GameObject FindActive(Transform t, Predicate<GameObject> match)
        {
            if (!t.m_GameObject.m_ActiveSelf) return null;
            if (match(t.m_GameObject)) return t.m_GameObject;
            for (int i = 0; i < t.m_Children.Count; i++)
            {
                GameObject found = FindActive(t.m_Children[i], match);
                if ((object)found != null) return found;
            }
            return null;
        }

        internal static void Subtree(Transform t, List<GameObject> list)
        {
            list.Add(t.m_GameObject);
            foreach (Transform child in t.m_Children) Subtree(child, list);
        }

        internal static Component Attach(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
            // A mesh collider added at run time takes the object's mesh.
            if (c is MeshCollider mc && go.GetComponent<MeshFilter>() != null) mc.sharedMesh = go.GetComponent<MeshFilter>().sharedMesh;
            return c;
        }

        internal static void ReplaceTransform(GameObject go)
        {
            Transform old = go.m_Transform;
            RectTransform rt = new RectTransform();
            rt.m_GameObject = go;
            rt.CopyLocalsFrom(old);
            rt.m_Parent = old.m_Parent;
            rt.m_Children = old.m_Children;
            foreach (Transform child in rt.m_Children) child.m_Parent = rt;
            List<Transform> siblings = (object)old.m_Parent != null ? old.m_Parent.m_Children : s_Roots;
            siblings[siblings.IndexOf(old)] = rt;
            go.m_Components[0] = rt;
            go.m_Transform = rt;
            old.m_Destroyed = true;
        }

        // ---- life cycle ----
        // The named method (any access, most derived first) without parameters, or with one that takes value.
        static MethodInfo FindMethod(Type type, string name, object value, bool withArgument)
        {
            MethodInfo[] methods;
            if (!s_Methods.TryGetValue(Tuple.Create(type, name), out methods))
            {
                List<MethodInfo> found = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length <= 1) found.Add(m);
                methods = found.ToArray();
                s_Methods[Tuple.Create(type, name)] = methods;
            }
            if (withArgument && value != null)
                foreach (MethodInfo m in methods)
                    if (m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value)) return m;
            foreach (MethodInfo m in methods)
                if (m.GetParameters().Length == 0) return m;
            if (withArgument && value == null)
                foreach (MethodInfo m in methods)
                    if (m.GetParameters().Length == 1 && !m.GetParameters()[0].ParameterType.IsValueType) return m;
            return null;
        }

        static object Call(MonoBehaviour mb, MethodInfo m, object value)
        {
            try
            {
                return m.Invoke(mb, m.GetParameters().Length == 1 ? new object[] { value } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        static void Message(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, null, false);
            if (m == null) return;
            object result = Call(mb, m, null);
            // Any message that returns an IEnumerator runs as a coroutine here, Awake included,
            // whereas in Unity Awake cannot act as a coroutine.
            if (result is IEnumerator routine && mb.isActiveAndEnabled) StartCoroutine(mb, routine);
        }

        // Calls the named coroutine method (any access); returns its result.
        internal static object CallMethod(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, null, false);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + name + "' couldn't be started!");
                return null;
            }
            return Call(mb, m, null);
        }

        static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Message(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_OnEnableCalled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_OnEnableCalled = true;
                Message(mb, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_OnEnableCalled) return;
            mb.m_OnEnableCalled = false;
            Message(mb, "OnDisable");
        }

        internal static void Wake(Component c)
        {
            if (c is MonoBehaviour mb && !s_Building) AwakeAndEnable(mb);
        }

        internal static void WakeTree(GameObject go)
        {
            if (s_Building) return;
            List<GameObject> list = new List<GameObject>();
            Subtree(go.m_Transform, list);
            foreach (GameObject g in list)
                foreach (Component c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb) AwakeAndEnable(mb);
        }

        // Runs a change of active state or parent and calls Awake/OnEnable/OnDisable where activeInHierarchy changed.
        internal static void ChangeActive(GameObject go, Action change)
        {
            List<GameObject> list = new List<GameObject>();
            Subtree(go.m_Transform, list);
            bool[] before = new bool[list.Count];
            for (int i = 0; i < list.Count; i++) before[i] = list[i].activeInHierarchy;
            change();
            if (s_Building) return;
            for (int i = 0; i < list.Count; i++)
            {
                bool after = list[i].activeInHierarchy;
                if (after == before[i]) continue;
                foreach (Component c in list[i].m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if ((object)mb == null) continue;
                    if (after) AwakeAndEnable(mb);
                    else
                    {
                        Disable(mb);
                        StopCoroutines(mb);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if ((object)mb == null || s_Building || !mb.m_GameObject.activeInHierarchy) return;
            if (mb.m_Enabled) AwakeAndEnable(mb);
            else Disable(mb);
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj)
        {
            s_DestroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                DestroyTree(go);
                Transform t = go.m_Transform;
                if ((object)t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
                else s_Roots.Remove(t);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.m_GameObject.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c);
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) DestroyTree(child.m_GameObject);
            go.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                Disable(mb);
                if (mb.m_Awoken) Message(mb, "OnDestroy");
                StopCoroutines(mb);
                CancelInvokes(mb);
                s_Behaviours.Remove(mb);
            }
            c.m_Destroyed = true;
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour mb, string method, float time)
        {
            s_Invokes.Add(new InvokeEntry { owner = mb, method = method, time = Time.time + time, frame = s_Frame });
        }

        static void CancelInvokes(MonoBehaviour mb)
        {
            s_Invokes.RemoveAll(e => e.owner == mb);
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.time > Time.time || e.frame >= s_Frame || !s_Invokes.Contains(e)) continue;
                s_Invokes.Remove(e);
                if (!e.owner) continue;
                MethodInfo m = FindMethod(e.owner.GetType(), e.method, null, false);
                if (m == null || m.GetParameters().Length != 0)
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                else Call(e.owner, m, null);
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!mb.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { m_Owner = mb, m_Routine = routine };
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            while (true)
            {
                c.m_Wait = null;
                c.m_LastFrame = s_Frame;
                bool more;
                try
                {
                    more = c.m_Routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (c.m_Done) return;
                if (!more)
                {
                    Finish(c);
                    return;
                }
                object y = c.m_Routine.Current;
                if (y is IEnumerator inner)
                {
                    y = StartCoroutine(c.m_Owner, inner);
                    if (c.m_Done) return;
                }
                if (y is Coroutine wait)
                {
                    if (wait.m_Done) continue;
                    c.m_Wait = wait;
                    wait.m_Waiters.Add(c);
                    return;
                }
                c.m_Wait = y;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            s_Coroutines.Remove(c);
            foreach (Coroutine w in c.m_Waiters.ToArray())
                if (!w.m_Done && w.m_Wait == c && w.m_Owner) Step(w);
        }

        static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (c.m_Owner == mb)
                {
                    c.m_Done = true;
                    s_Coroutines.Remove(c);
                }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                // Any yielded value other than a Coroutine or an unfinished AsyncOperation resumes
                // on the next frame, so WaitForEndOfFrame waits a whole frame here, whereas Unity
                // resumes it at the end of the same frame.
                if (c.m_Done || c.m_LastFrame == s_Frame || c.m_Wait is Coroutine) continue;
                if (c.m_Wait is AsyncOperation op && !op.isDone) continue;
                Step(c);
            }
        }

        // ---- SendMessage ----
        internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            if (go.activeInHierarchy)
                foreach (Component c in go.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if ((object)mb == null || mb.m_Destroyed) continue;
                    MethodInfo m = FindMethod(mb.GetType(), name, value, true);
                    if (m == null) continue;
                    received = true;
                    object result = Call(mb, m, value);
                    if (result is IEnumerator routine) StartCoroutine(mb, routine);
                }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // ---- scenes and frames ----
        internal static void RegisterScene(int buildIndex, Action build) { s_Scenes[buildIndex] = build; }

        static void LoadPendingScene()
        {
            int index = s_PendingScene;
            s_PendingScene = -1;
            Action build;
            if (!s_Scenes.TryGetValue(index, out build))
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            DestroyAll();
            s_Building = true;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                s_Building = false;
            }
            foreach (Transform root in s_Roots.ToArray())
                if (root.m_GameObject.activeInHierarchy) WakeTree(root.m_GameObject);
        }

        internal static void DestroyAll()
        {
            foreach (Transform root in s_Roots.ToArray())
                if (!root.m_Destroyed) DestroyNow(root.m_GameObject);
            s_Roots.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_DestroyQueue.Clear();
        }

        internal static void Reset()
        {
            DestroyAll();
            s_Behaviours.Clear();
            s_PendingScene = -1;
            s_Frame = 0;
        }

        internal static void Frame()
        {
            s_Frame++;
            Time.Advance();
            if (s_PendingScene >= 0) LoadPendingScene();
            for (int round = 0; round < 10; round++)
            {
                List<MonoBehaviour> starting = s_Behaviours.FindAll(mb => !mb.m_Started && mb.m_Awoken && mb.isActiveAndEnabled);
                if (starting.Count == 0) break;
                foreach (MonoBehaviour mb in starting)
                {
                    if (mb.m_Started || mb.m_Destroyed || !mb.isActiveAndEnabled) continue;
                    mb.m_Started = true;
                    Message(mb, "Start");
                }
            }
            // Only Update is sent in this loop; Unity also sends per-frame messages such as
            // FixedUpdate and LateUpdate, which this stub never calls.
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_Started && !mb.m_Destroyed && mb.isActiveAndEnabled) Message(mb, "Update");
            RunInvokes();
            RunCoroutines();
            Object[] destroyed = s_DestroyQueue.ToArray();
            s_DestroyQueue.Clear();
            foreach (Object obj in destroyed)
                if (obj) DestroyNow(obj);
            Input.EndFrame();
        }
    }
}
