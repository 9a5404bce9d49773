// Stand-in for Unity's player loop (the engine's own frame loop, not a Unity API class): it runs the
// messages by name as Unity does (Awake/OnEnable when added or activated, Start before the first Update,
// FixedUpdate (then the physics step)/Update/LateUpdate, OnDisable/OnDestroy), coroutines, Invoke, deferred Destroy and scene loads.
// The host (examples/Start, the tests) calls Frame/Run/RunUntil. Frames keep pace with real time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Nothing moves between the host's calls, unlike Unity, where the engine drives the loop by
    /// itself. Each Frame first sleeps until real time catches up with Time.unscaledTime. Messages
    /// are found by reflection, searching the script's class chain up to but not including
    /// MonoBehaviour. A lookup, a miss included, is cached per type, name and argument count.
    /// Objects, coroutines, invokes and pending destroys live in static lists, so a process holds
    /// one world until Reset clears them.
    /// </summary>
    public static class PlayerLoop
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        internal static bool CreatingAssets;
        internal static bool QuitRequested;

        /// <summary>Exceptions thrown by the game's code inside messages, coroutines and invokes (Unity logs them and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>True once Application.Quit has been handled.</summary>
        public static bool HasQuit { get; private set; }

        sealed class InvokeEntry { public MonoBehaviour owner; public string method; public float due; public float repeat; }

        // ---------- hosting ----------
        public static void Run(int frames) { for (int i = 0; i < frames && !HasQuit; i++) Frame(); }
        public static bool RunUntil(Func<bool> condition, int maxFrames = 100000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                if (HasQuit) return false;
                Frame();
            }
            return condition();
        }

        /// <summary>Objects created inside this scope are assets (prefabs): in no scene, and they get no messages.</summary>
        public static IDisposable Assets() { return new AssetScope(); }
        sealed class AssetScope : IDisposable
        {
            readonly bool previous = CreatingAssets;
            public AssetScope() { CreatingAssets = true; }
            public void Dispose() { CreatingAssets = previous; }
        }

        /// <summary>Destroys every object and clears the loop's state, time and scenes (for a fresh start in the same process).</summary>
        public static void Reset()
        {
            foreach (GameObject go in SceneObjects()) if (go.transform.parent == null) DestroyNow(go);
            objects.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroys.Clear(); Exceptions.Clear();
            QuitRequested = false; HasQuit = false;
            Time.Reset();
            clockOffset = clock.Elapsed.TotalSeconds;
            Resources.Reset();
            SceneManager.Reset();
        }

        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        static double clockOffset;

        public static void Frame()
        {
            // Frames keep pace with real time, as Unity's do: the game's own threads (the database,
            // the network) and its timeouts count on it.
            double ahead = Time.unscaledTime - (clock.Elapsed.TotalSeconds - clockOffset);
            if (ahead > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
            Time.BeginFrame();
            RunStarts();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-6f)
            {
                Time.BeginFixedStep();
                Broadcast("FixedUpdate");
                Physics.Simulate();
                ResumeCoroutines(Phase.Fixed);
                Time.EndFixedStep();
            }
            RunStarts();
            Broadcast("Update");
            foreach (Animator a in Object.FindObjectsOfType<Animator>()) a.Tick(Time.deltaTime);
            RunInvokes();
            ResumeCoroutines(Phase.Update);
            Broadcast("LateUpdate");
            Render();
            // OnGUI is sent once per frame with no GUI event behind it, unlike Unity, which calls
            // it at least twice a frame (once to lay out and once to repaint) and again for each
            // input event.
            Broadcast("OnGUI");
            ResumeCoroutines(Phase.EndOfFrame);
            ProcessDestroys();
            SceneManager.ProcessPending();
            if (QuitRequested && !HasQuit) DoQuit();
        }

        static void DoQuit()
        {
            SendToAll("OnApplicationQuit", null);
            HasQuit = true;
            foreach (GameObject go in SceneObjects()) if (go.transform.parent == null) DestroyNow(go);
        }

        /// <summary>Sends a message to every MonoBehaviour of every active object, as Unity does for OnApplicationPause and the like.</summary>
        public static void SendToAll(string message, object arg)
        {
            foreach (GameObject go in SceneObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.ComponentList.ToArray())
                        if (c is MonoBehaviour && !c.destroyed && c.awoken) Send(c, message, arg, arg != null);
        }

        // ---------- objects ----------
        internal static void Add(GameObject go) { objects.Add(go); }
        internal static List<GameObject> SceneObjects()
        {
            List<GameObject> list = new List<GameObject>(objects.Count);
            foreach (GameObject go in objects) if (!go.destroyed) list.Add(go);
            return list;
        }
        internal static int RootIndex(GameObject go)
        {
            int i = 0;
            foreach (GameObject o in objects)
            {
                if (o == go) return i;
                if (!o.destroyed && o.transform.parent == null && o.sceneHandle == go.sceneHandle) i++;
            }
            return i;
        }

        // Brings the messages of a hierarchy up to date with its active/enabled state.
        internal static void RefreshActivation(GameObject root)
        {
            foreach (GameObject go in new List<GameObject>(root.Hierarchy()))
            {
                if (go.destroyed || !go.registered) continue;
                bool active = go.activeInHierarchy;
                foreach (Component c in go.ComponentList.ToArray())
                {
                    if (c.destroyed) continue;
                    if (active)
                    {
                        if (!c.awoken) { c.awoken = true; Send(c, "Awake", null, false); }
                        if (c.destroyed || !go.activeInHierarchy) break;
                        bool enabled = !(c is Behaviour b) || b.enabledValue;
                        if (enabled && !c.enabledDelivered) { c.enabledDelivered = true; Send(c, "OnEnable", null, false); }
                        else if (!enabled && c.enabledDelivered) { c.enabledDelivered = false; Send(c, "OnDisable", null, false); }
                    }
                    else
                    {
                        if (c.enabledDelivered) { c.enabledDelivered = false; Send(c, "OnDisable", null, false); }
                        if (c is MonoBehaviour m) StopCoroutines(m, co => true);
                    }
                }
            }
        }

        static void RunStarts()
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.ComponentList.ToArray())
                    if (c is MonoBehaviour m && !m.started && m.awoken && m.enabledValue && !m.destroyed && go.activeInHierarchy && !Doomed(m))
                    {
                        m.started = true;
                        Send(m, "Start", null, false);
                    }
            }
        }

        static void Broadcast(string message)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.ComponentList.ToArray())
                    if (c is MonoBehaviour m && m.started && m.enabledValue && !m.destroyed && go.activeInHierarchy && !Doomed(m))
                        Send(m, message, null, false);
            }
        }

        // Each enabled camera "renders": the scripts on its object get OnPreRender and OnPostRender.
        static void Render()
        {
            foreach (Camera cam in Object.FindObjectsOfType<Camera>())
            {
                MonoBehaviour[] scripts = cam.GetComponents<MonoBehaviour>();
                foreach (MonoBehaviour m in scripts) if (m.enabledValue && m.started) Send(m, "OnPreRender", null, false);
                foreach (MonoBehaviour m in scripts) if (m.enabledValue && m.started && !m.destroyed) Send(m, "OnPostRender", null, false);
            }
        }

        // A script whose Destroy is pending (its own, or its object's or a parent's) gets no more Start or Update.
        static bool Doomed(Component c)
        {
            if (c.destroyPending) return true;
            for (Transform t = c.transform; t != null; t = t.parent) if (t.gameObject.destroyPending) return true;
            return false;
        }

        // ---------- messages ----------
        static MethodInfo Find(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (methodCache.TryGetValue(key, out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == args) { found = m; break; }
            methodCache[key] = found;
            return found;
        }

        // Calls a message by name with Unity's rules: a method with the argument, else one without.
        // A message that returns IEnumerator runs as a coroutine. Returns whether a receiver was found.
        internal static bool Send(Component c, string method, object arg, bool withArg)
        {
            MethodInfo m = withArg || arg != null ? Find(c.GetType(), method, 1) : null;
            object[] args = null;
            if (m != null) args = new[] { Coerce(arg, m.GetParameters()[0].ParameterType) };
            else m = Find(c.GetType(), method, 0);
            if (m == null) return false;
            object result = Invoke(c, m, args);
            if (result is IEnumerator e && c is MonoBehaviour mb && !c.destroyed && c.gameObject.activeInHierarchy)
                StartCoroutine(mb, e, null);
            return true;
        }

        internal static object Call(Component c, string method, object arg)
        {
            MethodInfo m = arg != null ? Find(c.GetType(), method, 1) : null;
            if (m != null) return Invoke(c, m, new[] { Coerce(arg, m.GetParameters()[0].ParameterType) });
            m = Find(c.GetType(), method, 0);
            return m == null ? null : Invoke(c, m, null);
        }

        static object Coerce(object arg, Type type)
        {
            if (arg == null || type.IsInstanceOfType(arg)) return arg;
            try { return Convert.ChangeType(arg, type); } catch (Exception) { return arg; }
        }

        static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(m.IsStatic ? null : target, args); }
            catch (TargetInvocationException ex) { Report(ex.InnerException ?? ex); return null; }
        }

        internal static void Report(Exception ex)
        {
            Exceptions.Add(ex);
            Debug.LogException(ex);
        }

        // ---------- coroutines ----------
        enum Phase { Update, Fixed, EndOfFrame }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine co = new Coroutine(owner, routine, methodName);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (co.Owner == owner && !co.Done && match(co)) { co.Done = true; coroutines.Remove(co); }
        }

        // Runs the coroutine to its next yield and records what it waits for.
        static void Step(Coroutine co)
        {
            while (!co.Done)
            {
                IEnumerator top = co.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Report(ex); Finish(co); return; }
                if (co.Done) return;
                if (!moved)
                {
                    co.Stack.Pop();
                    if (co.Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested) { co.Stack.Push(nested); continue; }
                co.Wait = current;
                co.WaitFrame = Time.frameCount;
                if (current is WaitForSeconds ws) co.Deadline = Time.time + ws.Seconds;
                return;
            }
        }

        static void Finish(Coroutine co) { co.Done = true; coroutines.Remove(co); }

        static bool Ready(Coroutine co, Phase phase)
        {
            object w = co.Wait;
            switch (w)
            {
                case WaitForFixedUpdate _: return phase == Phase.Fixed;
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                default: if (phase != Phase.Update) return false; break;
            }
            switch (w)
            {
                case null: return Time.frameCount > co.WaitFrame;
                case WaitForSeconds _: return Time.time >= co.Deadline - 1e-5f;
                case Coroutine other: return other.Done;
                case AsyncOperation op: return op.isDone;
                default: return Time.frameCount > co.WaitFrame;
            }
        }

        static void ResumeCoroutines(Phase phase)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.Done) continue;
                MonoBehaviour owner = co.Owner;
                if (owner.destroyed || !owner.gameObject.activeInHierarchy) { Finish(co); continue; }
                if (Ready(co, phase)) Step(co);
            }
        }

        // ---------- Invoke ----------
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invokes.Exists(i => i.owner == owner && (method == null || i.method == method));
        }
        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (!invokes.Contains(e)) continue;
                if (e.owner.destroyed) { invokes.Remove(e); continue; }
                if (Time.time < e.due - 1e-5f) continue;
                if (e.repeat > 0f) e.due += e.repeat; else invokes.Remove(e);
                if (e.owner.gameObject.activeInHierarchy) Call(e.owner, e.method, null);
            }
        }

        // ---------- Destroy ----------
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (delay <= 0f) obj.destroyPending = true;
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void ProcessDestroys()
        {
            foreach (var pair in pendingDestroys.ToArray())
            {
                if (Time.time + 1e-5f < pair.Value) continue;
                pendingDestroys.Remove(pair);
                if (pair.Key) DestroyNow(pair.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                List<GameObject> all = new List<GameObject>(go.Hierarchy());
                foreach (GameObject g in all)
                    foreach (Component c in g.ComponentList.ToArray())
                        if (c.enabledDelivered) { c.enabledDelivered = false; Send(c, "OnDisable", null, false); }
                foreach (GameObject g in all)
                    foreach (Component c in g.ComponentList.ToArray())
                    {
                        if (c.awoken) Send(c, "OnDestroy", null, false);
                        Forget(c);
                    }
                go.transform.DetachFromParent();
                foreach (GameObject g in all) { g.destroyed = true; objects.Remove(g); }
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
                if (c.enabledDelivered) { c.enabledDelivered = false; Send(c, "OnDisable", null, false); }
                if (c.awoken) Send(c, "OnDestroy", null, false);
                Forget(c);
                c.gameObject.RemoveComponent(c);
            }
            else if (obj is ScriptableObject so)
            {
                ScriptableObject.Live.Remove(so);
                CallPlain(so, "OnDisable");
                CallPlain(so, "OnDestroy");
                so.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour m) { StopCoroutines(m, co => true); CancelInvoke(m, null); }
        }

        internal static void CallPlain(object target, string method)
        {
            MethodInfo m = null;
            for (Type t = target.GetType(); t != null && m == null; t = t.BaseType)
                m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (m != null) Invoke(target, m, null);
        }
    }
}
