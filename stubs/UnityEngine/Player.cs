// Stand-in for the engine player's frame loop: Awake, Start, FixedUpdate, Update, coroutines,
// LateUpdate and destruction, one fixed step of 0.02 s a frame. The host calls Step in real time,
// tests call it at once. Not the engine; see README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Player
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static int deferAwake;
        static readonly List<Component> pendingAwake = new List<Component>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Runs a builder: Awake comes once every object it makes has its fields.</summary>
        public static void Build(Action builder)
        {
            deferAwake++;
            try { builder(); }
            finally { deferAwake--; FlushAwake(); }
        }

        /// <summary>Turns a built object into a prefab: not in the scene, never awake, only copied.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            foreach (GameObject g in go.transform.Subtree()) { g.asset = true; objects.Remove(g); }
            return go;
        }

        /// <summary>Every live object, for the host's look command.</summary>
        public static IEnumerable<GameObject> Objects { get { return objects.Where(g => !g.destroyed); } }

        /// <summary>Forgets every object and setting, for tests.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects.ToList()) g.destroyed = true;
            objects.Clear(); pendingAwake.Clear(); pendingDestroy.Clear();
            Networking.Net.Stop();
            Time.Reset(); Input.Reset(); Physics2D.Reset(); SceneManager.Reset(); Resources.Reset(); PlayerPrefs.Reset();
            QuitRequested = false;
            Application.version = "1.0";
            Application.platform = RuntimePlatform.LinuxPlayer;
            Screen.width = 1920;
            Screen.height = 1080;
        }

        public static void Step(int frames = 1)
        {
            for (int f = 0; f < frames; f++) StepOnce();
        }

        static void StepOnce()
        {
            Time.BeginFrame();
            Input.BeginFrame();
            SceneManager.Tick();
            for (int pass = 0; pass < 10; pass++)
            {
                List<MonoBehaviour> toStart = Behaviours().Where(b => b.awoken && !b.started).ToList();
                if (toStart.Count == 0) break;
                foreach (MonoBehaviour b in toStart)
                    if (!b.destroyed && !b.started && b.isActiveAndEnabled)
                    {
                        b.started = true;
                        if (Send(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
                    }
            }
            Run("FixedUpdate");
            Physics2D.Simulate();
            Run("Update");
            foreach (MonoBehaviour b in Behaviours())
                foreach (Coroutine co in b.coroutines.ToList())
                    if (!co.done && !b.destroyed && b.gameObject.activeInHierarchy) Advance(co);
            Run("LateUpdate");
            double now = Time.timeAsDouble;
            List<KeyValuePair<Object, double>> due = pendingDestroy.Where(p => p.Value <= now).ToList();
            foreach (KeyValuePair<Object, double> p in due) { pendingDestroy.Remove(p); DestroyNow(p.Key); }
            Input.EndFrame();
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return objects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList());
        }

        static void Run(string message)
        {
            foreach (MonoBehaviour b in Behaviours())
                if (!b.destroyed && b.started && b.isActiveAndEnabled) Send(b, message);
        }

        /// <summary>Calls a message method found by name on the runtime type, most derived first.</summary>
        internal static object Send(Component c, string message, params object[] args)
        {
            Type type = c.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                messages[(type, message)] = method;
            }
            if (method == null) return null;
            try { return method.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void Added(Component c)
        {
            if (deferAwake > 0) pendingAwake.Add(c);
            else if (!c.go.asset && c.go.activeInHierarchy) Awake(c);
        }

        internal static void FlushAwake()
        {
            if (deferAwake > 0) return;
            List<Component> list = pendingAwake.ToList();
            pendingAwake.Clear();
            foreach (Component c in list)
                if (!c.destroyed && !c.go.asset && !c.awoken && c.go.activeInHierarchy) Awake(c);
        }

        static void Awake(Component c)
        {
            c.awoken = true;
            // OnEnable goes out even when the script's enabled flag is false. The same holds for
            // OnEnable and OnDisable in ActiveChanged. Unity runs Awake either way but sends
            // OnEnable and OnDisable only to enabled scripts.
            if (c is MonoBehaviour) { Send(c, "Awake"); Send(c, "OnEnable"); }
        }

        internal static void ActiveChanged(List<GameObject> changed, bool active)
        {
            foreach (GameObject g in changed)
            {
                if (g.asset) continue;
                if (active)
                {
                    foreach (Component c in g.components.ToList())
                        if (deferAwake > 0) pendingAwake.Add(c);
                        else if (!c.awoken) Awake(c);
                        else if (c is MonoBehaviour) Send(c, "OnEnable");
                }
                else
                {
                    Physics2D.Leave(g, null);
                    foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
                    {
                        b.StopAllCoroutines();
                        if (b.awoken) Send(b, "OnDisable");
                    }
                }
            }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj is null) return;
            pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is Component c)
            {
                if (c is Collider2D) Physics2D.Leave(c.go, c);
                c.destroyed = true;
                c.go.components.Remove(c);
                // OnDestroy comes without an OnDisable before it, both here and when a whole
                // object is destroyed. Unity sends OnDisable first to an enabled script on an
                // active object.
                if (c is MonoBehaviour b) { b.StopAllCoroutines(); if (b.awoken) Send(b, "OnDestroy"); }
                return;
            }
            if (!(obj is GameObject go)) { obj.destroyed = true; return; }
            foreach (GameObject g in go.transform.Subtree().Reverse().ToList())
            {
                Physics2D.Leave(g, null);
                foreach (Component comp in g.components.ToList())
                {
                    if (comp is MonoBehaviour b) { b.StopAllCoroutines(); if (b.awoken) Send(b, "OnDestroy"); }
                    comp.destroyed = true;
                }
                g.destroyed = true;
                objects.Remove(g);
            }
            go.transform.SetParent(null, false);
        }

        internal static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.waiting != null && !Ready(co)) return;
                co.waiting = null;
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); moved = false; co.stack.Clear(); }
                if (!moved)
                {
                    if (co.stack.Count > 0) co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; co.owner.coroutines.Remove(co); }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waiting = y ?? nextFrame;
                co.since = Time.frameCount;
                co.until = y is WaitForSeconds w ? Time.timeAsDouble + w.seconds : 0;
                return;
            }
        }

        static readonly object nextFrame = new object();

        static bool Ready(Coroutine co)
        {
            switch (co.waiting)
            {
                case WaitForSeconds _: return Time.timeAsDouble + 1e-6 >= co.until;
                case Coroutine other: return other.done;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                case AsyncOperation op: return op.isDone;
                default: return Time.frameCount > co.since;
            }
        }
    }
}
