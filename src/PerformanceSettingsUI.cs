/*
 * Drives the performance settings page, which swaps between a regular and an advanced view and
 * keeps the advanced-performance toggle in step with the shared settings. Initialize finds the
 * component, inactive objects included, and wires the toggle and both buttons; LoadSettings sets
 * the toggle from saved data, and Start opens the page on the regular view.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VH
{
    /// <summary>
    /// Handles the UI for the Performance settings.
    /// Also provides a set interface for other scripts to pull
    /// data from these settings when they need to.
    /// </summary>
    public class PerformanceSettingsUI : MonoBehaviour
    {
        public static PerformanceSettingsUI Instance { get; private set; }

        [SerializeField] GameObject regularSettings;
        [SerializeField] GameObject advancedSettings;
        [SerializeField] Toggle advPerfTgl;
        [SerializeField] Button enterAdvPerfBtn;
        [SerializeField] Button backBtn;

        void Start()
        {
            SetAdvancedSettingsActive(false);
        }

        public static void Initialize()
        {
            Instance = FindAnyObjectByType<PerformanceSettingsUI>(FindObjectsInactive.Include);
            Instance.InitInstance();
        }

        void InitInstance()
        {
            advPerfTgl.onValueChanged.AddListener(ToggledAdvPerfSettings);
            enterAdvPerfBtn.onClick.AddListener(PressedEnterAdvPerfBtn);
            backBtn.onClick.AddListener(PressedBackBtn);
        }

        public void LoadSettings(SettingsData data)
        {
            // Once Initialize has wired the toggle, this assignment fires ToggledAdvPerfSettings
            // whenever the state changes, writing the value back to HandheldSettings.
            advPerfTgl.isOn = data.advPerfSettings;
        }

        public void ToggledAdvPerfSettings(bool value)
        {
            HandheldSettings.Instance.ChangeSettingBool(nameof(SettingsData.advPerfSettings), value);
        }

        void PressedEnterAdvPerfBtn()
        {
            SetAdvancedSettingsActive(true);
        }

        void PressedBackBtn()
        {
            SetAdvancedSettingsActive(false);
        }

        void SetAdvancedSettingsActive(bool value)
        {
            // The two views are exclusive: exactly one is active at a time.
            regularSettings.SetActive(!value);
            advancedSettings.SetActive(value);
        }
    }
}
