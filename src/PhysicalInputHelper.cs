/*
 * Keeps the intro text and the select/start settings text in step with the current physical
 * gamepad and input mode. It maps the gamepad's style to the names shown for its select and start
 * buttons. It subscribes to both change events in Awake and unsubscribes in OnDestroy, so
 * refreshes stop once the component is destroyed. The style lookup and name mapping are static and
 * need no instance.
 */
using UnityEngine;
using ZendaNor.PhysicalInput;

namespace VH
{
    public class PhysicalInputHelper : MonoBehaviour
    {
        public PhysicalInputManager _physicalInputManager;

        private static PhysicalInputHelper _instance;
        public static PhysicalInputHelper Instance
        {
            get
            {
                // The search includes inactive objects and is retried on each access while nothing
                // is found.
                if (_instance == null)
                    _instance = FindAnyObjectByType<PhysicalInputHelper>(FindObjectsInactive.Include);

                return _instance;
            }
        }

        private void Awake()
        {
            PhysicalInputManager.OnGamepadChanged += OnGamepadChanged;
            InputModeHandler.OnInputModeChanged += OnInputModeChanged;
        }

        private void OnDestroy()
        {
            PhysicalInputManager.OnGamepadChanged -= OnGamepadChanged;
            InputModeHandler.OnInputModeChanged -= OnInputModeChanged;
        }

        private void OnGamepadChanged(PhysicalGamepad gamepad)
        {
            UpdateTexts();
        }

        private void OnInputModeChanged(InputMode mode)
        {
            UpdateTexts();
        }

        /// <summary>
        /// Both texts are refreshed for either event, whatever changed.
        /// </summary>
        private void UpdateTexts()
        {
            HandheldSettings.Instance.UpdateIntroText();
            GeneralSettingsUI.Instance.UpdateSelectStartText();
        }

        /// <summary>
        /// Returns None when no physical gamepad is current, so callers always get a style value.
        /// </summary>
        public static GamepadStyle GetCurrentGamepadStyle() 
        {
            PhysicalGamepad physicalGamepad = PhysicalInputManager.CurrentGamepad;
            if (physicalGamepad == null)
            {
                return GamepadStyle.None;
            }

            return physicalGamepad.Style;
        }

        /// <summary>
        /// For example, PlayStation yields "Select/Share" and "Start/Options". None or any unlisted
        /// style falls through to the generic "Select" and "Start".
        /// </summary>
        public static void GetSelectStartNames(out string select, out string start)
        {
            (string, string) names = GetCurrentGamepadStyle() switch
            {
                GamepadStyle.Xbox => ("Back/View", "Start/Menu"),
                GamepadStyle.PlayStation => ("Select/Share", "Start/Options"),
                GamepadStyle.Nintendo => ("-", "+"),
                _ => ("Select", "Start")
            };
            select = names.Item1;
            start = names.Item2;
        }
    }
}
