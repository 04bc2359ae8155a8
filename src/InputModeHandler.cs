/*
 * Holds a static input mode, Physical or Virtual, that is recomputed on gamepad changes, on
 * gamepad button changes and when gamepad auto-detect is switched on. A real change refreshes the
 * input simulator's active state and the intro text, then raises the static OnInputModeChanged.
 */
using UnityEngine;
using UnityEngine.Events;
using ZendaNor.PhysicalInput;

namespace VH
{
    public class InputModeHandler : MonoBehaviour
    {
		public static UnityAction<InputMode> OnInputModeChanged;
		public static InputMode ActiveInputMode { get; private set; }
        
        private void Awake()
        {
            PhysicalInputManager.OnGamepadChanged += OnGamepadChanged;
            PhysicalGamepad.OnButtonChange += OnButtonChange;

            GeneralSettingsUI.OnAutoDetectGamepadToggled += OnAutoDetectGamepadToggled;
        }

        private void OnGamepadChanged(PhysicalGamepad gamepad)
        {
			DetermineInputMode();
        }

		private void OnButtonChange(GamepadButtonData buttonData)
		{
            DetermineInputMode();
        }

		/// <summary>
		/// Does nothing while auto-detect is off. A simulated gamepad type other than NoneOrDefault
		/// selects Virtual; otherwise Physical is chosen. This runs on every button change, but
		/// SetActiveInputMode ignores repeats.
		/// </summary>
		private void DetermineInputMode()
		{
			bool doAutoDetect = HandheldSettings.Settings.autoDetectPhysicalGamepad;
            if (!doAutoDetect)
			{
				return;
            }

			if (InputSimulator.ConnectedGamepadType != SimGamepadType.NoneOrDefault)
			{
				SetActiveInputMode(InputMode.Virtual);
			}
			else
			{
				SetActiveInputMode(InputMode.Physical);
			}
        }

		/// <summary>
		/// Setting the mode already in effect returns early, so listeners and refreshes run only on
		/// an actual change.
		/// </summary>
		public static void SetActiveInputMode(InputMode mode)
		{
			if (ActiveInputMode == mode)
			{
                return;
            }

			DebugUtilities.Log($"Settings active input mode to: {mode}");
			ActiveInputMode = mode;
			HandheldManager.Instance.UpdateInputSimulatorActive();
			HandheldSettings.Instance.UpdateIntroText();

            OnInputModeChanged?.Invoke(mode);
        }

		/// <summary>
		/// Switching auto-detect off keeps the current mode. Switching it on reruns detection only
		/// when a physical gamepad is current.
		/// </summary>
		public void OnAutoDetectGamepadToggled(bool isOn)
		{
            if (isOn == false)
			{
				return;
            }

            PhysicalGamepad physicalGamepad = PhysicalInputManager.CurrentGamepad;
			if (physicalGamepad == null)
			{
                DebugUtilities.Log($"No current physical gamepad");
                return;
            }

			OnGamepadChanged(physicalGamepad);
        }
	}
}
