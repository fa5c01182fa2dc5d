// Stand-in for the Unity engine: the clock, the log, the application's paths and platform, and
// PlayerPrefs. The save folder is ./save unless the environment variable GAME_SAVE_DIR names another.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        static float s_Time, s_Unscaled;
        static int s_Frame;
        static float s_Delta;

        public static float timeScale { get; set; } = 1f;
        public static float time { get { return s_Time; } }
        public static float deltaTime { get { return s_Delta; } }
        /// <summary>
        /// Unlike Unity, which smooths deltaTime over recent frames, this gives the last frame's
        /// deltaTime unchanged.
        /// </summary>
        public static float smoothDeltaTime { get { return s_Delta; } }
        public static float unscaledTime { get { return s_Unscaled; } }
        /// <summary>
        /// Unlike Unity's wall-clock reading, this moves only when Advance steps it, the same as
        /// unscaledTime.
        /// </summary>
        public static float realtimeSinceStartup { get { return s_Unscaled; } }
        internal static int frameCount { get { return s_Frame; } }

        internal static void Advance(float step)
        {
            s_Frame++;
            s_Delta = step * timeScale;
            s_Time += s_Delta;
            s_Unscaled += step;
        }

        internal static void Restart()
        {
            s_Time = s_Unscaled = s_Delta = 0f;
            s_Frame = 0;
            timeScale = 1f;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

        public static void LogError(object message) { Console.WriteLine("Error: " + message); }

        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public enum RuntimePlatform { OSXEditor, Android }

    public enum SystemLanguage { English, Chinese }

    public static class Application
    {
        /// <summary>The game runs as the Android build, the platform its plug-ins serve.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        /// <summary>
        /// Fixed to English here, unlike Unity, which reports the device's language.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        public static bool isPlaying { get { return true; } }

        public static string persistentDataPath { get { return SaveFolder(); } }

        public static string temporaryCachePath { get { return Folder(Path.Combine(SaveFolder(), "cache")); } }

        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        /// <summary>
        /// Only logs here, unlike Unity, which closes the player.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); }

        static string SaveFolder()
        {
            string dir = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
            return Folder(Path.GetFullPath(string.IsNullOrEmpty(dir) ? "save" : dir));
        }

        static string Folder(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public static class PlayerPrefs
    {
        static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        public static void DeleteAll()
        {
            if (System.IO.File.Exists(File)) System.IO.File.Delete(File);
        }

        /// <summary>
        /// Writes nothing here, unlike Unity, which saves changed prefs to disk.
        /// </summary>
        public static void Save() { }
    }
}
