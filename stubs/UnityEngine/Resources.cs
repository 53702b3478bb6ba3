// Stand-in for UnityEngine.Resources and TextAsset. Assets come from three places: those the player
// registers in code (prefabs), JSON files under the output's Resources/ folder (read into a
// ScriptableObject with JsonUtility, or as a TextAsset), and blank placeholders for art
// (sprites, materials, meshes, audio clips), which this project does not ship.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; private set; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        private static readonly Type[] artTypes = { typeof(Sprite), typeof(Material), typeof(Mesh), typeof(AudioClip) };

        /// <summary>
        /// Not a Unity API: makes an asset built in code loadable by its path.
        /// </summary>
        public static void Register(string path, Object asset) { registered[path] = asset; }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        /// <summary>
        /// The same path and type give the same asset each time; missing gives null.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            Object asset;
            if (registered.TryGetValue(path, out asset))
            {
                return type.IsInstanceOfType(asset) ? asset : null;
            }
            string key = type.FullName + ":" + path;
            if (!loaded.TryGetValue(key, out asset))
            {
                asset = Read(path, type);
                loaded[key] = asset;
            }
            return asset;
        }

        private static Object Read(string path, Type type)
        {
            if (Array.Exists(artTypes, t => t.IsAssignableFrom(type)))
            {
                Object placeholder = (Object)Activator.CreateInstance(type == typeof(Object) ? typeof(Sprite) : type, true);
                placeholder.name = path;
                return placeholder;
            }
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file))
            {
                return null;
            }
            string text = File.ReadAllText(file);
            if (type == typeof(TextAsset))
            {
                return new TextAsset(text) { name = Path.GetFileName(path) };
            }
            if (!typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return null;
            }
            ScriptableObject data = ScriptableObject.CreateInstance(type);
            JsonUtility.FromJsonOverwrite(text, data);
            data.name = Path.GetFileName(path);
            return data;
        }

        /// <summary>
        /// The asset is found at once; the request reports done on the next frame.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest { asset = Load(path, type) };
            request.step = r => true;
            World.operations.Add(request);
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { isDone = true, progress = 1f };
        }

        internal static void Reset()
        {
            registered.Clear();
            loaded.Clear();
        }
    }
}
