// Stands in for Unity's player loop (UnityEngine): lifecycle messages, coroutines, Invoke, SendMessage, Destroy and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double time;
        }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<(Object obj, double time)> destroyQueue = new List<(Object, double)>();
        internal static readonly List<(string scene, AsyncOperation op)> sceneLoads = new List<(string, AsyncOperation)>();
        internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        internal static List<Component> pendingWake;
        internal static int assetMode;
        internal static string activeScene = "";
        internal static double time;
        internal static int frame;
        internal static float deltaTime;
        internal static bool inEndOfFrame;

        static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Ends everything as quitting does (OnDisable, OnDestroy), then starts afresh.</summary>
        internal static void Reset()
        {
            pendingWake = null;
            foreach (var go in roots.ToArray()) DestroyNow(go, true);
            foreach (var go in roots.ToArray()) MarkDestroyed(go.transform);
            roots.Clear();
            startQueue.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            sceneLoads.Clear();
            sceneBuilders.Clear();
            pendingWake = null;
            activeScene = "";
            time = 0;
            frame = 0;
            deltaTime = 0;
        }

        /// <summary>Every live scene object in hierarchy order (depth first), optionally inactive ones too.</summary>
        internal static IEnumerable<GameObject> AllObjects(bool includeInactive)
        {
            var stack = new Stack<Transform>();
            for (int i = roots.Count - 1; i >= 0; i--) stack.Push(roots[i].transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                var go = t.gameObject;
                if (go.m_destroyed || (!includeInactive && !go.m_activeSelf)) continue;
                yield return go;
                for (int i = t.m_children.Count - 1; i >= 0; i--) stack.Push(t.m_children[i]);
            }
        }

        // ---- messages ----

        /// <summary>The most derived method of that name with no parameters, whatever its access.</summary>
        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (s_messages.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            }
            s_messages[(type, name)] = m;
            return m;
        }

        internal static object Call(Component c, MethodInfo m, params object[] args)
        {
            try
            {
                return m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static void CallMessage(Component c, string name)
        {
            var m = FindMessage(c.GetType(), name);
            if (m == null) return;
            var result = Call(c, m);
            // Any message that returns an IEnumerator is started as a coroutine here, Awake
            // included, whereas in Unity Awake cannot act as a coroutine.
            if (result is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine);
        }

        internal static void SendMessage(GameObject go, string method, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            if (go.activeInHierarchy)
            {
                foreach (var mb in go.m_components.OfType<MonoBehaviour>().ToArray())
                {
                    var m = FindReceiver(mb.GetType(), method, value, hasValue);
                    if (m == null) continue;
                    received = true;
                    Call(mb, m, m.GetParameters().Length == 1 ? new[] { value } : new object[0]);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + method + " has no receiver!");
            }
        }

        static MethodInfo FindReceiver(Type type, string name, object value, bool hasValue)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var candidates = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => m.Name == name).ToArray();
                if (candidates.Length == 0) continue;
                var one = candidates.FirstOrDefault(m =>
                {
                    var ps = m.GetParameters();
                    return hasValue && ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value));
                });
                return one ?? candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
            }
            return null;
        }

        // ---- lifecycle ----

        internal static void ComponentAdded(Component c)
        {
            var go = c.gameObject;
            if (go.m_isAsset) return;
            if (pendingWake != null) { pendingWake.Add(c); return; }
            if (go.activeInHierarchy) Wake(c);
        }

        /// <summary>Awake, then OnEnable when enabled, and Start queued for the next frame.</summary>
        internal static void Wake(Component c)
        {
            if (c.m_destroyed || c.gameObject.m_isAsset || !c.gameObject.activeInHierarchy) return;
            if (!c.m_awoken)
            {
                c.m_awoken = true;
                CallMessage(c, "Awake");
            }
            Enable(c);
        }

        static void Enable(Component c)
        {
            if (c.m_destroyed || c.m_enabledState || !(c is Behaviour b) || !b.enabled || !c.gameObject.activeInHierarchy) return;
            c.m_enabledState = true;
            CallMessage(c, "OnEnable");
            if (c is MonoBehaviour mb && !mb.m_started && !startQueue.Contains(mb)) startQueue.Add(mb);
        }

        static void Disable(Component c)
        {
            if (!c.m_enabledState) return;
            c.m_enabledState = false;
            CallMessage(c, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_destroyed || b.gameObject == null || b.gameObject.m_isAsset || pendingWake != null) return;
            if (b.enabled) Wake(b);
            else Disable(b);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (go.m_isAsset || pendingWake != null) return;
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            foreach (var c in Subtree(go.transform, true).SelectMany(t => t.gameObject.m_components.ToArray()))
            {
                if (now) Wake(c);
                else
                {
                    Disable(c);
                    if (c is MonoBehaviour mb) StopCoroutines(mb, null);
                }
            }
        }

        /// <summary>The transform and its descendants; with onlyActiveSelf, branches switched off themselves are left out.</summary>
        static List<Transform> Subtree(Transform root, bool onlyActiveSelf)
        {
            var list = new List<Transform>();
            void Walk(Transform t)
            {
                if (onlyActiveSelf && t != root && !t.gameObject.m_activeSelf) return;
                list.Add(t);
                foreach (var ch in t.m_children.ToArray()) Walk(ch);
            }
            Walk(root);
            return list;
        }

        /// <summary>Builds objects as a scene load does: Awake and OnEnable only once all of them exist.</summary>
        internal static void Build(Action build)
        {
            var outer = pendingWake;
            pendingWake = new List<Component>();
            var created = pendingWake;
            try
            {
                build();
            }
            finally
            {
                pendingWake = outer;
            }
            foreach (var c in created)
            {
                if (outer != null) outer.Add(c);
                else Wake(c);
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
            destroyQueue.Add((obj, time + Math.Max(0, delay)));
        }

        internal static void DestroyNow(Object obj, bool callbacks)
        {
            if (obj.m_destroyed) return;
            if (obj is GameObject go)
            {
                var all = Subtree(go.transform, false);
                var comps = all.SelectMany(t => t.gameObject.m_components).ToArray();
                if (callbacks)
                {
                    foreach (var c in comps) Disable(c);
                }
                foreach (var mb in comps.OfType<MonoBehaviour>()) StopCoroutines(mb, null);
                if (callbacks)
                {
                    foreach (var c in comps) if (c.m_awoken && !c.m_destroyed) CallMessage(c, "OnDestroy");
                }
                go.transform.Detach();
                MarkDestroyed(go.transform);
            }
            else if (obj is Component c)
            {
                if (c is Transform) return;
                if (callbacks)
                {
                    Disable(c);
                    if (c.m_awoken) CallMessage(c, "OnDestroy");
                }
                if (c is MonoBehaviour mb) StopCoroutines(mb, null);
                c.gameObject?.m_components.Remove(c);
                c.m_destroyed = true;
            }
            else
            {
                obj.m_destroyed = true;
            }
        }

        static void MarkDestroyed(Transform root)
        {
            foreach (var t in Subtree(root, false))
            {
                t.gameObject.m_destroyed = true;
                foreach (var c in t.gameObject.m_components)
                {
                    c.m_destroyed = true;
                    if (c is MonoBehaviour mb)
                    {
                        invokes.RemoveAll(i => i.owner == (object)mb);
                        foreach (var co in coroutines) if (co.m_owner == mb) co.m_stopped = true;
                    }
                }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner.gameObject == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_owner = owner };
            co.m_stack.Add(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in coroutines)
            {
                if (co.m_owner == owner && (routine == null || co.m_stack.Count > 0 && co.m_stack[0] == routine)) co.m_stopped = true;
            }
        }

        /// <summary>Runs the coroutine up to its next yield and records what it waits for.</summary>
        static void Advance(Coroutine co)
        {
            co.m_wait = Coroutine.Wait.None;
            while (true)
            {
                if (co.m_stopped) { Finish(co); return; }
                var top = co.m_stack[co.m_stack.Count - 1];
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.m_stopped) { Finish(co); return; }
                if (!moved)
                {
                    co.m_stack.RemoveAt(co.m_stack.Count - 1);
                    if (co.m_stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is Coroutine))
                {
                    co.m_stack.Add(nested);
                    continue;
                }
                co.m_resumeFrame = frame + 1;
                switch (y)
                {
                    case WaitForSeconds w:
                        co.m_wait = Coroutine.Wait.Seconds;
                        co.m_until = time + w.m_Seconds;
                        break;
                    case WaitForEndOfFrame _:
                        co.m_wait = Coroutine.Wait.EndOfFrame;
                        co.m_resumeFrame = inEndOfFrame ? frame + 1 : frame;
                        break;
                    case Coroutine other:
                        co.m_wait = Coroutine.Wait.Other;
                        co.m_waitFor = other;
                        break;
                    case AsyncOperation op:
                        co.m_wait = Coroutine.Wait.Other;
                        co.m_waitFor = op;
                        break;
                    default:
                        co.m_wait = Coroutine.Wait.NextFrame;
                        break;
                }
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_done = true;
            coroutines.Remove(co);
        }

        static bool Ready(Coroutine co)
        {
            switch (co.m_wait)
            {
                case Coroutine.Wait.NextFrame: return frame >= co.m_resumeFrame;
                case Coroutine.Wait.Seconds: return frame >= co.m_resumeFrame && time >= co.m_until - 1e-6;
                case Coroutine.Wait.Other:
                    return co.m_waitFor is Coroutine c ? c.m_done : ((AsyncOperation)co.m_waitFor).isDone;
                default: return false;
            }
        }

        // ---- the frame ----

        internal static void Frame(float dt)
        {
            frame++;
            deltaTime = dt;
            time += dt;
            ProcessSceneLoads();
            Canvas.PlaceAll();
            EventSystem.ProcessInput();
            SendMouseEvents();

            foreach (var mb in startQueue.ToArray())
            {
                if (mb.m_destroyed || !mb.isActiveAndEnabled || mb.m_started) { if (mb.m_destroyed || mb.m_started) startQueue.Remove(mb); continue; }
                startQueue.Remove(mb);
                mb.m_started = true;
                CallMessage(mb, "Start");
            }

            RunUpdate("Update");

            foreach (var inv in invokes.Where(i => i.time <= time + 1e-6).ToArray())
            {
                invokes.Remove(inv);
                if (inv.owner) CallMessage(inv.owner, inv.method);
            }
            foreach (var co in coroutines.ToArray())
            {
                if (co.m_stopped) { Finish(co); continue; }
                if (!co.m_done && Ready(co)) Advance(co);
            }

            RunUpdate("LateUpdate");

            foreach (var d in destroyQueue.Where(d => d.time <= time + 1e-6).ToArray())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.obj, true);
            }
            UI.LayoutGroup.LayoutAll();

            inEndOfFrame = true;
            foreach (var co in coroutines.ToArray())
            {
                if (!co.m_done && !co.m_stopped && co.m_wait == Coroutine.Wait.EndOfFrame && frame >= co.m_resumeFrame) Advance(co);
            }
            inEndOfFrame = false;
            Input.EndFrame();
        }

        static GameObject s_mouseTarget;

        /// <summary>OnMouseDown/OnMouseUp to the object whose collider is under the pointer.</summary>
        static void SendMouseEvents()
        {
            // Only OnMouseDown and OnMouseUp are sent; Unity also sends OnMouseDrag, OnMouseEnter,
            // OnMouseOver, OnMouseExit and OnMouseUpAsButton.
            if (Input.GetMouseButtonDown(0))
            {
                // AllLayers includes the Ignore Raycast layer, which Unity's mouse events skip,
                // and the hit comes from a 2D point test, not from a ray cast from the camera.
                s_mouseTarget = Physics2D.OverlapPoint(Camera.ScreenToWorld(Input.mousePosition), Physics2D.AllLayers)?.gameObject;
                if (s_mouseTarget != null) SendMessage(s_mouseTarget, "OnMouseDown", null, false, SendMessageOptions.DontRequireReceiver);
            }
            if (Input.GetMouseButtonUp(0) && s_mouseTarget != null)
            {
                SendMessage(s_mouseTarget, "OnMouseUp", null, false, SendMessageOptions.DontRequireReceiver);
                s_mouseTarget = null;
            }
        }

        static void RunUpdate(string message)
        {
            var list = AllObjects(false).SelectMany(g => g.m_components).OfType<MonoBehaviour>()
                .Where(mb => mb.m_started && FindMessage(mb.GetType(), message) != null).ToArray();
            foreach (var mb in list)
            {
                if (mb.isActiveAndEnabled) CallMessage(mb, message);
            }
        }

        // ---- scenes ----

        internal static AsyncOperation QueueSceneLoad(string name)
        {
            if (!sceneBuilders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            sceneLoads.Add((name, op));
            return op;
        }

        static void ProcessSceneLoads()
        {
            // Each queued load completes at the start of the next frame, and its isDone turns true
            // at once; Unity's asynchronous loads can span several frames.
            foreach (var load in sceneLoads.ToArray())
            {
                sceneLoads.Remove(load);
                LoadScene(load.scene);
                load.op.isDone = true;
            }
        }

        /// <summary>Destroys every root not kept by DontDestroyOnLoad, then builds the scene.</summary>
        internal static void LoadScene(string name)
        {
            foreach (var go in roots.Where(g => !g.m_dontDestroy).ToArray()) DestroyNow(go, true);
            activeScene = name;
            Build(sceneBuilders[name]);
        }
    }
}
