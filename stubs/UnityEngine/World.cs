// Stand-in for the Unity engine's player loop. Not a Unity API: the console player and the tests use
// it to run frames, tap objects, build prefabs and reset everything between runs.
// Per frame: Start (creation order), FixedUpdate, Update, Invoke, scene and resource loads,
// coroutines, particles, LateUpdate, then the objects destroyed this frame go.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Every stub object and behaviour is tracked in these static lists: creation registers and
    /// wakes them, each Step walks the lists in a fixed order, destruction waits in a queue until
    /// the frame ends, and state carries over from one run to the next until Reset empties it.
    /// </summary>
    public static class World
    {
        public const float FrameTime = 1f / 60f;
        internal const int DontDestroyHandle = -1;

        /// <summary>
        /// Errors and exceptions logged since the last Reset, so a run can check none happened.
        /// </summary>
        public static readonly List<string> Errors = new List<string>();

        public static bool QuitRequested { get; internal set; }

        internal static int suspend;
        private static int assetDepth;
        internal static List<MonoBehaviour> deferred;
        internal static int buildingHandle;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> started = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Invocation> invokes = new List<Invocation>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        internal static readonly List<ParticleSystem> particles = new List<ParticleSystem>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static int order;

        private class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float time;
        }

        #region Driving
        public static void Step() { Step(FrameTime); }

        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            RunStarts();
            // FixedUpdate runs exactly once per Step whatever deltaTime is, while Unity runs it
            // zero or more times a frame to keep a fixed timestep.
            Send(started, "FixedUpdate");
            Send(started, "Update");
            RunInvokes();
            foreach (AsyncOperation op in operations.ToList())
            {
                op.Tick();
            }
            operations.RemoveAll(op => op.isDone);
            RunCoroutines();
            foreach (ParticleSystem ps in particles.ToList())
            {
                ps.Simulate(deltaTime);
            }
            Send(started, "LateUpdate");
            Input.EndFrame();
            FlushDestroyed();
        }

        /// <summary>
        /// Runs frames of FrameTime until the given simulated time has passed, or the game quits.
        /// </summary>
        public static void Wait(float seconds)
        {
            int frames = Mathf.CeilToInt(seconds / FrameTime - 0.001f);
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                Step();
            }
        }

        /// <summary>
        /// A press and release on the object's collider: OnMouseDown, OnMouseUp, OnMouseUpAsButton.
        /// </summary>
        public static void Tap(GameObject target)
        {
            foreach (string message in new[] { "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton" })
            {
                if (target != null && target.activeInHierarchy)
                {
                    foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>())
                    {
                        Send(mb, message);
                    }
                }
            }
        }

        /// <summary>
        /// Builds an object tree that lives in no scene and gets no lifecycle calls: a prefab to
        /// instantiate.
        /// </summary>
        public static GameObject MakePrefab(Func<GameObject> build)
        {
            assetDepth++;
            try
            {
                return build();
            }
            finally
            {
                assetDepth--;
            }
        }

        /// <summary>
        /// Every live (not destroyed, not prefab) object, in creation order.
        /// </summary>
        public static IEnumerable<GameObject> Live()
        {
            return objects.Where(go => !go.m_Destroyed).ToList();
        }

        /// <summary>
        /// Forgets the whole world without calling into the game: objects, scenes, assets, time,
        /// input, preferences and global shader state.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.components)
                {
                    c.m_Destroyed = true;
                }
            }
            objects.Clear();
            pendingStart.Clear();
            started.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            operations.Clear();
            particles.Clear();
            deferred = null;
            buildingHandle = 0;
            suspend = 0;
            assetDepth = 0;
            Errors.Clear();
            QuitRequested = false;
            SceneManager.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            Shader.globalKeywords.Clear();
            Time.Reset();
            Input.EndFrame();
            Application.targetFrameRate = -1;
        }
        #endregion

        #region Objects and lifecycle
        internal static void Register(GameObject go)
        {
            go.isAsset = assetDepth > 0;
            if (!go.isAsset)
            {
                go.sceneHandle = NewObjectScene();
                objects.Add(go);
            }
        }

        internal static int NewObjectScene()
        {
            return buildingHandle != 0 ? buildingHandle : SceneManager.activeHandle;
        }

        internal static void ComponentAdded(Component component)
        {
            GameObject go = component.gameObject;
            if (go.isAsset)
            {
                return;
            }
            if (component is ParticleSystem ps)
            {
                particles.Add(ps);
            }
            MonoBehaviour mb = component as MonoBehaviour;
            if (mb == null)
            {
                return;
            }
            mb.order = ++order;
            if (suspend > 0)
            {
                return;
            }
            if (deferred != null)
            {
                deferred.Add(mb);
            }
            else if (go.activeInHierarchy)
            {
                Wake(mb);
            }
        }

        /// <summary>
        /// A finished clone: Awake and OnEnable for its active behaviours, parents first.
        /// </summary>
        internal static void Created(GameObject root)
        {
            var list = root.Tree().SelectMany(go => go.GetComponents<MonoBehaviour>()).ToList();
            if (deferred != null)
            {
                deferred.AddRange(list);
            }
            else
            {
                WakeAll(list);
            }
        }

        internal static void WakeAll(IEnumerable<MonoBehaviour> list)
        {
            foreach (MonoBehaviour mb in list.OrderBy(m => m.order).ToList())
            {
                if (!mb.m_Destroyed && mb.gameObject.activeInHierarchy)
                {
                    Wake(mb);
                }
            }
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                pendingStart.Add(mb);
                Send(mb, "Awake");
            }
            if (mb.enabled && !mb.enableCalled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.enableCalled = true;
                Send(mb, "OnEnable");
            }
        }

        private static bool IsLive(GameObject go)
        {
            return !go.isAsset && !go.m_Destroyed && suspend == 0 && deferred == null;
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (!IsLive(go))
            {
                return;
            }
            var list = go.Tree().SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList();
            if (nowActive)
            {
                WakeAll(list);
                return;
            }
            foreach (MonoBehaviour mb in list)
            {
                if (mb.enableCalled)
                {
                    mb.enableCalled = false;
                    Send(mb, "OnDisable");
                }
                StopCoroutines(mb, null);
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour mb = behaviour as MonoBehaviour;
            if (mb == null || !mb.awoken || !IsLive(mb.gameObject) || !mb.gameObject.activeInHierarchy)
            {
                return;
            }
            if (mb.enabled && !mb.enableCalled)
            {
                mb.enableCalled = true;
                Send(mb, "OnEnable");
            }
            else if (!mb.enabled && mb.enableCalled)
            {
                mb.enableCalled = false;
                Send(mb, "OnDisable");
            }
        }

        /// <summary>
        /// The object goes at the end of the frame.
        /// </summary>
        internal static void Destroy(Object obj)
        {
            destroyQueue.Add(obj);
        }

        /// <summary>
        /// A Transform passed here is left alone without any message, whereas Unity refuses to
        /// destroy a Transform component and logs an error.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject go)
            {
                List<GameObject> tree = go.Tree();
                if (!go.isAsset)
                {
                    foreach (GameObject g in tree)
                    {
                        foreach (MonoBehaviour mb in g.GetComponents<MonoBehaviour>())
                        {
                            TearDown(mb);
                        }
                    }
                }
                foreach (GameObject g in tree)
                {
                    g.m_Destroyed = true;
                    g.components.ForEach(c => c.m_Destroyed = true);
                }
                if (go.transform.parent != null)
                {
                    go.transform.parent.RemoveChild(go.transform);
                }
            }
            else if (obj is Component component && !(obj is Transform))
            {
                if (component is MonoBehaviour mb && !component.gameObject.isAsset)
                {
                    TearDown(mb);
                }
                component.m_Destroyed = true;
                component.gameObject.components.Remove(component);
            }
            else if (!(obj is Transform))
            {
                obj.m_Destroyed = true;
            }
        }

        private static void TearDown(MonoBehaviour mb)
        {
            if (mb.enableCalled)
            {
                mb.enableCalled = false;
                Send(mb, "OnDisable");
            }
            if (mb.awoken)
            {
                Send(mb, "OnDestroy");
            }
            StopCoroutines(mb, null);
            CancelInvoke(mb);
        }

        private static void FlushDestroyed()
        {
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
            objects.RemoveAll(go => go.m_Destroyed);
            started.RemoveAll(mb => mb.m_Destroyed);
            particles.RemoveAll(ps => ps.m_Destroyed);
        }
        #endregion

        #region Messages
        private static MethodInfo FindMessage(Type type, string name)
        {
            var key = (type, name);
            MethodInfo method;
            if (!messages.TryGetValue(key, out method))
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[key] = method;
            }
            return method;
        }

        /// <summary>
        /// Calls the message on its most derived declaration, public or not. An exception is logged
        /// and the frame goes on, as in Unity.
        /// </summary>
        internal static object Send(MonoBehaviour mb, string name)
        {
            MethodInfo method = FindMessage(mb.GetType(), name);
            if (method == null || mb.m_Destroyed)
            {
                return null;
            }
            try
            {
                return method.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        private static void Send(List<MonoBehaviour> list, string name)
        {
            foreach (MonoBehaviour mb in list.ToList())
            {
                if (!mb.m_Destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    Send(mb, name);
                }
            }
        }

        /// <summary>
        /// Start runs once, before the first Update, for enabled behaviours of active objects, in
        /// creation order; behaviours woken by a Start start in the same frame.
        /// </summary>
        private static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                List<MonoBehaviour> list = pendingStart;
                pendingStart = new List<MonoBehaviour>();
                foreach (MonoBehaviour mb in list.OrderBy(m => m.order))
                {
                    if (mb.m_Destroyed)
                    {
                        continue;
                    }
                    if (!mb.enabled || !mb.gameObject.activeInHierarchy)
                    {
                        pendingStart.Add(mb);
                        continue;
                    }
                    any = true;
                    started.Add(mb);
                    IEnumerator routine = Send(mb, "Start") as IEnumerator;
                    if (routine != null)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
        }

        internal static void Invoke(MonoBehaviour target, string method, float delay)
        {
            invokes.Add(new Invocation { target = target, method = method, time = Time.time + delay });
        }

        internal static void CancelInvoke(MonoBehaviour target)
        {
            invokes.RemoveAll(i => i.target == target);
        }

        private static void RunInvokes()
        {
            foreach (Invocation invocation in invokes.ToList())
            {
                if (invocation.time <= Time.time + 0.0001f)
                {
                    invokes.Remove(invocation);
                    if (invocation.target != null)
                    {
                        // A method name the type does not declare is skipped silently by Send,
                        // where Unity logs that the invoked method couldn't be called.
                        Send(invocation.target, invocation.method);
                    }
                }
            }
        }
        #endregion

        #region Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner == owner && (routine == null || c.routine == routine))
                {
                    c.done = true;
                }
            }
        }

        private static void Advance(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext())
                {
                    c.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                c.done = true;
                return;
            }
            object wait = c.routine.Current;
            if (wait is IEnumerator nested)
            {
                wait = c.owner.StartCoroutine(nested);
            }
            c.wait = wait;
            c.waitFrame = Time.frameCount;
            WaitForSeconds seconds = wait as WaitForSeconds;
            c.waitUntil = seconds != null ? Time.time + seconds.seconds : 0f;
        }

        private static bool Ready(Coroutine c)
        {
            if (c.wait is Coroutine inner)
            {
                return inner.done;
            }
            if (c.wait is AsyncOperation op)
            {
                return op.isDone;
            }
            if (Time.frameCount <= c.waitFrame)
            {
                return false;
            }
            return !(c.wait is WaitForSeconds) || Time.time >= c.waitUntil - 0.0001f;
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.owner.m_Destroyed)
                {
                    c.done = true;
                }
                if (!c.done && Ready(c))
                {
                    Advance(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }
        #endregion
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal object wait;
        internal int waitFrame;
        internal float waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// A load that finishes over frames; World ticks it once a frame until it is done.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal Func<AsyncOperation, bool> step;

        public bool isDone { get; internal set; }
        public float progress { get; internal set; }

        internal void Tick()
        {
            if (!isDone && step != null && step(this))
            {
                isDone = true;
                progress = 1f;
            }
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
