// Stand-in for UnityEngine's platform side (Debug, Application, Screen, Input, Camera, Gizmos): console log, host-set input, no rendering.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
    }

    public enum RuntimePlatform { OSXPlayer, IPhonePlayer, Android, LinuxPlayer }

    public static class Application
    {
        static string _persistentDataPath;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// The platform is always reported as LinuxPlayer, whatever machine runs the code.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// Unlike Unity's read-only path, this one can be set. Otherwise it comes from the
        /// PERSISTENT_DATA_PATH environment variable or a "save" folder under the current
        /// directory.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                return _persistentDataPath ?? (string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), "save") : env);
            }
            set => _persistentDataPath = value;
        }
    }

    public static class Screen
    {
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080 };
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        /// <summary>
        /// The fullscreen argument is ignored, and the new size takes effect at once.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public static class Input
    {
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly Dictionary<string, bool> buttons = new Dictionary<string, bool>();
        public static Vector3 mousePosition { get; set; }
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];
        public static void SetMouseButton(int button, bool isDown)
        {
            if (isDown && !held[button]) down[button] = true;
            if (!isDown && held[button]) up[button] = true;
            held[button] = isDown;
        }
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static bool GetButton(string buttonName) => buttons.TryGetValue(buttonName, out bool b) && b;
        public static void SetButton(string buttonName, bool isDown) => buttons[buttonName] = isDown;
        /// <summary>
        /// Down and up flags last until the host calls EndFrame, where Unity clears them every
        /// frame by itself.
        /// </summary>
        internal static void EndFrame() { Array.Clear(down); Array.Clear(up); }
        internal static void Reset() { EndFrame(); Array.Clear(held); axes.Clear(); buttons.Clear(); mousePosition = Vector3.zero; }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float h = Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float sx = (pos.x / Screen.width * 2f - 1f) * h * Screen.width / Screen.height, sy = (pos.y / Screen.height * 2f - 1f) * h;
            return new Ray(transform.position, transform.rotation * new Vector3(sx, sy, 1f));
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
