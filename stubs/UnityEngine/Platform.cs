// Stand-in for the Unity engine: the device and its services as a plain Android device answers
// them (screen, input, system info, cache, file loading with WWW, the Java bridge, immediate-mode
// GUI, physics queries, the game service's local user, the cameras). Keys and immediate-mode
// buttons only as the host presses them; no mouse, no network, no physics world.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 1024; } }

        public static int height { get { return 768; } }

        /// <summary>0: the device does not report its density.</summary>
        public static float dpi { get { return 0f; } }
    }

    public enum KeyCode { A, E, H, L, R, S, T, U, W, Y }

    /// <summary>The host sends taps and drags through the event system, and a key that it presses
    /// (Engine.PressKey) for one frame; never mouse buttons.</summary>
    public static class Input
    {
        internal static KeyCode? s_Pressed;

        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetKey(KeyCode key) { return s_Pressed == key; }

        public static bool GetKeyDown(KeyCode key) { return s_Pressed == key; }

        public static bool GetMouseButtonDown(int button) { return false; }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Google Pixel 4a"; } }
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }

        public bool isFrontFacing { get; internal set; }
    }

    /// <summary>A device camera's picture. The device has a back and a front camera; nothing is
    /// captured, so the picture is a blank texture.</summary>
    public class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices
        {
            get
            {
                return new[] { new WebCamDevice { name = "Camera 0" }, new WebCamDevice { name = "Camera 1", isFrontFacing = true } };
            }
        }

        public WebCamTexture(string deviceName) { this.deviceName = deviceName; }

        public string deviceName { get; private set; }

        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }
    }

    public static class Caching
    {
        /// <summary>Nothing is downloaded, so the cache is always empty and cleaning succeeds.</summary>
        public static bool CleanCache() { return true; }
    }

    public static class GUI
    {
        internal static string s_Clicked;

        /// <summary>Draws nothing; true once for the button of the text that the host clicks
        /// (Engine.ClickGUI).</summary>
        public static bool Button(Rect position, string text)
        {
            if (text != s_Clicked) return false;
            s_Clicked = null;
            return true;
        }
    }

    /// <summary>Loads a file (a file:// URL or a plain path) from disk at once, so it is done by the
    /// time a coroutine yields it. There is no network: an http(s) URL answers the error "no network".</summary>
    public class WWW : IDisposable
    {
        readonly byte[] m_Bytes;
        readonly string m_Error;

        public WWW(string url)
        {
            string u = url ?? string.Empty;
            if (u.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || u.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                m_Error = "no network";
                return;
            }
            string path = u;
            if (u.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) path = Uri.UnescapeDataString(u.Substring("file://".Length));
            else if (u.Contains("://"))
            {
                m_Error = "unsupported URL: " + u;
                return;
            }
            try { m_Bytes = File.ReadAllBytes(path); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                m_Error = "Couldn't open file " + path;
            }
        }

        /// <summary>Null when the file was read.</summary>
        public string error { get { return m_Error; } }

        /// <summary>The file as UTF-8 text (a byte order mark is dropped); empty after an error.</summary>
        public string text
        {
            get
            {
                if (m_Bytes == null) return string.Empty;
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        /// <summary>A new texture from the file (a PNG); anything else gives an 8x8 blank texture.</summary>
        public Texture2D texture { get { return Texture2D.FromImage(m_Bytes); } }

        public void Dispose() { }
    }

    /// <summary>The Java side of a plain Android device, for the calls the game makes: the Unity
    /// player's current activity (package com.zenmenia.solnotra), the default locale (en_US),
    /// Settings' action names,
    /// Uri.parse, Intents, and startActivity, which is written to the log. Anything else is
    /// logged and answers nothing.</summary>
    public class AndroidJavaObject : IDisposable
    {
        const string PackageName = "com.zenmenia.solnotra";

        readonly string m_ClassName;
        readonly string m_Text;    // what the object's toString() gives

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
            m_Text = Describe(className, args ?? new object[0]);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            object result = null;
            if (methodName == "toString") result = m_Text;
            else if (methodName == "getPackageName" && m_ClassName == Activity) result = PackageName;
            return Answer<T>(result, "Call", methodName);
        }

        public void Call(string methodName, params object[] args)
        {
            if (methodName == "startActivity" && m_ClassName == Activity)
            {
                Debug.Log("AndroidJavaObject: startActivity " + (args != null && args.Length > 0 ? args[0] : null));
                return;
            }
            Debug.Log("AndroidJavaObject: " + m_ClassName + "." + methodName + " is not answered on this device");
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            object result = null;
            if (m_ClassName == "android.net.Uri" && methodName == "parse" && args != null && args.Length == 1)
                result = new AndroidJavaObject("android.net.Uri", args[0]);
            else if (m_ClassName == "java.util.Locale" && methodName == "getDefault")
                result = new AndroidJavaObject("java.util.Locale", "en_US");
            return Answer<T>(result, "CallStatic", methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            object result = null;
            if (m_ClassName == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
                result = new AndroidJavaObject(Activity);
            else if (m_ClassName == "android.provider.Settings" && fieldName == "ACTION_APPLICATION_DETAILS_SETTINGS")
                result = "android.settings.APPLICATION_DETAILS_SETTINGS";
            return Answer<T>(result, "GetStatic", fieldName);
        }

        public void Dispose() { }

        public override string ToString() { return m_Text; }

        const string Activity = "com.unity3d.player.UnityPlayerActivity";

        T Answer<T>(object result, string how, string member)
        {
            if (result is T typed) return typed;
            Debug.Log("AndroidJavaObject: " + how + " " + m_ClassName + "." + member + " is not answered on this device");
            return default(T);
        }

        static string Describe(string className, object[] args)
        {
            switch (className)
            {
                case "android.net.Uri":
                case "java.util.Locale":
                    return args.Length > 0 ? Convert.ToString(args[0]) : string.Empty;
                case "android.content.Intent":
                    return "Intent { act=" + (args.Length > 0 ? args[0] : null) + (args.Length > 1 ? " dat=" + args[1] : string.Empty) + " }";
                case Activity:
                    return Activity + "@" + PackageName;
                default:
                    return className;
            }
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public struct Ray
    {
        readonly Vector3 m_Origin;
        readonly Vector3 m_Direction;

        internal Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get { return m_Origin; } }

        public Vector3 direction { get { return m_Direction; } }

        public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
    }

    /// <summary>Filled by Linecast with the box collider hit.</summary>
    public struct RaycastHit
    {
        Collider m_Collider;
        Vector3 m_Point;

        internal RaycastHit(Collider collider, Vector3 point) { m_Collider = collider; m_Point = point; }

        public Collider collider { get { return m_Collider; } }

        public Transform transform { get { return m_Collider == null ? null : m_Collider.transform; } }

        public Vector2 textureCoord
        {
            get
            {
                if (m_Collider == null) return Vector2.zero;
                Vector3 min, max;
                m_Collider.Bounds(out min, out max);
                return new Vector2(Fraction(m_Point.x, min.x, max.x), Fraction(m_Point.y, min.y, max.y));
            }
        }

        static float Fraction(float v, float low, float high) { return high > low ? Mathf.Clamp01((v - low) / (high - low)) : 0f; }
    }

    /// <summary>Rays and lines hit the enabled colliders of active objects (see Collider for their
    /// shapes), the nearest first.</summary>
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity, ~0);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            float nearest = float.MaxValue;
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                float distance;
                if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0) continue;
                if (collider.Hit(ray, maxDistance, out distance) && distance < nearest)
                {
                    nearest = distance;
                    hitInfo = new RaycastHit(collider, ray.GetPoint(distance));
                }
            }
            return nearest != float.MaxValue;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
        {
            Vector3 dir = end - start;
            return Raycast(new Ray(start, dir), out hitInfo, dir.magnitude, ~0);
        }

        // The slab test: how far along the ray (within maxDistance) it first is inside the box.
        internal static bool RayEntersBox(Ray ray, float maxDistance, Vector3 min, Vector3 max, out float enter)
        {
            enter = 0f;
            float leave = maxDistance;
            float[] from = { ray.origin.x, ray.origin.y, ray.origin.z }, dir = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] low = { min.x, min.y, min.z }, high = { max.x, max.y, max.z };
            for (int axis = 0; axis < 3; axis++)
            {
                if (Mathf.Abs(dir[axis]) < 1e-7f)
                {
                    if (from[axis] < low[axis] || from[axis] > high[axis]) return false;
                    continue;
                }
                float t1 = (low[axis] - from[axis]) / dir[axis], t2 = (high[axis] - from[axis]) / dir[axis];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                enter = System.Math.Max(enter, t1);
                leave = System.Math.Min(leave, t2);
                if (enter > leave) return false;
            }
            return true;
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    /// <summary>The game service (Game Center, Play Games) as Unity's own local platform answers
    /// it: the device's player signs in at once, with no network; the leaderboard screen is
    /// only logged.</summary>
    public static class Social
    {
        static readonly LocalUser s_LocalUser = new LocalUser();

        public static SocialPlatforms.ILocalUser localUser { get { return s_LocalUser; } }

        public static void ShowLeaderboardUI() { Debug.Log("Social: leaderboard UI"); }

        public static void ShowAchievementsUI() { Debug.Log("Social: achievements UI"); }

        /// <summary>Posts a score on a leaderboard (only logged: there is no network).</summary>
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Social: score " + score + " on " + board);
            if (callback != null) callback(localUser.authenticated);
        }

        sealed class LocalUser : SocialPlatforms.ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                Debug.Log("Social: the local user signs in");
                if (callback != null) callback(true);
            }
        }
    }
}
