/*
 * Fills the General and Advanced settings panel from a SettingsData and reports each edit back to
 * HandheldSettings. The static LoadSettings finds the panel, wires every toggle to its handler and
 * then sets the controls, so no toggle reports anything until it has run. Each toggle handler
 * forwards its new state keyed by the matching SettingsData field name, while the window-scale
 * slider is reported only through ApplyWinScalePressed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Valve.VR;

namespace VH
{
    /// <summary>
    /// Handles the UI for the General and Advanced settings.
    /// Also provides a set interface for other scripts to pull
    /// data from these settings when they need to.
    /// </summary>
    public class GeneralSettingsUI : MonoBehaviour
    {
        [SerializeField] Toggle moreTapOptionsTgl;
        [SerializeField] AdvancedSlider desktopWinScaleAS;
        [SerializeField] Toggle autoMinWindowTgl;
        [SerializeField] Toggle minimizeToTrayTgl;
        [SerializeField] Toggle autoDetectPhysicalGamepadTgl;
        [SerializeField] Toggle selectStartTogglesHandheldTgl;
        [SerializeField] Text selectStartTogglesHandheldLabel;
        public static UnityAction<bool> OnAutoDetectGamepadToggled;

        /// <summary>
        /// Found on first use, inactive objects included, and cached; the lookup repeats only while
        /// the cached reference is null.
        /// </summary>
        public static GeneralSettingsUI Instance
        {
            get
            {
                if (_instance == null)
                    _instance = FindAnyObjectByType<GeneralSettingsUI>(FindObjectsInactive.Include);
                return _instance;
            }
        }

        static GeneralSettingsUI _instance;

        /// <summary>
        /// Shared settings object that SetDesktopWinScale writes directly and whose field names key
        /// every HandheldSettings call in this class.
        /// </summary>
        static SettingsData Settings => HandheldSettings.Settings;

        public static void LoadSettings(SettingsData settingsToLoad)
        {
            Instance.LoadSettingsUI(settingsToLoad);
        }
 
        /// <summary>
        /// Listeners are attached before values are assigned, so setting isOn below fires the
        /// matching handler for any toggle whose state actually changes, passing the loaded value
        /// back through HandheldSettings.
        /// </summary>
        void LoadSettingsUI(SettingsData settingsToLoad)
        {
            //hook onto tgls
            moreTapOptionsTgl.onValueChanged.AddListener(ToggledMoreTapOptions);
            autoMinWindowTgl.onValueChanged.AddListener(ToggledAutoMinWindow);
            minimizeToTrayTgl.onValueChanged.AddListener(ToggledMinimizeToTray);
            autoDetectPhysicalGamepadTgl.onValueChanged.AddListener(ToggledAutoDetectPhysicalGamepad);
            selectStartTogglesHandheldTgl.onValueChanged.AddListener(ToggledSelectStartTogglesHandheld);

            //load tgls
            moreTapOptionsTgl.isOn = settingsToLoad.moreTapOptions;
            // The scale goes to the slider, the shared settings and the window together, without
            // passing through HandheldSettings.
            SetDesktopWinScale(settingsToLoad.desktopWinScale);
            autoMinWindowTgl.isOn = settingsToLoad.autoMinWindow;
            minimizeToTrayTgl.isOn = settingsToLoad.minimizeToTray;
            autoDetectPhysicalGamepadTgl.isOn = settingsToLoad.autoDetectPhysicalGamepad;
            selectStartTogglesHandheldTgl.isOn = settingsToLoad.selectStartTogglesHandheld;
        }

        public void ApplyWinScalePressed()
        {
            // Dragging the slider alone reports nothing; this sends its current value keyed by the
            // field name "desktopWinScale".
            HandheldSettings.Instance.SliderValueChanged(nameof(Settings.desktopWinScale), desktopWinScaleAS.GetSliderValue());
        }

        void SetDesktopWinScale(float scale)
        {
            desktopWinScaleAS.SetSliderValue(scale);
            Settings.desktopWinScale = scale;
            VH_System.SetWindowScale(scale);
        }

        void ToggledMoreTapOptions(bool state)
        {
            HandheldSettings.Instance.ChangeSettingBool(nameof(Settings.moreTapOptions), state);
        }

        void ToggledAutoMinWindow(bool state)
        {
            HandheldSettings.Instance.ChangeSettingBool(nameof(Settings.autoMinWindow), state);
        }

        void ToggledMinimizeToTray(bool state)
        {
            HandheldSettings.Instance.ChangeSettingBool(nameof(Settings.minimizeToTray), state);
        }

        void ToggledAutoDetectPhysicalGamepad(bool state)
        {
            HandheldSettings.Instance.ChangeSettingBool(nameof(Settings.autoDetectPhysicalGamepad), state);
            // Listeners hear the new state only after it has been handed to HandheldSettings.
            OnAutoDetectGamepadToggled?.Invoke(state);

        }

        void ToggledSelectStartTogglesHandheld(bool state)
        {
            HandheldSettings.Instance.ChangeSettingBool(nameof(Settings.selectStartTogglesHandheld), state);
        }

        public void UpdateSelectStartText()
        {
            PhysicalInputHelper.GetSelectStartNames(out string selectName, out string startName);
            // With names "Back" and "Menu" the label reads "(Back) + (Menu) toggles handheld".
            selectStartTogglesHandheldLabel.text = $"({selectName}) + ({startName}) toggles handheld";
        }
    }
}
