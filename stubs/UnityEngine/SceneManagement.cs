// Stand-in for UnityEngine.SceneManagement: scenes registered by name and build index with a
// builder (the player's stand-in for scene files), loaded over a few frames, unloaded by index.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scenes are build entries that get a new handle on every load, and a Scene value carries only
    /// that handle, so a Scene kept from an earlier load reports itself unloaded after a reload,
    /// and objects belong to a scene through the same handle.
    /// </summary>
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal readonly int handle;

        internal Scene(int handle) { this.handle = handle; }

        private SceneManager.Entry Entry
        {
            get
            {
                int h = handle;
                return SceneManager.entries.FirstOrDefault(e => e.loaded && e.handle == h);
            }
        }

        public string name
        {
            get { return handle == World.DontDestroyHandle ? "DontDestroyOnLoad" : Entry?.name ?? string.Empty; }
        }

        public int buildIndex { get { return Entry?.buildIndex ?? -1; } }
        public bool isLoaded { get { return Entry != null; } }

        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return World.Live().Where(go => go.transform.parent == null && go.sceneHandle == h).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
        public override bool Equals(object other) { return other is Scene && ((Scene)other).handle == handle; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        internal class Entry
        {
            public string name;
            public int buildIndex;
            public Action build;
            public int handle;
            public bool loaded;
        }

        internal static readonly List<Entry> entries = new List<Entry>();
        internal static int activeHandle;
        private static int nextHandle;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>
        /// Not a Unity API: puts a scene in the build, with the code that makes its objects.
        /// </summary>
        public static void AddToBuild(string name, int buildIndex, Action build)
        {
            entries.Add(new Entry { name = name, buildIndex = buildIndex, build = build });
        }

        public static Scene GetActiveScene() { return new Scene(activeHandle); }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                return false;
            }
            activeHandle = scene.handle;
            return true;
        }

        /// <summary>
        /// Loads within this call, where Unity's LoadScene finishes the load in the next frame; an
        /// index not in the build throws here instead of being logged.
        /// </summary>
        public static void LoadScene(int buildIndex) { Load(Find(e => e.buildIndex == buildIndex), LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Entry entry = Find(e => e.name == sceneName);
            int frames = 0;
            var op = new AsyncOperation();
            op.step = o =>
            {
                // Always finishes on the fourth World step after the call, with progress 0.3, 0.6
                // and 0.9 on the first three, whatever the scene holds, rather than when loading
                // actually ends as in Unity.
                if (++frames < 4)
                {
                    o.progress = Mathf.Min(0.9f, frames * 0.3f);
                    return false;
                }
                Load(entry, mode);
                return true;
            };
            World.operations.Add(op);
            return op;
        }

        /// <summary>
        /// Destroys the scene's objects at once; a scene that was active hands that over to the
        /// first scene still loaded.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            Entry entry = entries.FirstOrDefault(e => e.loaded && e.buildIndex == sceneBuildIndex);
            if (entry != null)
            {
                foreach (GameObject root in new Scene(entry.handle).GetRootGameObjects())
                {
                    World.DestroyNow(root);
                }
                entry.loaded = false;
                if (activeHandle == entry.handle)
                {
                    activeHandle = entries.FirstOrDefault(e => e.loaded)?.handle ?? 0;
                }
            }
            return new AsyncOperation { isDone = true, progress = 1f };
        }

        private static Entry Find(Func<Entry, bool> match)
        {
            Entry entry = entries.FirstOrDefault(match);
            if (entry == null)
            {
                throw new ArgumentException("Scene is not in the build");
            }
            return entry;
        }

        /// <summary>
        /// Builds the scene's objects, then Awake and OnEnable for them in creation order, then
        /// sceneLoaded. A single load replaces the loaded scenes and becomes active.
        /// </summary>
        private static void Load(Entry entry, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (Entry loaded in entries.Where(e => e.loaded).ToList())
                {
                    UnloadSceneAsync(loaded.buildIndex);
                }
            }
            entry.handle = ++nextHandle;
            entry.loaded = true;
            if (mode == LoadSceneMode.Single || activeHandle == 0)
            {
                activeHandle = entry.handle;
            }

            var built = new List<MonoBehaviour>();
            World.deferred = built;
            World.buildingHandle = entry.handle;
            try
            {
                entry.build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                World.deferred = null;
                World.buildingHandle = 0;
            }
            World.WakeAll(built);

            if (sceneLoaded != null)
            {
                sceneLoaded(new Scene(entry.handle), mode);
            }
        }

        internal static void Reset()
        {
            entries.Clear();
            activeHandle = 0;
            sceneLoaded = null;
        }
    }
}
