// Stand-in for the Unity engine: Application, Debug, Input, Screen, Time, Gizmos and small enums/structs.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32
    }

    /// <summary>Unity's members and order.</summary>
    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
    }

    /// <summary>Nothing is ever hit: there is no physics query here.</summary>
    public struct RaycastHit2D { }

    public static class Application
    {
        private static string dataPath;

        /// <summary>Stand-in only: the last URL passed to OpenURL.</summary>
        public static string lastOpenedURL;

        /// <summary>Stand-in only: raised by Quit(); the host decides what quitting means.</summary>
        public static event Action quitRequested;

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static string version { get; set; } = "1.0";

        /// <summary>
        /// Default: the user's local application-data folder + "/Dungeon". The folder is created when
        /// read, if missing.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = dataPath;
                if (path == null)
                {
                    string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    if (string.IsNullOrEmpty(root)) root = Path.GetTempPath();
                    path = dataPath = Path.Combine(root, "Dungeon");
                }
                Directory.CreateDirectory(path);
                return path;
            }
            set { dataPath = value; }
        }

        public static void OpenURL(string url)
        {
            lastOpenedURL = url;
            Console.WriteLine("OpenURL " + url);
        }

        public static void Quit()
        {
            Action handler = quitRequested;
            if (handler != null) handler();
        }
    }

    /// <summary>Log lines go to standard error, so they stay apart from what a host prints.</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        /// <summary>True while the key is held (set with SetKey).</summary>
        public static bool GetKey(KeyCode key)
        {
            lock (held) return held.Contains(key);
        }

        /// <summary>Stand-in only: presses (down = true) or releases a key.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            lock (held)
            {
                if (down) held.Add(key);
                else held.Remove(key);
            }
        }
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; } = -2;
    }

    /// <summary>Set by PlayerLoop.Frame.</summary>
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        /// <summary>Game time since the start: the sum of the frames' deltaTime.</summary>
        public static float time { get; internal set; }
    }

    /// <summary>Nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }
}
