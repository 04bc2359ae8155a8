/*
 * Wraps user32 calls to capture the app's window handle and minimize, hide or restore it.
 * InitWindowHandle stores the handle of the window active at that moment in a static field, and
 * the three window methods pass that stored handle to ShowWindow, so it must be called first while
 * the app's own window is active.
 */
using System;
using System.Runtime.InteropServices;

namespace VH
{
    public class WinApiBridge
    {
        /// <summary>
        /// Values match the nCmdShow codes ShowWindow accepts and are cast to int when passed.
        /// </summary>
        public enum CmdShow
        {
            Hide = 0,
            ShowNormal = 1,
            ShowMinimized = 2,
            ShowMaximized = 3,
            ShowNormalDontActivate = 4,
            Show = 5,
            Minimize = 6,
            ShowMinimizedDontActivate = 7,
            ShowDontActivate = 8,
            Restore = 9,
            ShowDefault = 10,
            ForceMinimize = 11,
        }

        [DllImport("user32.dll", EntryPoint = "GetActiveWindow")]
        private static extern IntPtr GetActiveWindow();

        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern bool ShowWindow(IntPtr hwnd, Int32 nCmdShow);

        private static IntPtr myWindowHandle = IntPtr.Zero;

        public static void InitWindowHandle()
        {
            myWindowHandle = GetActiveWindow();
        }

        /// <summary>
        /// Unlike the stored handle, this returns whichever window is in front at call time.
        /// </summary>
        public static IntPtr GetForegroundWinHandle()
        {
            return GetForegroundWindow();
        }

        public static void MinimizeSelf()
        {
            ShowWindow(myWindowHandle, (int)CmdShow.Minimize);
        }

        public static void HideSelf()
        {
            ShowWindow(myWindowHandle, (int)CmdShow.Hide);
        }

        public static void RestoreSelf()
        {
            ShowWindow(myWindowHandle, (int)CmdShow.Restore);
        }
    }
}
