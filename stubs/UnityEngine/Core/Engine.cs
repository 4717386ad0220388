// Stand-in for Unity's player loop: object registry, message methods in Unity's order, coroutines, Invoke,
// deferred Destroy, scene loads and quitting. The Player (stubs/Player) and the tests drive it frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Player")]
[assembly: InternalsVisibleTo("Tests")]

namespace UnityEngine
{
    public partial class Component
    {
        internal bool m_Awoken, m_OnEnabled, m_Started;
    }

    internal static class Engine
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour mb, string method, float time, float repeat)> s_Invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly List<(Object obj, float time)> s_DestroyQueue = new List<(Object, float)>();
        static readonly List<(string scene, AsyncOperation op)> s_SceneLoads = new List<(string, AsyncOperation)>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Queue<Action> s_MainThread = new Queue<Action>();
        internal static int Loading;
        internal static bool QuitRequested;
        internal static Func<string, bool> SceneBuilder;
        internal static Func<string, GameObject> PrefabProvider;

        internal static void Register(GameObject go) => s_Objects.Add(go);
        internal static void Unregister(GameObject go) => s_Objects.Remove(go);
        internal static List<GameObject> LiveObjects() => s_Objects.Where(g => !g.m_Destroyed && !g.IsAsset).ToList();
        internal static IEnumerable<GameObject> Roots() => LiveObjects().Where(g => g.transform.parent == null);
        internal static void Post(Action a) { lock (s_MainThread) s_MainThread.Enqueue(a); }

        // Unity's UnitySynchronizationContext: an await in a script continues on the main thread, in the next frame.
        sealed class MainThreadContext : System.Threading.SynchronizationContext
        {
            public override void Post(System.Threading.SendOrPostCallback d, object state) => Engine.Post(() => d(state));
            public override System.Threading.SynchronizationContext CreateCopy() => this;
        }
        static readonly MainThreadContext s_Context = new MainThreadContext();
        static void UseMainThreadContext()
        {
            if (System.Threading.SynchronizationContext.Current != s_Context) System.Threading.SynchronizationContext.SetSynchronizationContext(s_Context);
        }

        // ---- message methods ----
        static MethodInfo Find(Type t, string name, int argc)
        {
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue((t, name + argc), out MethodInfo m)) return m;
                for (Type k = t; k != null && m == null; k = k.BaseType)
                    m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc);
                s_Methods[(t, name + argc)] = m;
                return m;
            }
        }
        internal static bool Has(Component c, string name) => Find(c.GetType(), name, 0) != null;
        internal static object Call(Component c, string name, object[] args = null)
        {
            MethodInfo m = Find(c.GetType(), name, args?.Length ?? 0);
            if (m == null) return null;
            try { return m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }

        // ---- lifecycle ----
        internal static void ComponentAdded(Component c)
        {
            if (Loading > 0 || c.gameObject.IsAsset || !c.gameObject.activeInHierarchy) return;
            Awake(c);
            if (!(c is Behaviour b) || b.enabled) Enable(c);
        }
        static void Awake(Component c)
        {
            if (c.m_Awoken || c.m_Destroyed) return;
            c.m_Awoken = true;
            if (c is MonoBehaviour) Call(c, "Awake");
        }
        internal static void Enable(Component c)
        {
            if (!c.m_Awoken || c.m_OnEnabled || c.m_Destroyed || !(c is MonoBehaviour)) return;
            c.m_OnEnabled = true;
            Call(c, "OnEnable");
        }
        internal static void Disable(Component c)
        {
            if (!c.m_OnEnabled) return;
            c.m_OnEnabled = false;
            Call(c, "OnDisable");
        }
        internal static void Destroyed(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (c.m_Awoken) Call(c, "OnDestroy");
                StopAllCoroutines(mb);
                CancelInvoke(mb, null);
            }
        }
        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (Loading > 0 || go.IsAsset) return;
            if (active) Activate(go); else Deactivate(go);
        }
        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                Awake(c);
                if (go.activeInHierarchy && (!(c is Behaviour b) || b.enabled)) Enable(c);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf) Activate(child.gameObject);
        }
        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                Disable(c);
                if (c is MonoBehaviour mb) StopAllCoroutines(mb);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf) Deactivate(child.gameObject);
        }

        // ---- scene building (the Player's stand-in for scene data) ----
        internal static void BeginLoad() { UseMainThreadContext(); Loading++; }

        // ---- frame ----
        static readonly System.Diagnostics.Stopwatch s_Clock = System.Diagnostics.Stopwatch.StartNew();
        static double s_LastFrame;
        internal static float RealTime => (float)s_Clock.Elapsed.TotalSeconds;

        static List<MonoBehaviour> Behaviours() =>
            LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components.ToArray())
                .OfType<MonoBehaviour>().Where(m => !m.m_Destroyed && m.enabled && m.m_Awoken).ToList();

        internal static void Frame()
        {
            double now = s_Clock.Elapsed.TotalSeconds;
            float dt = Math.Min((float)(now - s_LastFrame), Time.maximumDeltaTime);
            if (Time.frameCount == 0) dt = 0.02f;
            s_LastFrame = now;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += dt;

            UseMainThreadContext();
            RunPosted();
            foreach (MonoBehaviour mb in Behaviours())
                if (!mb.m_Started && mb.isActiveAndEnabled)
                {
                    mb.m_Started = true;
                    if (Call(mb, "Start") is IEnumerator e) StartCoroutine(mb, e);
                }
            List<MonoBehaviour> live = Behaviours().Where(m => m.m_Started).ToList();
            // FixedUpdate runs exactly once per frame here, with the frame's deltaTime, where
            // Unity runs it zero or more times per frame at the fixed timestep.
            Each(live, "FixedUpdate");
            Each(live, "Update");
            RunInvokes();
            ResumeCoroutines(false);
            Each(live, "LateUpdate");
            Input.Gui(live);
            RunSceneLoads();
            RunDestroys();
            ResumeCoroutines(true);
            Input.EndFrame();
            Time.frameCount++;
        }
        static void Each(List<MonoBehaviour> list, string message)
        {
            foreach (MonoBehaviour mb in list)
                if (mb.isActiveAndEnabled && !mb.m_Destroyed && Has(mb, message)) Call(mb, message);
        }
        internal static void CallAll(string message, object[] args = null)
        {
            foreach (MonoBehaviour mb in Behaviours()) if (Find(mb.GetType(), message, args?.Length ?? 0) != null) Call(mb, message, args);
        }
        static void RunPosted()
        {
            while (true)
            {
                Action a;
                lock (s_MainThread) { if (s_MainThread.Count == 0) return; a = s_MainThread.Dequeue(); }
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("StartCoroutine was given no routine");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("No coroutine started: " + owner.name + " is not active");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Root = routine };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }
        static void Step(Coroutine co)
        {
            while (true)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co.m_Done) return; // stopped while it ran (e.g. it deactivated its own object)
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator nested && !(cur is CustomYieldInstruction)) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = cur ?? (object)Time.frameCount;
                if (cur is WaitForSeconds w) co.m_WaitUntil = Time.time + w.m_Seconds;
                return;
            }
        }
        static void Finish(Coroutine co) { co.m_Done = true; co.m_Stack.Clear(); s_Coroutines.Remove(co); }
        static bool Ready(Coroutine co, bool endOfFrame)
        {
            switch (co.m_Wait)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return !endOfFrame && Time.time >= co.m_WaitUntil;
                case Coroutine c: return !endOfFrame && (c.m_Done);
                case AsyncOperation op: return !endOfFrame && op.isDone;
                case CustomYieldInstruction y: return !endOfFrame && !y.keepWaiting;
                case int frame: return !endOfFrame && frame < Time.frameCount;
                default: return !endOfFrame;
            }
        }
        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done || !s_Coroutines.Contains(co)) continue;
                if (co.m_Owner == null || !co.m_Owner.gameObject.activeInHierarchy) { Finish(co); continue; }
                if (Ready(co, endOfFrame)) Step(co);
            }
        }
        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co, IEnumerator routine)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (c.m_Owner == owner && (c == co || (routine != null && c.m_Root == routine))) Finish(c);
        }
        internal static void StopCoroutine(MonoBehaviour owner, string method)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (c.m_Owner == owner && c.m_Method == method) Finish(c);
        }
        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Coroutines.ToArray()) if (ReferenceEquals(c.m_Owner, owner)) Finish(c);
        }

        // ---- Invoke ----
        internal static void Invoke(MonoBehaviour mb, string method, float time, float repeat) => s_Invokes.Add((mb, method, Time.time + time, repeat));
        internal static void CancelInvoke(MonoBehaviour mb, string method) => s_Invokes.RemoveAll(i => ReferenceEquals(i.mb, mb) && (method == null || i.method == method));
        static void RunInvokes()
        {
            foreach (var inv in s_Invokes.ToArray())
            {
                if (inv.time > Time.time || !s_Invokes.Contains(inv)) continue;
                s_Invokes.Remove(inv);
                if (inv.mb == null) continue;
                if (inv.repeat >= 0) s_Invokes.Add((inv.mb, inv.method, inv.time + Math.Max(inv.repeat, 0.001f), inv.repeat));
                Call(inv.mb, inv.method);
            }
        }

        // ---- Destroy, scenes, quit ----
        internal static void QueueDestroy(Object obj, float time) => s_DestroyQueue.Add((obj, time));
        static void RunDestroys()
        {
            foreach (var d in s_DestroyQueue.ToArray())
                if (d.time <= Time.time) { s_DestroyQueue.Remove(d); if (d.obj) d.obj.DestroyNow(); }
        }
        internal static AsyncOperation LoadScene(string scene)
        {
            var op = new AsyncOperation();
            s_SceneLoads.Add((scene, op));
            return op;
        }
        static void RunSceneLoads()
        {
            foreach (var load in s_SceneLoads.ToArray())
            {
                s_SceneLoads.Remove(load);
                // The current roots are destroyed before the builder is asked, so an unknown scene
                // name still clears the scene; Unity instead logs an error, gets no operation from
                // LoadSceneAsync and keeps the current scene.
                foreach (GameObject root in Roots().ToArray()) if (!root.m_DontDestroy) root.DestroyNow();
                bool built = SceneBuilder != null && SceneBuilder(load.scene);
                if (!built) Debug.LogError("No scene " + load.scene + " to load: the scene table has none of that name");
                load.op.Complete();
            }
        }
        static bool s_Quitting;
        // As in the Unity versions the scripts were written for, OnApplicationQuit runs before the wantsToQuit handlers
        // are asked, so a refused quit runs it too; a quit asked for from OnApplicationQuit is part of the one running.
        internal static bool Quit()
        {
            if (s_Quitting) return false;
            s_Quitting = true;
            try { CallAll("OnApplicationQuit"); }
            finally { s_Quitting = false; }
            foreach (Func<bool> f in Application.WantsToQuitHandlers()) if (!f()) return false;
            QuitRequested = true;
            return true;
        }
    }
}
