// Stand-in for the Unity engine (UnityEngine): Application, WWW, Debug, Input, Cursor, Screen, Gizmos, attributes, VR settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum ThreadPriority { BelowNormal = 1, Normal = 2 }

    public class Application
    {
        public static string dataPath => Player.DataPath;
        public static string persistentDataPath => Player.PersistentDataPath;
        /// <summary>
        /// Always gives the jar form on every host, while Unity uses it only on Android and a
        /// StreamingAssets folder elsewhere.
        /// </summary>
        public static string streamingAssetsPath => "jar:file://" + dataPath + "!/assets";
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
        /// <summary>
        /// Only logs and sets Player.QuitRequested for the host to read, whereas Unity closes the
        /// application.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); Player.QuitRequested = true; }
    }

    public class WWW : IDisposable
    {
        /// <summary>
        /// Reads the whole file synchronously, from disk or from a zip entry, so isDone is true at
        /// once; Unity's WWW loads in the background and also fetches web URLs.
        /// </summary>
        public WWW(string url)
        {
            try
            {
                if (url.StartsWith("jar:file://"))
                {
                    int bang = url.IndexOf("!/");
                    using var zip = System.IO.Compression.ZipFile.OpenRead(url.Substring(11, bang - 11));
                    var e = zip.GetEntry(url.Substring(bang + 2));
                    if (e == null) { error = "404 Not Found: " + url; return; }
                    using var s = e.Open();
                    var ms = new MemoryStream();
                    s.CopyTo(ms);
                    bytes = ms.ToArray();
                }
                else bytes = File.ReadAllBytes(url.StartsWith("file://") ? url.Substring(7) : url);
            }
            catch (Exception e) { error = e.Message; }
            finally { if (error != null) bytes = new byte[0]; }
        }
        public bool isDone => true;
        public string error { get; }
        public byte[] bytes { get; }
        public string text => Encoding.UTF8.GetString(bytes);
        public void Dispose() { }
    }

    public class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message);
        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Out.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Out.WriteLine("Exception: " + exception);
        /// <summary>
        /// Draws nothing, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    public class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public enum KeyCode { None = 0, Escape = 27, S = 115, W = 119, Y = 121, LeftAlt = 308 }

    // The host's keyboard: a key set down or up takes effect at the next frame; GetKeyDown/GetKeyUp hold during exactly that frame.
    public class Input
    {
        static readonly Dictionary<KeyCode, (bool prev, bool down, int frame)> keys = new Dictionary<KeyCode, (bool, bool, int)>();
        public static void SetKey(KeyCode key, bool down) => keys[key] = (GetKey(key), down, Time.frameCount + 1);
        public static bool GetKey(KeyCode key) => keys.TryGetValue(key, out var k) && (Time.frameCount >= k.frame ? k.down : k.prev);
        public static bool GetKeyDown(KeyCode key) => keys.TryGetValue(key, out var k) && Time.frameCount == k.frame && k.down && !k.prev;
        public static bool GetKeyUp(KeyCode key) => keys.TryGetValue(key, out var k) && Time.frameCount == k.frame && !k.down && k.prev;
        /// <summary>
        /// Always 0 whatever the name, unlike Unity, which returns the configured axis value.
        /// </summary>
        public static float GetAxisRaw(string axisName) => 0;
    }

    public enum CursorLockMode { None = 0, Locked = 1 }

    public class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public class Screen
    {
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    public abstract class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.VR
{
    public enum VRNode { Head = 3 }

    public static class VRSettings
    {
        /// <summary>
        /// Always false, unlike Unity, where it reports whether VR is active.
        /// </summary>
        public static bool enabled => false;
    }

    public static class InputTracking
    {
        public static Quaternion GetLocalRotation(VRNode node) => Quaternion.identity;
        public static void Recenter() { }
    }
}

namespace UnityEngine.UI
{
    internal sealed class Namespace { }
}
