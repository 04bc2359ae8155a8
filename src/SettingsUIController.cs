using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;

namespace VH
{
    public class SettingsUIController : MonoBehaviour
    {
        /// <summary>
        /// Responsible for initializing all UI when VH is launched
        /// </summary>
        public static void Initialize()
        {
            // The controller's own hooks are set up before the submenus initialize.
            Instance.InitInstance();
            WelcomeMenuUI.Initialize();
            PerformanceSettingsUI.Initialize();
        }

        void InitInstance()
        {
            VH_System.OnWindowMinimized += OnWindowMinimized;
            VRDashboardHelper.OnSettingsOverlayShown += OnSettingsOverlayShown;
        }

        /// <summary>
        /// Starts a coroutine that stops once you click your mouse. This coroutine stops
        /// the auto minimize timer when you are in Virtual Handheld because this really shouldn't
        /// be happening. When legitimately doing VR and mouseless input things are fine
        /// </summary>
        public void StartMouseDownRoutine()
        {
            // Calling this again overwrites the stored handle, so an earlier routine keeps running
            // untracked.
            mouseDownRoutine = StartCoroutine(WaitUntilMouseDown());
        }

        private void StopMouseDownRoutine()
        {
            if (mouseDownRoutine == null)
                return;
            // The handle is not cleared after stopping, so stopping it twice passes the same
            // handle again.
            StopCoroutine(mouseDownRoutine);
        }

        public static SettingsUIController Instance
        {
            get
            {
                // This lookup skips inactive objects, unlike the other singletons here.
                if (instance_ == null) instance_ = FindAnyObjectByType<SettingsUIController>();
                return instance_;
            }
        }

        static SettingsUIController instance_;

        [SerializeField] private SwitchMenu rootMenuSwitch;
        [SerializeField] private GameObject settingsUIRig;
        [SerializeField] private Text titleBarText;
        [SerializeField] private Text autoMinCountdownTxt;

        /// <summary>
        /// Simply sets the title bar text to any text in the future. Just a tool... sorry it isn't a cool window title animation
        /// </summary>
        public static void SetTitleBarText(string text)
        {
            Instance.titleBarText.text = text;
        }

        /// <summary>
        /// Sets the auto minimize timer text to be visible as an overlay.
        /// </summary>
        public static void SetAutoMinCountdownTxt(string text)
        {
            Instance.autoMinCountdownTxt.text = text;
        }

        public static void HideAutoMinCountdown() => Instance.HideAutoMinTxt();

        void HideAutoMinTxt()
        {
            // The text object is destroyed rather than hidden, so it can only be removed once.
            // Later calls return here.
            if (autoMinCountdownTxt == null)
                return;
            Destroy(autoMinCountdownTxt.gameObject);
            StopMouseDownRoutine();
        }

        private void CancelAutoMinCountdown()
        {
            VH_System.Instance.StopAutoMinCountdown();
            HideAutoMinCountdown();
        }

        private Coroutine mouseDownRoutine;

        IEnumerator WaitUntilMouseDown()
        {
            // Only a left-click press cancels the countdown.
            yield return new WaitUntil(() => Input.GetMouseButtonDown(0));
            CancelAutoMinCountdown();
        }

        #region Activate Settings UI
        void SetSettingsUIActive(bool value)
        {
            settingsUIRig.SetActive(value);
            DebugUtilities.Log($"Settings UI active: {value}");
        }

        public static void UpdateSettingsUIActive()
        {
            // The UI stays visible while the settings overlay is shown or the window is not
            // minimized.
            Instance.SetSettingsUIActive(VRDashboardHelper.IsSettingsOverlayVisible || !VH_System.IsWindowMinimized);
        }

        public static void OnSettingsOverlayShown(bool isSettingsOverlayVisible)
        {
            Instance.SetSettingsUIActive(isSettingsOverlayVisible || !VH_System.IsWindowMinimized);
        }

        public static void OnWindowMinimized(bool minimized)
        {
            Instance.SetSettingsUIActive(VRDashboardHelper.IsSettingsOverlayVisible || !minimized);
        }
        #endregion

        /// <summary>
        /// Sets main menu. For instance, set root menu to <see cref="TopLevelMenu.Help"/> when you click the help button on the title bar.
        /// </summary>
        public static void SetRootMenu(TopLevelMenu menu)
        {
            // The menu index is the enum's integer value, so the enum order must match the order
            // of the SwitchMenu children.
            Instance.rootMenuSwitch.SetActiveMenu((int)menu);
        }
    }
}
