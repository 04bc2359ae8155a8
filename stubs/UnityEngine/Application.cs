// Stand-in for the Unity engine (UnityEngine): Time, Debug, Application, Input, Screen, GUIUtility.
// Stand-in only: Application.dataPath has a setter; Application.LastOpenedURL keeps the last OpenURL;
// Input.SetMouseButtonDown(int button, bool down) makes GetMouseButtonDown true for the next frame's
// (or the current frame's) Update; it clears at the end of that frame. Screen.currentResolution has a
// setter (default 1920x1080). Time follows Engine's frame loop (see Object.cs).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(object message, LogType type)
        {
            string s = message?.ToString() ?? "Null";
            Console.WriteLine(s);
            Application.Raise(s, type == LogType.Exception ? message is Exception e ? e.StackTrace : "" : "", type);
        }
        public static void Log(object message, Object context = null) => Write(message, LogType.Log);
        public static void LogWarning(object message, Object context = null) => Write(message, LogType.Warning);
        public static void LogError(object message, Object context = null) => Write(message, LogType.Error);
        public static void LogException(Exception e) => Write(e, LogType.Exception);
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static bool isPlaying => true;
        public static string dataPath { get; set; } = "";
        public static string LastOpenedURL { get; private set; }
        public static void OpenURL(string url) => LastOpenedURL = url;
        public static void Quit() => Engine.Quit();
        internal static void Raise(string s, string stack, LogType type) => logMessageReceived?.Invoke(s, stack, type);
    }

    public static partial class Input
    {
        static readonly HashSet<int> mouseDown = new HashSet<int>();
        public static bool GetMouseButtonDown(int button) => mouseDown.Contains(button);
        public static void SetMouseButtonDown(int button, bool down) { if (down) mouseDown.Add(button); else mouseDown.Remove(button); }
        internal static void EndFrame() => mouseDown.Clear();
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        public static Resolution currentResolution { get; set; } = new Resolution { width = 1920, height = 1080 };
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }
}
