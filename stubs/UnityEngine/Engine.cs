// Stands in for Unity's engine: the player loop. Not a Unity API: the host and the tests drive
// the world with Engine.Frame/Run/RunUntil, and network stand-ins hand callbacks to the main
// thread with Engine.Post. Lifecycle sends Unity's messages, found by name (private ones too).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float DefaultStep = 1f / 30f;

        internal static readonly List<GameObject> objects = new List<GameObject>();       // creation order, assets too
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();      // creation order
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        private static readonly ConcurrentQueue<Action> s_Posts = new ConcurrentQueue<Action>();
        private static bool s_QuitPending;

        internal static bool inFrame;
        internal static bool coroutinePhaseStarted;
        internal static bool endOfFramePhaseStarted;
        internal static int frameCount;

        // Raised by Reset, so each stand-in can clear its own static state.
        internal static event Action Resetting;

        public static bool QuitRequested { get; private set; }

        // One frame in Unity's order.
        public static void Frame(float deltaTime = DefaultStep)
        {
            if (inFrame) throw new InvalidOperationException("Engine.Frame called from inside a frame.");
            inFrame = true;
            frameCount++;
            coroutinePhaseStarted = false;
            endOfFramePhaseStarted = false;
            try
            {
                Time.Advance(deltaTime);
                // Start comes first: in Unity the SDKs hand network results to the game from their
                // own Update, after the frame's Start calls.
                Lifecycle.StartNew();
                Action post;
                while (s_Posts.TryDequeue(out post)) Lifecycle.Run(post);
                Lifecycle.SendAll("Update");
                coroutinePhaseStarted = true;
                Coroutine.ResumeReady(false);
                Lifecycle.SendAll("LateUpdate");
                Lifecycle.SendAll("OnGUI");
                endOfFramePhaseStarted = true;
                Coroutine.ResumeReady(true);
                DestroyPending();
                SceneManager.LoadPending();
                if (s_QuitPending) Shutdown();
                Input.NextFrame();
            }
            finally
            {
                inFrame = false;
            }
        }

        public static void Run(float seconds, float step = DefaultStep)
        {
            for (float elapsed = 0f; elapsed < seconds - step / 2f; elapsed += step) Frame(step);
        }

        // Frames until the condition holds; each frame gives other threads about a millisecond.
        public static bool RunUntil(Func<bool> condition, float maxSeconds, float step = DefaultStep)
        {
            for (float elapsed = 0f; !condition() && elapsed < maxSeconds; elapsed += step)
            {
                Frame(step);
                Thread.Sleep(1);
            }
            return condition();
        }

        // Thread-safe: the action runs on the main thread at the start of the next frame.
        public static void Post(Action action) { s_Posts.Enqueue(action); }

        // A prefab: never wakes, is not found by Find*, survives scene loads; Instantiate makes
        // live copies of it.
        public static GameObject CreateAsset(string name)
        {
            GameObject asset = new GameObject(name);
            asset.isAssetRoot = true;
            return asset;
        }

        // For tests: destroys everything and clears every registry and the clock.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null) Lifecycle.DestroyNow(go);
            }
            objects.Clear();
            behaviours.Clear();
            pendingDestroys.Clear();
            Coroutine.running.Clear();
            Action ignored;
            while (s_Posts.TryDequeue(out ignored)) { }
            Lifecycle.Reset();
            SceneManager.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            Input.Reset();
            Random.Reset();
            Time.Reset();
            frameCount = 0;
            QuitRequested = false;
            s_QuitPending = false;
            Action resetting = Resetting;
            if (resetting != null) resetting();
        }

        internal static void Register(Component component)
        {
            Behaviour behaviour = component as Behaviour;
            if (behaviour == null) return;
            behaviours.Add(behaviour);
            Lifecycle.Hold(behaviour);
        }

        internal static void RequestQuit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            if (inFrame) s_QuitPending = true;
            else Shutdown();
        }

        // OnApplicationQuit to every live behaviour, then everything is destroyed.
        static void Shutdown()
        {
            s_QuitPending = false;
            foreach (Behaviour behaviour in behaviours.ToArray())
            {
                if (!behaviour.destroyed && behaviour.gameObject.activeInHierarchy) Lifecycle.Send(behaviour, "OnApplicationQuit");
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && !go.IsAsset) Lifecycle.DestroyNow(go);
            }
        }

        internal static void DestroyPending()
        {
            while (pendingDestroys.Count > 0)
            {
                Object[] batch = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (Object obj in batch) Lifecycle.DestroyNow(obj);
            }
        }
    }

    // Unity's messages: Awake once when first active, OnEnable/OnDisable as the behaviour turns on
    // and off, Start before the first Update, OnDestroy; each found by name on the most derived
    // class that declares it.
    internal static class Lifecycle
    {
        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_Messages = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        private static readonly List<Behaviour> s_Held = new List<Behaviour>();
        private static bool s_Holding;

        internal static MethodInfo FindMessage(Type type, string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            MethodInfo method;
            if (s_Messages.TryGetValue(key, out method)) return method;
            for (Type t = type; t != null && t != typeof(Object) && method == null; t = t.BaseType)
            {
                method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            s_Messages[key] = method;
            return method;
        }

        // Exceptions are logged and the engine goes on, as in Unity.
        internal static object Invoke(object target, MethodInfo method)
        {
            try
            {
                return method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }

        internal static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        internal static object Send(Behaviour behaviour, string message)
        {
            MethodInfo method = FindMessage(behaviour.GetType(), message);
            return method == null ? null : Invoke(behaviour, method);
        }

        // To every behaviour that is on and has started, in creation order.
        internal static void SendAll(string message)
        {
            foreach (Behaviour behaviour in Engine.behaviours.ToArray())
            {
                if (behaviour.switchedOn && behaviour.started && !behaviour.destroyed) Send(behaviour, message);
            }
        }

        // Start for each behaviour that is on and has not started (and is not being destroyed);
        // an IEnumerator Start runs as a coroutine. Behaviours made by a Start get theirs too.
        internal static void StartNew()
        {
            for (bool any = true; any;)
            {
                any = false;
                foreach (Behaviour behaviour in Engine.behaviours.ToArray())
                {
                    if (!behaviour.switchedOn || behaviour.started || behaviour.destroyed) continue;
                    if (behaviour.destroyPending || behaviour.gameObject.destroyPending) continue;
                    any = true;
                    behaviour.started = true;
                    IEnumerator routine = Send(behaviour, "Start") as IEnumerator;
                    MonoBehaviour mono = behaviour as MonoBehaviour;
                    if (routine != null && mono != null) mono.StartCoroutine(routine);
                }
            }
        }

        // Brings one behaviour in line with its object's state: Awake the first time it is
        // active, then OnEnable or OnDisable as it turns on or off. Deactivation stops its
        // coroutines.
        internal static void Sync(Component component)
        {
            Behaviour behaviour = component as Behaviour;
            if (behaviour == null || behaviour.destroyed || behaviour.held) return;
            if (!behaviour.gameObject.activeInHierarchy)
            {
                TurnOff(behaviour);
                if (behaviour is MonoBehaviour) Coroutine.StopOwnedBy((MonoBehaviour)behaviour);
                return;
            }
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            bool on = behaviour.enabledValue && behaviour.gameObject.activeInHierarchy && !behaviour.destroyed;
            if (on && !behaviour.switchedOn)
            {
                behaviour.switchedOn = true;
                Send(behaviour, "OnEnable");
            }
            else if (!on) TurnOff(behaviour);
        }

        static void TurnOff(Behaviour behaviour)
        {
            if (!behaviour.switchedOn) return;
            behaviour.switchedOn = false;
            Send(behaviour, "OnDisable");
        }

        internal static void SyncTree(GameObject root)
        {
            foreach (GameObject go in root.transform.Subtree())
            {
                foreach (Component component in go.components.ToArray()) Sync(component);
            }
        }

        // While a scene is built, new behaviours wait; afterwards they wake in creation order.
        internal static void Hold(Behaviour behaviour)
        {
            if (!s_Holding) return;
            behaviour.held = true;
            s_Held.Add(behaviour);
        }

        internal static void HoldWhile(Action build)
        {
            bool outer = s_Holding;
            s_Holding = true;
            try
            {
                Run(build);
            }
            finally
            {
                s_Holding = outer;
            }
            if (outer) return;
            Behaviour[] held = s_Held.ToArray();
            s_Held.Clear();
            foreach (Behaviour behaviour in held) behaviour.held = false;
            foreach (Behaviour behaviour in held) Sync(behaviour);
        }

        // OnDisable, then OnDestroy (if it ever woke); a GameObject takes its subtree with it.
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go == null)
            {
                Component component = obj as Component;
                if (component != null) DestroyComponents(new List<Component> { component });
                obj.destroyed = true;
                if (component != null) component.gameObject.components.Remove(component);
                return;
            }
            List<GameObject> tree = go.transform.Subtree();
            List<Component> components = new List<Component>();
            foreach (GameObject g in tree) components.AddRange(g.components);
            DestroyComponents(components);
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            foreach (GameObject g in tree)
            {
                g.destroyed = true;
                foreach (Component component in g.components) component.destroyed = true;
                Engine.objects.Remove(g);
            }
        }

        static void DestroyComponents(List<Component> components)
        {
            foreach (Component component in components)
            {
                Behaviour behaviour = component as Behaviour;
                if (behaviour != null && !behaviour.destroyed) TurnOff(behaviour);
            }
            foreach (Component component in components)
            {
                Behaviour behaviour = component as Behaviour;
                if (behaviour == null || behaviour.destroyed) continue;
                if (behaviour is MonoBehaviour) Coroutine.StopOwnedBy((MonoBehaviour)behaviour);
                if (behaviour.awoken) Send(behaviour, "OnDestroy");
                Engine.behaviours.Remove(behaviour);
            }
        }

        internal static void Reset()
        {
            s_Held.Clear();
            s_Holding = false;
        }
    }
}
