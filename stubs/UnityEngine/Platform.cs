// Stand-in for the Unity engine's platform services: Application, Screen, SystemInfo,
// QualitySettings, Input, Debug, Gizmos and the script attributes. Own code, written from the game's
// calls; the host sets what a device would report.
using System;
using System.Collections.Generic;

namespace UnityEngine
{

    public static class Application
    {
        public static string persistentDataPath = System.IO.Path.GetTempPath();
        public static string loadedLevelName = "";

        public static void LoadLevel(string name) { Scene.pendingLevel = name; }
        /// <summary>
        /// Only logs the address, where Unity opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Scene.quitting = true;
        }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 800;
        public static float dpi = 160f;
        public static int sleepTimeout;
    }

    public static class SystemInfo
    {
        public static string deviceModel = "Headless";
        public static int systemMemorySize = 1024;
        public static string deviceUniqueIdentifier = "headless-device";
    }

    public static class QualitySettings
    {
        static int level = 2;
        public static string[] names = { "Fast", "Balanced", "Pretty" };
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index) { level = index; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum KeyCode { None = 0, Escape = 27, Space = 32, Menu = 319 }

    public static class Input
    {
        internal static readonly List<Touch> touchList = new List<Touch>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static Touch[] touches { get { return touchList.ToArray(); } }
        public static int touchCount { get { return touchList.Count; } }
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }

        /// <summary>
        /// Drops ended and canceled touches and marks each one left Stationary, so a held finger
        /// reads Moved only when the host sets it so again, whereas Unity itself reports Moved for
        /// a finger that moved.
        /// </summary>
        internal static void EndFrame()
        {
            touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touchList.Count; i++)
            {
                Touch t = touchList[i];
                t.phase = TouchPhase.Stationary;
                touchList[i] = t;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Host.Log.Add(Convert.ToString(message)); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Host.Log.Add("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message)
        {
            string text = "Error: " + message;
            Host.Log.Add(text);
            Host.Errors.Add(text);
        }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception e)
        {
            string text = "Exception: " + e;
            Host.Log.Add(text);
            Host.Errors.Add(text);
        }
        /// <summary>
        /// Only logs; Unity pauses the editor here.
        /// </summary>
        public static void Break() { Log("Debug.Break"); }
        /// <summary>
        /// Draws nothing, where Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Gizmos
    {
        public static Color color;
        /// <summary>
        /// Draws nothing; Unity draws gizmos in the Scene view.
        /// </summary>
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}
