// Stand-in for the Unity engine's player loop: MonoBehaviour messages in the engine's order
// (Awake, OnEnable, Start, Update, OnDisable, OnDestroy), coroutines and their yield
// instructions, end-of-frame destroys and scene loads. The host calls Engine.Step once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnabled;
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() => Engine.StopCoroutines(this);
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float resumeAt;
        internal int yieldedFrame;
        internal bool done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
    }

    public static class Engine
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<GameObject> pendingWake = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static int buildingScene, buildingAssets;
        internal static event Action onLateUpdate;
        internal static string pendingScene;

        /// <summary>Game time that one frame advances.</summary>
        public const float FrameTime = 1f / 30f;
        /// <summary>Exceptions thrown by scripts; the engine logs them and goes on, as the player does.</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();

        /// <summary>All active objects, for a screen dump.</summary>
        public static IEnumerable<GameObject> ActiveObjects => live.Where(g => g.activeInHierarchy).ToList();

        /// <summary>Forgets every object and timer: a fresh player (tests start each case with it).</summary>
        public static void Reset()
        {
            // The old objects go the engine's way first (OnDisable, OnDestroy), so their listeners go too.
            foreach (var go in live.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            live.Clear(); behaviours.Clear(); pendingWake.Clear(); coroutines.Clear(); destroyQueue.Clear();
            exceptions.Clear(); DG.Tweening.DOTween.active.Clear(); pendingScene = null; buildingScene = buildingAssets = 0;
            Time.time = 0; Time.frameCount = 0; Time.deltaTime = FrameTime;
            Input.Reset(); Physics2D.Reset(); Resources.Reset(); SceneManagement.SceneManager.Reset();
        }

        /// <summary>Builds objects whose Awake/OnEnable wait until the whole build is done (a scene, a copy).</summary>
        public static void Build(Action build)
        {
            buildingScene++;
            try { build(); } finally { EndBuild(); }
        }

        internal static void EndBuild()
        {
            if (--buildingScene > 0) return;
            var list = pendingWake.ToList();
            pendingWake.Clear();
            foreach (var go in list) if (go.activeInHierarchy) WakeObject(go);
        }

        internal static void Created(GameObject go)
        {
            if (go.isAsset) return;
            live.Add(go);
            if (buildingScene > 0) pendingWake.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.gameObject.isAsset || !(c is MonoBehaviour mb)) return;
            behaviours.Add(mb);
            if (buildingScene == 0 && c.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.onEnabled && mb.gameObject.activeInHierarchy) { mb.onEnabled = true; Call(mb, "OnEnable"); }
        }

        static void Sleep(MonoBehaviour mb)
        {
            if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
        }

        static void WakeObject(GameObject go)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList()) Wake(mb);
        }

        static IEnumerable<GameObject> Subtree(GameObject go) =>
            new[] { go }.Concat(go.transform.children.ToList().SelectMany(c => Subtree(c.gameObject)));

        internal static void ActiveChanged(GameObject go, bool before)
        {
            if (go.isAsset || buildingScene > 0) return;
            bool now = go.activeInHierarchy;
            if (now && !before)
                foreach (var g in Subtree(go)) { if (g.activeInHierarchy) WakeObject(g); }
            else if (!now && before) Deactivate(go);
        }

        /// <summary>OnDisable for every behaviour under an object that goes inactive; their coroutines stop.</summary>
        static void Deactivate(GameObject go)
        {
            foreach (var g in Subtree(go))
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToList()) { Sleep(mb); StopCoroutines(mb); }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || b.gameObject.isAsset || buildingScene > 0 || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Wake(mb); else Sleep(mb);
        }

        /// <summary>Calls a message method by name (any visibility, base classes too); false when none has it.</summary>
        internal static bool Call(MonoBehaviour mb, string name, params object[] args) => Invoke(mb, name, args, out _);

        /// <summary>Calls a message on every behaviour of an object; false when none has it.</summary>
        internal static bool Broadcast(GameObject go, string name, params object[] args)
        {
            bool found = false;
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList()) found |= Call(mb, name, args);
            return found;
        }

        static bool Invoke(MonoBehaviour mb, string name, object[] args, out object result)
        {
            result = null;
            var key = (mb.GetType(), name, args.Length);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = mb.GetType(); t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                methods[key] = m;
            }
            if (m == null) return false;
            try { result = m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            return true;
        }

        /// <summary>Logs a script's exception and keeps the frame going.</summary>
        public static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            exceptions.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        /// <summary>Runs a callback from a script the way the player does: an exception is logged, not thrown.</summary>
        public static void Run(Action action)
        {
            try { action(); } catch (Exception e) { Report(e); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because {owner.name} is inactive");
                return null;
            }
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Resume(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines) if (co.owner == (object)owner) co.done = true;
        }

        static void Resume(Coroutine co)
        {
            co.waitFor = null;
            while (co.stack.Count > 0 && !co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Report(e); co.done = true; return; }
                if (!moved) { co.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
                co.waitFor = y;
                co.yieldedFrame = Time.frameCount;
                if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return;
            }
            co.done = true;
        }

        static bool Ready(Coroutine co, bool fixedStep)
        {
            if (co.yieldedFrame >= Time.frameCount) return false;
            switch (co.waitFor)
            {
                case WaitForFixedUpdate _: return fixedStep;
                case WaitForSeconds _: return Time.time >= co.resumeAt - 1e-4f;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine other: return other.done;
                default: return !fixedStep;
            }
        }

        static void RunCoroutines(bool fixedStep)
        {
            foreach (var co in coroutines.ToList())
                if (!co.done && Ready(co, fixedStep)) Resume(co);
            coroutines.RemoveAll(c => c.done);
        }

        internal static void ScheduleDestroy(Object obj, float t) => destroyQueue.Add((obj, Time.time + t));

        static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                foreach (var g in Subtree(go))
                {
                    foreach (var c in g.components.ToList())
                    {
                        if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
                        c.destroyed = true;
                    }
                    g.destroyed = true;
                    live.Remove(g);
                }
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) { Sleep(mb); StopCoroutines(mb); if (mb.awoken) Call(mb, "OnDestroy"); }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        /// <summary>Runs one frame of FrameTime seconds.</summary>
        public static void Step()
        {
            Time.frameCount++;
            // Each frame adds exactly FrameTime to time and deltaTime, so timing is the same on
            // every run; Unity's deltaTime follows real frame time.
            Time.time += FrameTime;
            Time.deltaTime = FrameTime;
            // Exactly one physics step runs per frame, followed by the WaitForFixedUpdate
            // coroutines, and no FixedUpdate message is ever sent; Unity may run zero or several
            // fixed steps a frame and calls FixedUpdate on scripts for each one.
            Physics2D.Step();
            RunCoroutines(true);
            Input.Process();
            foreach (var mb in behaviours.ToList())
            {
                if (mb.destroyed || mb.started || !mb.awoken || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                mb.started = true;
                if (Invoke(mb, "Start", Array.Empty<object>(), out var r) && r is IEnumerator routine) StartCoroutine(mb, routine);
            }
            foreach (var mb in behaviours.ToList())
                if (mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "Update");
            RunCoroutines(false);
            // Scripts get no LateUpdate message here: only handlers added to onLateUpdate run at
            // this point, unlike Unity, which calls LateUpdate on every enabled behaviour after
            // Update.
            try { onLateUpdate?.Invoke(); } catch (Exception e) { Report(e); }
            var due = destroyQueue.Where(d => d.at <= Time.time + 1e-4f).ToList();
            destroyQueue.RemoveAll(d => due.Contains(d));
            foreach (var d in due) DestroyNow(d.obj);
            behaviours.RemoveAll(b => b.destroyed);
            if (pendingScene != null) LoadScene();
        }

        /// <summary>Runs frames for the given game time.</summary>
        public static void Run(float seconds)
        {
            for (int i = 0, n = (int)Math.Round(seconds / FrameTime); i < n; i++) Step();
        }

        static void LoadScene()
        {
            var name = pendingScene;
            pendingScene = null;
            foreach (var go in live.Where(g => g.transform.parent == null && !g.keptOnLoad).ToList()) DestroyNow(go);
            Debug.output("scene: " + name);
            Build(() => SceneManagement.SceneManager.Build(name));
        }
    }
}
