using System.Collections.Generic;
using uDesktopDuplication;
using UnityEngine;
using UnityEngine.Events;
using uWindowCapture;

namespace VH
{
    /// <summary>
    /// The sources the screen being edited can pick: the desktops, or the windows UwcManager
    /// knows that pass the show filters. Kept up to date as windows open and close. Picking an
    /// entry hands its window to ScreensManager.ChangeSource, which applies it to the screen being
    /// edited.
    /// </summary>
    public class UwcWindowList : MonoBehaviour
    {
        public class Entry
        {
            public string title;
            public UnityAction pick;
        }

        [SerializeField] private ScreensManager screensManager;

        public readonly List<Entry> entries = new List<Entry>();

        private static UwcWindowList instance;
        private static bool showNonAltTabWin, showNoTitleWin, showBackgroundWin;
        private SourceTypes sourceType = SourceTypes.Desktop;

        private void Awake()
        {
            instance = this;
            UwcManager.onWindowAdded.AddListener(OnWindowsChanged);
            UwcManager.onWindowRemoved.AddListener(OnWindowsChanged);
        }

        private void OnEnable()
        {
            Refresh();
        }

        private void OnWindowsChanged(UwcWindow window)
        {
            Refresh();
        }

        public static void SetShowNonAltTabWin(bool isOn)
        {
            showNonAltTabWin = isOn;
            RefreshInstance();
        }

        public static void SetShowNoTitleWin(bool isOn)
        {
            showNoTitleWin = isOn;
            RefreshInstance();
        }

        public static void SetShowBackgroundWin(bool isOn)
        {
            showBackgroundWin = isOn;
            RefreshInstance();
        }

        private static void RefreshInstance()
        {
            if (instance)
            {
                instance.Refresh();
            }
        }

        public void SourceTypeChanged(SourceTypes type)
        {
            sourceType = type;
            Refresh();
        }

        // The advanced settings take the list's place while shown.
        public void ShowAdvancedSettings(bool show)
        {
            gameObject.SetActive(!show);
        }

        // A desktop is captured through the UWC desktop window titled as its monitor.
        private static UwcWindow FindDesktop(string name)
        {
            foreach (UwcWindow window in UwcManager.windows.Values)
            {
                if (window.isDesktop && window.title == name)
                {
                    return window;
                }
            }
            return null;
        }

        public void Refresh()
        {
            entries.Clear();
            if (sourceType == SourceTypes.Desktop)
            {
                foreach (Monitor monitor in Manager.monitors)
                {
                    string name = monitor.name;
                    entries.Add(new Entry { title = name, pick = () => screensManager.ChangeSource(FindDesktop(name)) });
                }
                return;
            }

            foreach (UwcWindow window in UwcManager.windows.Values)
            {
                if (window.isDesktop
                    || (!showNonAltTabWin && !window.isAltTabWindow)
                    || (!showNoTitleWin && string.IsNullOrEmpty(window.title))
                    || (!showBackgroundWin && window.isBackground))
                {
                    continue;
                }
                entries.Add(new Entry { title = window.title, pick = () => screensManager.ChangeSource(window) });
            }
        }
    }
}
