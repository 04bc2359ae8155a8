/*
 * Finds window titles for the app to use, either from the foreground window via uWindowCapture or
 * from a screen's capture source via a lazily found ScreensManager. GetAutoWindowTitle picks among
 * these in a fixed priority and returns null when none is available.
 */
using Kirurobo;
using UnityEngine;
using uWindowCapture;

namespace VH
{
    public class WindowTitles : MonoBehaviour
    {
        /// <summary>
        /// Currently only returns the window in the foreground, not the window in use/focus.
        /// </summary>
        public static string GetForegroundWinTitle()
        {
            var win = UwcManager.Find(WinApiBridge.GetForegroundWinHandle());
            // Null when uWindowCapture has no entry for the foreground window handle.
            if (win == null) { return null; }
            win.RequestUpdateTitle();
            return win.title;
        }

        static ScreensManager screensManager_ = null;
        static ScreensManager ScreensMgr
        {
            get
            {
                //as long as ScreensManager is in the scene, we don't need to worry about caching this
                if (screensManager_ == null)
                {
                    // FindObjectsInactive.Include lets a disabled ScreensManager be found; while
                    // none exists, each access searches again.
                    screensManager_ = FindAnyObjectByType<ScreensManager>(FindObjectsInactive.Include);
                }
                return screensManager_;
            }
        }

        public static string GetScreenCaptureTitle(Screens screen)
        {
            var screens = ScreensMgr;
            if (screens == null) { return null; }
            return screens.GetCaptureSourceTitle(screen);
        }

        public static string GetAutoWindowTitle()
        {
            var screens = ScreensMgr;
            if (screens == null) { return null; }
            // Priority order: the Main capture title if Main shows a valid window, then a
            // non-empty foreground title, then the Top capture title if Top shows a valid window.
            if (screens.GetIsSourceValidWindow(Screens.Main))
            {
                return GetScreenCaptureTitle(Screens.Main);
            }
            string fgWin = GetForegroundWinTitle();
            if (!string.IsNullOrEmpty(fgWin))
            {
                return fgWin;
            }
            if (screens.GetIsSourceValidWindow(Screens.Top))
            {
                return GetScreenCaptureTitle(Screens.Top);
            }
            return null;
        }
    }
}
