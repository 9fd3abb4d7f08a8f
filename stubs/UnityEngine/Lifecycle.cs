// Stands in for Unity's player loop: the frame (Start, FixedUpdate, Update, coroutines, end of frame,
// destroys, scene load), the lifecycle messages found by name, coroutines and their yield
// instructions, a simulated clock (Time) and SceneManager. Engine is this stand-in's own API for the
// console player and the tests; nothing here sleeps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Builds the scene of that name (the player sets it).</summary>
        public static Action<string> sceneBuilder;

        internal const double Step = 1.0 / 60, FixedStep = 0.02;
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static List<Action> nextFrame = new List<Action>();
        internal static string sceneToLoad, sceneName = "";
        internal static double clock, fixedClock;
        internal static int frame;
        static bool inFrame, atEndOfFrame;

        /// <summary>Runs the action at the start of the next frame (any thread may call this).</summary>
        public static void NextFrame(Action action) { lock (nextFrame) nextFrame.Add(action); }

        /// <summary>Destroys every object (OnDestroy runs) and puts the clock, input, screen,
        /// PlayerPrefs (reloaded from PLAYERPREFS_FILE) and the other engine state back to the start.</summary>
        public static void Reset()
        {
            foreach (Transform t in roots.ToArray()) DestroyNow(t.go);
            roots.Clear(); behaviours.Clear(); coroutines.Clear(); toDestroy.Clear();
            lock (nextFrame) nextFrame.Clear();
            sceneToLoad = null; sceneName = "";
            clock = fixedClock = 0; frame = 0; inFrame = atEndOfFrame = false;
            Screen.width = 1080; Screen.height = 1920;
            Input.Clear(); Application.Clear(); Random.Clear(); Resources.Clear(); Prefabs.Clear(); PlayerPrefs.Load();
        }

        /// <summary>One frame: input, queued actions, Start, FixedUpdate steps, Update, coroutines, end
        /// of frame, destroys, scene load; then the clock moves on by 1/60 s.</summary>
        public static void Frame()
        {
            inFrame = true;
            frame++;
            Input.BeginFrame();
            List<Action> actions;
            lock (nextFrame) { actions = nextFrame; nextFrame = new List<Action>(); }
            foreach (Action a in actions) Try(a.Invoke, "a queued action");
            // Start, also for what an earlier Start made.
            for (bool any = true; any;)
            {
                any = false;
                foreach (MonoBehaviour b in behaviours.ToArray())
                    if (!b.started && b.awoken && Live(b)) { b.started = any = true; Call(b, "Start"); }
            }
            for (; fixedClock + FixedStep <= clock + 1e-9; fixedClock += FixedStep) Send("FixedUpdate");
            Send("Update");
            RunCoroutines(false);
            atEndOfFrame = true;
            RunCoroutines(true);
            atEndOfFrame = false;
            while (toDestroy.Count > 0)
            {
                Object[] list = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
            if (sceneToLoad != null) LoadScene();
            clock += Step;
            inFrame = false;
        }

        static bool Live(MonoBehaviour b) { return !b.destroyed && b.enabled && b.go.activeInHierarchy; }

        // Newest first, as Unity tends to: a scene's scripts see input before the kept managers do
        // (Escape closes a window and does not also reach the Lobby).
        static void Send(string message)
        {
            MonoBehaviour[] all = behaviours.ToArray();
            for (int i = all.Length - 1; i >= 0; i--) if (all[i].started && Live(all[i])) Call(all[i], message);
        }

        // The message method of that name on the class or its bases, private ones too.
        internal static void Call(MonoBehaviour b, string message)
        {
            Type type = b.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, message)] = m;
            }
            if (m != null) Try(() => m.Invoke(b, null), type.Name + "." + message);
        }

        // Exceptions are reported and the game goes on, as in Unity.
        static void Try(Action action, string where)
        {
            try { action(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Console.Error.WriteLine("Exception in " + where + ": " + e);
            }
        }

        internal static void Awake(MonoBehaviour b)
        {
            if (b.awoken) return;
            b.awoken = true;
            Call(b, "Awake");
        }

        // Awake for what became active in the hierarchy; coroutines stop with what became inactive.
        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (!go.inScene || go.destroyed) return;
            bool now = go.activeInHierarchy;
            if (!was && now) AwakeTree(go);
            if (was && !now) foreach (Coroutine c in coroutines) if (!c.owner.go.activeInHierarchy) c.done = true;
        }

        static void AwakeTree(GameObject go)
        {
            if (go.destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour b && !b.destroyed) Awake(b);
            foreach (Transform t in go.transform.children.ToArray()) AwakeTree(t.go);
        }

        // Active scene objects, depth first in sibling order.
        internal static IEnumerable<GameObject> Walk()
        {
            foreach (Transform t in roots.ToArray()) foreach (GameObject g in Walk(t.go)) yield return g;
        }

        static IEnumerable<GameObject> Walk(GameObject go)
        {
            if (go.destroyed || !go.activeSelf) yield break;
            yield return go;
            foreach (Transform t in go.transform.children.ToArray()) foreach (GameObject g in Walk(t.go)) yield return g;
        }

        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = list == null ? -1 : list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0) list.RemoveAt(i);
        }

        //---------------------------------------------------------------- destroying
        internal static void DestroyLater(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject || o is Component) toDestroy.Add(o); else o.destroyed = true;
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed || o is Transform) return;
            if (o is Component c)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb is not null && mb.awoken) Call(mb, "OnDestroy");
                RemoveRef(c.go.components, c);
                RemoveRef(behaviours, mb);
                c.destroyed = true;
                return;
            }
            if (o is not GameObject go) { o.destroyed = true; return; }
            if (go.dying) return;
            List<GameObject> all = new List<GameObject>();
            Collect(go, all);
            foreach (GameObject g in all) g.dying = true;
            foreach (GameObject g in all)
                foreach (Component comp in g.components.ToArray())
                    if (comp is MonoBehaviour b && b.awoken && !b.destroyed) Call(b, "OnDestroy");
            List<Transform> siblings = go.transform.mParent is not null ? go.transform.mParent.children : roots;
            RemoveRef(siblings, go.transform);
            foreach (GameObject g in all)
            {
                g.destroyed = true;
                foreach (Component comp in g.components) comp.destroyed = true;
            }
            behaviours.RemoveAll(b => b.destroyed);
            foreach (Coroutine co in coroutines) if (co.owner.destroyed) co.done = true;
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform t in go.transform.children) Collect(t.go, all);
        }

        static void LoadScene()
        {
            string name = sceneToLoad;
            sceneToLoad = null;
            foreach (Transform t in roots.ToArray()) if (!t.go.kept) DestroyNow(t.go);
            sceneName = name;
            if (sceneBuilder != null) Try(() => sceneBuilder(name), "building scene " + name);
        }

        //---------------------------------------------------------------- coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine)
        {
            if (routine == null) return null;
            if (b.destroyed || !b.go.activeInHierarchy)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = b, routine = routine };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour b)
        {
            foreach (Coroutine c in coroutines)
                if (ReferenceEquals(c.owner, b)) c.done = true;
        }

        static void Advance(Coroutine c)
        {
            bool more = false;
            Try(() => more = c.routine.MoveNext(), c.owner.GetType().Name + " coroutine");
            if (!more || c.done) { c.done = true; return; }
            object w = c.wait = c.routine.Current;
            // null and timed waits resume in a later frame; WaitForEndOfFrame at the end of this one.
            c.resumeFrame = w is WaitForEndOfFrame && inFrame && !atEndOfFrame ? frame : frame + 1;
            if (w is WaitForSecondsRealtime r) c.until = clock + r.seconds;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
                if ((c.wait is WaitForEndOfFrame) != endOfFrame || frame < c.resumeFrame) continue;
                if (c.wait is WaitForSecondsRealtime && clock + 1e-9 < c.until) continue;
                if (c.wait is WWW www) www.WaitDone();
                Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal bool done;
        internal int resumeFrame;
        internal double until;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    // The simulated clock: every frame is 1/60 s of unscaled time.
    public static class Time
    {
        public static float deltaTime { get { return (float)Engine.Step; } }
        public static float unscaledTime { get { return (float)Engine.clock; } }
        public static float unscaledDeltaTime { get { return (float)Engine.Step; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        // At the end of the frame every root not kept by DontDestroyOnLoad goes, and Engine.sceneBuilder
        // builds the scene.
        public static void LoadScene(string sceneName) { Engine.sceneToLoad = sceneName; }
        public static Scene GetActiveScene() { return new Scene { name = Engine.sceneName }; }
    }
}
