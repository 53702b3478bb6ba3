// Stand-in for Unity's Application, Time, Input, Screen and Debug: simulated time, keys pressed by
// the player, a data folder from a setting, and log lines printed to the console.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public struct Touch
    {
        public Vector2 position;
    }

    public static class Application
    {
        private static string dataPath;

        /// <summary>
        /// The folder for saves and preferences: set by the player, else the GAME_DATA_DIR
        /// environment variable, else ./data.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = dataPath ?? Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? "data";
                Directory.CreateDirectory(path);
                return Path.GetFullPath(path);
            }
            set { dataPath = value; }
        }

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// The last address OpenURL was asked to open.
        /// </summary>
        public static string openedURL { get; private set; }

        public static void OpenURL(string url)
        {
            openedURL = url;
            Console.WriteLine("[open url] " + url);
        }

        /// <summary>
        /// Sends OnApplicationQuit to every live behaviour and ends the player.
        /// </summary>
        public static void Quit()
        {
            foreach (GameObject go in World.Live())
            {
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                {
                    World.Send(mb, "OnApplicationQuit");
                }
            }
            World.QuitRequested = true;
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

        /// <summary>
        /// Not a Unity API: the key is released during the next frame.
        /// </summary>
        public static void ReleaseKey(KeyCode key) { keysUp.Add(key); }

        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }

        internal static void EndFrame() { keysUp.Clear(); }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.WriteLine("[warning] " + message); }

        public static void LogError(object message)
        {
            World.Errors.Add(message?.ToString());
            Console.WriteLine("[error] " + message);
        }

        public static void LogException(Exception exception)
        {
            World.Errors.Add(exception.ToString());
            Console.WriteLine("[exception] " + exception);
        }
    }
}
