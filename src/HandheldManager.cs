/*
 * Switches the handheld object on and off and sends the new state to the scene components, the OSC
 * manager and any subscribers of a static event. The state is a static bool, so other classes read
 * it through HandheldEnabled without needing the instance. It also decides whether the input
 * simulator object is active, from a setting combined with the current input mode.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VH
{
	public class HandheldManager : MonoBehaviour
	{
		public static event UnityAction<bool> OnHandheldToggled;

		private static HandheldManager instance_;
		public static HandheldManager Instance
		{
			get
			{
				if (instance_ != null)
					return instance_;

				// The search includes inactive objects; the result is null if the scene has none.
				instance_ = FindAnyObjectByType<HandheldManager>(FindObjectsInactive.Include);
				return instance_;
			}
		}

		[SerializeField] GameObject handheldObject;
		[SerializeField] InputSimulator inputSimulator;
		[SerializeField] TrackingController trackingController;
		[SerializeField] ScreensManager screensManager;
		[SerializeField] PerformanceManager performanceManager;
		[SerializeField] Text toggleHandheldBtnTxt;
        [SerializeField] SpriteRenderer toggleHandheldBtnSpr;
        [SerializeField] Sprite toggleHandheld_Off;
        [SerializeField] Sprite toggleHandheld_On;

		static bool handheldEnabled;
		public static bool HandheldEnabled => handheldEnabled;

		public void ToggleHandheld()
		{
			handheldEnabled = !handheldEnabled;

            // Label and sprite show what the next press will do, so while the handheld is enabled
            // they offer turning it off.
            toggleHandheldBtnTxt.text = handheldEnabled ? "Toggle Handheld Off" : "Toggle Handheld On";
            toggleHandheldBtnSpr.sprite = handheldEnabled ? toggleHandheld_Off : toggleHandheld_On;

            handheldObject.SetActive(handheldEnabled);
			screensManager.OnHandheldToggled(handheldEnabled);	
			trackingController.HandheldToggled(handheldEnabled);
			performanceManager.HandheldEnabled(handheldEnabled);

			VhOscManager.HandheldToggled(handheldEnabled);

			// Raised last, after the serialized components and the OSC manager have been told.
			OnHandheldToggled?.Invoke(handheldEnabled);
        }

		/// <summary>
		/// The simulator is active only when the doInputSim setting is on and the mode is Virtual.
		/// For example, doInputSim true with Physical mode deactivates it.
		/// </summary>
		public void UpdateInputSimulatorActive()
		{
			bool intent = HandheldSettings.Settings.doInputSim;
			bool mode = InputModeHandler.ActiveInputMode == InputMode.Virtual;
			bool state = intent && mode;
            DebugUtilities.Log($"Setting Input Simulator active: {state}");
            inputSimulator.gameObject.SetActive(state);
        }
	}
}
