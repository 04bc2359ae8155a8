/*
 * Central window and lifecycle helper. VH_Startup calls Initialize in Awake to locate the scene's
 * VH_System and set up the OS window handle, then calls Startup in Start to begin the optional
 * auto-minimize countdown and create the tray icon. Minimizing, restoring and the focus callback
 * keep the static IsWindowMinimized flag in step with the window and raise OnWindowMinimized with
 * the new state, which VH_UniWinCHelper uses to switch window controls off and on. Window scaling
 * is relative to a fixed 1000 by 600 default size.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valve.VR;

namespace VH
{
    public class VH_System : MonoBehaviour
    {
        [SerializeField] public VH_AppInfo appInfo;

        private static readonly Vector2 defaultWinSize = new Vector2(1000, 600);

        public static VH_System Instance { get; private set; }
        Coroutine autoMinCoroutine = null;

        void Awake()
        {
            UpdateVersionText();
        }

        void OnApplicationFocus(bool focus)
        {
            // Only a regained focus while the window is flagged minimized counts as a restore,
            // which covers restores done through the OS rather than through RestoreWindow.
            if (focus && IsWindowMinimized)
            {
                WindowUnminimized();
            }
        }

        //init from vh_startup
        public static void Initialize()
        {
            // Instance stays null until this runs, and both Startup and RestoreWindow dereference
            // it, so Initialize must come first.
            Instance = FindAnyObjectByType<VH_System>();
            OS_API.InitWindowHandle();
        }

        void UpdateVersionText()
        {
            SettingsUIController.SetTitleBarText($"{appInfo.appName} {appInfo.appVersion}");
        }

        //init from vh_startup late
        public static void Startup()
        {
            Instance.StartAutoMinCountdown();
            WinSystemTray.MakeInstance(Instance.appInfo);
        }

        #region minimizing

        public static void PressedMinimizeButton()
        {
            SelfMinimize(MinimizeMode.Normal);
        }

        public static void PressedCloseButton()
        {
            //hide to tray or bring up confirm quit page
            if (HandheldSettings.Settings.minimizeToTray)
            {
                SelfMinimize(MinimizeMode.Tray);
            }
            else
            {
                SettingsUIController.SetRootMenu(TopLevelMenu.Quit);
            }
        }

        public static void PressedRestoreButton()
        {
            RestoreWindow();
        }

        public static bool IsWindowMinimized { get; private set; }

        public static event System.Action<bool> OnWindowMinimized;

        public enum MinimizeMode
        {
            Normal, //Normal taskbar minimize
            Tray, //Minimize to system tray
            Auto //Auto minimize after a couple seconds (taskbar or tray depending on setting)
        }

        /// <summary>
        /// Generic minimize behavior function for external calls.
        /// </summary>
        public static void SelfMinimize(MinimizeMode mode = MinimizeMode.Normal)
        {
            switch (mode)
            {
                case MinimizeMode.Normal:
                    OS_API.MinimizeSelf();
                    break;
                case MinimizeMode.Tray:
                    OS_API.HideSelf();
                    break;
                case MinimizeMode.Auto:
                    // Auto follows the minimizeToTray setting, so the same call either hides the
                    // window to the tray or minimizes it to the taskbar.
                    if (HandheldSettings.Settings.minimizeToTray)
                    {
                        OS_API.HideSelf();
                    }
                    else
                    {
                        OS_API.MinimizeSelf();
                    }
                    break;
            }
            // The flag and event are updated regardless of mode, so listeners see one signal for
            // taskbar and tray alike.
            IsWindowMinimized = true;
            OnWindowMinimized.Invoke(true);
            DebugUtilities.Log("Window minimized!");
        }

        void WindowUnminimized()
        {
            IsWindowMinimized = false;
            OnWindowMinimized.Invoke(false);
            DebugUtilities.Log("Window unminimized!");
        }

        void StartAutoMinCountdown()
        {
            if (HandheldSettings.Settings.autoMinWindow)
            {
                autoMinCoroutine = StartCoroutine(AutoMinCountdown());
                SettingsUIController.Instance.StartMouseDownRoutine();
            }
            else
            {
                SettingsUIController.HideAutoMinCountdown();
            }
        }

        public void StopAutoMinCountdown()
        {
            // With autoMinWindow off, no coroutine was started, so this returns without doing
            // anything.
            if (autoMinCoroutine == null) { return; }
            StopCoroutine(autoMinCoroutine);
        }

        IEnumerator AutoMinCountdown()
        {
            // Counts 5, 4, 3, 2, 1 with one real-time second each, so minimizing happens about
            // five seconds after Startup and is unaffected by Time.timeScale.
            for (int countdown = 5; countdown > 0; countdown--)
            {
                SettingsUIController.SetAutoMinCountdownTxt($"Auto minimize in {countdown}...");
                yield return new WaitForSecondsRealtime(1);
            }
            SettingsUIController.HideAutoMinCountdown();
            SelfMinimize(MinimizeMode.Auto);
        }

        //restore window from the taskbar or tray
        public static void RestoreWindow()
        {
            OS_API.RestoreSelf();
            Instance.WindowUnminimized();
        }

        public static void ToggleMinimized()
        {
            if (IsWindowMinimized)
            {
                RestoreWindow();
            }
            else
            {
                SelfMinimize(MinimizeMode.Auto);
            }
        }



        #endregion

        #region window size/position

        /// <summary>
        /// Set the window size based on a scale from the default window size.
        /// </summary>
        public static void SetWindowScale(float scale)
        {
            // Scales both axes from the default; for example, a scale of 1.5 gives a 1500 by 900
            // window.
            VH_UniWinCHelper.SetWindowSize(defaultWinSize * scale);
        }

        #endregion
    }
}
