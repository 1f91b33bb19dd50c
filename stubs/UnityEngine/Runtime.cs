// Stand-in for the game engine's runtime services (UnityEngine): time, input, screen, application, logging,
// layers, player preferences. The host program runs the frames and sets the input.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Game time: every frame advances it by fixedDeltaTime.
        /// </summary>
        public static float time { get; internal set; }

        public static float realtimeSinceStartup
        {
            get { return time; }
        }

        public static float fixedDeltaTime
        {
            get { return 0.02f; }
        }
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    public static class Input
    {
        private static readonly bool[] buttons = new bool[3];
        private static HashSet<KeyCode> keysNext = new HashSet<KeyCode>();
        private static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButton(int button)
        {
            return buttons[button];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static void SetMouseButton(int button, bool down)
        {
            buttons[button] = down;
        }

        /// <summary>
        /// The key goes down on the next frame.
        /// </summary>
        public static void SetKeyDown(KeyCode key)
        {
            keysNext.Add(key);
        }

        internal static void BeginFrame()
        {
            keysDown = keysNext;
            keysNext = new HashSet<KeyCode>();
        }
    }

    public static class Screen
    {
        public static int width
        {
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }
    }

    public static class Application
    {
        private static bool quit;
        private static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RunnerGame");

        /// <summary>
        /// Builds the scene of a level name, as the engine would load it from its scene file; set by the host.
        /// </summary>
        public static Action<string> LevelLoader;

        public static bool isPlaying
        {
            get { return true; }
        }

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set { dataPath = value; }
        }

        public static void Quit()
        {
            quit = true;
        }

        /// <summary>
        /// At the end of the frame, destroys every object not kept with DontDestroyOnLoad and builds the level.
        /// </summary>
        public static void LoadLevel(string name)
        {
            Engine.LevelToLoad = name;
        }

        /// <summary>
        /// Runs one frame; false when the application quit in it.
        /// </summary>
        public static bool RunFrame()
        {
            quit = false;
            Engine.Frame();
            return !quit;
        }
    }

    /// <summary>
    /// Log lines go to the standard error, as to the player's log.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message, Object context)
        {
            Console.Error.WriteLine("Warning: " + message + " " + context);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    public struct LayerMask
    {
        private static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Bounce", "BBHead", "RagdollBBHead", "Statues" };

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(layers, layerName);
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Megabytes of memory available to the program.
        /// </summary>
        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); }
        }
    }

    /// <summary>
    /// Kept in memory.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static int GetInt(string key) { return values.TryGetValue(key, out object v) && v is int i ? i : 0; }
        public static float GetFloat(string key) { return values.TryGetValue(key, out object v) && v is float f ? f : 0; }
        public static string GetString(string key) { return values.TryGetValue(key, out object v) && v is string s ? s : ""; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute
    {
    }
}
