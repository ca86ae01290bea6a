// Stand-in for UnityEngine's runtime services: Debug, Application, Screen, Input, SystemInfo, Resources, Physics, RectTransformUtility.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Every line logged, for the host and tests.</summary>
        public static readonly List<string> Lines = new List<string>();
        public static bool Echo = true;
        static void Write(string level, object message)
        {
            string line = level + message;
            lock (Lines) Lines.Add(line);
            if (Echo) Console.Error.WriteLine(line);
        }
        public static void Log(object message) { Write("", message); }
        /// <summary>
        /// The context object is ignored here, where Unity uses it to highlight that object in the
        /// editor.
        /// </summary>
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception e) { Write("Exception: ", e); }
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
    public enum SystemLanguage { English = 10 }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-data");
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        /// <summary>
        /// Fixed to Android here, as isEditor and isMobilePlatform below are fixed, where Unity
        /// reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = 30;
        public static string version { get { return "1.0"; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        /// <summary>Every URL opened, for the host and tests.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        /// <summary>
        /// Only records and logs the URL here, where Unity opens it in the system browser or
        /// handler.
        /// </summary>
        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("OpenURL " + url); }
        public static void Quit() { Debug.Log("Application.Quit"); Engine.quit = true; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed size and density here, where Unity reports the real display.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static float dpi { get { return 420; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static int sleepTimeout { get; set; }
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }

    /// <summary>Reports only what the host feeds it.</summary>
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        static readonly HashSet<int> held = new HashSet<int>(), down = new HashSet<int>(), up = new HashSet<int>();
        static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        static int frame = -1;
        // What the host feeds between frames belongs to the next frame, and is gone in the one after.
        static void Expire() { if (frame < Time.frameCount) { down.Clear(); up.Clear(); keysUp.Clear(); frame = Time.frameCount; } }
        static void Feed() { Expire(); frame = Time.frameCount + 1; }
        /// <summary>Host: press or release a mouse button for the next frame.</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            Feed();
            if (pressed) { held.Add(button); down.Add(button); } else { held.Remove(button); up.Add(button); }
        }
        public static void ReleaseKey(KeyCode key) { Feed(); keysUp.Add(key); }
        public static bool GetMouseButton(int button) { return held.Contains(button); }
        public static bool GetMouseButtonDown(int button) { Expire(); return down.Contains(button); }
        public static bool GetMouseButtonUp(int button) { Expire(); return up.Contains(button); }
        public static bool GetKeyUp(KeyCode key) { Expire(); return keysUp.Contains(key); }
        /// <summary>
        /// Always false here, and touchCount is always 0, where Unity reports real key presses and
        /// touches.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static int touchCount { get { return 0; } }
        public static bool multiTouchEnabled { get; set; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Settable here and built from the machine name, where Unity's is read-only and comes from
        /// the device.
        /// </summary>
        public static string deviceUniqueIdentifier { get; set; } = "device-" + Environment.MachineName.ToLowerInvariant();
        public static string deviceModel { get { return "stand-in"; } }
        public static string operatingSystem { get { return "Android (stand-in)"; } }
    }

    public static class Resources
    {
        /// <summary>Missing art is a blank placeholder: a sprite or texture named after the path.</summary>
        public static T Load<T>(string path) where T : Object
        {
            // Unity returns null when no asset exists at the path. Here sprites, textures, clips
            // and prefabs always come back as placeholders, and any other type gives null.
            object o = typeof(T) == typeof(Sprite) ? Sprite.Create(new Texture2D(4, 4) { name = path }, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f))
                : typeof(T) == typeof(Texture2D) || typeof(T) == typeof(Texture) ? new Texture2D(4, 4)
                : typeof(T) == typeof(AudioClip) ? new AudioClip()
                : typeof(T) == typeof(GameObject) ? AssetBundle.Prefab(path)
                : null;
            if (o is Object obj) obj.name = path.Substring(path.LastIndexOf('/') + 1);
            return (T)o;
        }
        public static Object Load(string path) { return Load<Object>(path); }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public struct Ray { public Vector3 origin, direction; public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; } }
    public struct RaycastHit { public Vector3 point; public float distance; public Transform transform; public Collider collider; }
    public class Collider : Component { }
    public class BoxCollider : Collider { public Vector3 size { get; set; } = Vector3.one; public Vector3 center { get; set; } }

    /// <summary>No physics scene: casts hit nothing.</summary>
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hit) { hit = default(RaycastHit); return false; }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { hit = default(RaycastHit); return false; }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction query) { hit = default(RaycastHit); return false; }
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hit, Quaternion orientation, float maxDistance)
        { hit = default(RaycastHit); return false; }
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hit, Quaternion orientation)
        { hit = default(RaycastHit); return false; }
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) { return RectangleContainsScreenPoint(rect, screenPoint, null); }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 local) && rect.rect.Contains(local);
        }
        // the UI is a screen-space overlay: world units are screen pixels
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera is ignored and the result is always true here, where Unity returns false
            // when the screen ray misses the rectangle's plane.
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            var corners = new Vector3[4];
            Bounds b = default(Bounds);
            bool first = true;
            foreach (RectTransform r in child.GetComponentsInChildren<RectTransform>())
            {
                r.GetWorldCorners(corners);
                foreach (Vector3 c in corners)
                {
                    Vector3 p = root.InverseTransformPoint(c);
                    if (first) { b = new Bounds(p, Vector3.zero); first = false; } else b.Encapsulate(p);
                }
            }
            return b;
        }
        public static Bounds CalculateRelativeRectTransformBounds(Transform trans) { return CalculateRelativeRectTransformBounds(trans, trans); }
    }
}
