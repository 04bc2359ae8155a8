/*
 * Keeps the handheld's settings in one `SettingsData` object that is shown and edited through the
 * UI controls wired here, and saved as JSON to the save directory after each change. Startup runs
 * through `Initialize`, which resolves the save path, loads the file into the controls, refreshes
 * labels and then starts the input, visualizer and OSC subsystems in a fixed order. A loading flag
 * is cleared while the file is applied, so control events raised during loading neither save nor
 * rewrite the intro text. The class also drives the bindings menu: page switching, a confirmation
 * panel for actions that overwrite bindings, profile and preset loading, and relabelling of VR
 * controller button texts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;

namespace VH
{
	public class HandheldSettings : MonoBehaviour
	{
		/// <summary>
		/// Number of bindable inputs per VR controller input set; each of the four button arrays
		/// and the four text arrays is indexed from 0 to 15, so each serialized array must hold at
		/// least this many entries.
		/// </summary>
		public const int inputsPerVRCon = 16;
		public enum KeyboardTab
		{
			Mouse,
			Expanded
		}
		public enum BindingsPage
		{
			QuickPresets,
			KeyboardMouse,
			Gamepads
		}
		public enum BindingsMenuAction
		{
			None = -1,
			ResetBindings,
			LoadBindings,
			LoadPreset,
			TestGamepad,
			OpenSaveDir
		}
		/// <summary>
		/// Starts at 1 so the stored `fpsPreset` byte and the preset slider's values 1 to 5 map
		/// straight onto these members; 0 or anything above 5 matches none of them.
		/// </summary>
		private enum FPSPreset
		{
			Low = 1,
			Medium,
			High,
			Ultra,
			Infinite
		}


		[Space(10), Header("VR Controller Button Objects"), Space(10)]
		[SerializeField] private GameObject[] rightControllerButtons = new GameObject[inputsPerVRCon];
		[SerializeField] private GameObject[] leftControllerButtons = new GameObject[inputsPerVRCon];
		[SerializeField] private GameObject[] rightControllerAltButtons = new GameObject[inputsPerVRCon];
		[SerializeField] private GameObject[] leftControllerAltButtons = new GameObject[inputsPerVRCon];
		[Space(10), Header("GameObjects"), Space(10)]
		[SerializeField] private GameObject mainScreenOverlay;
		[SerializeField] private GameObject settingsMenuOverlay;
		[SerializeField] private GameObject Handler;
		[SerializeField] private GameObject tapSphereObj;
		[SerializeField] private GameObject quickStartObj;
		[SerializeField] private GameObject keyboardBindingsObj;
		[SerializeField] private GameObject gamepadBindingsObj;
		[SerializeField] private GameObject confirmActionObj;
		[SerializeField] private GameObject mouseTabObj;
		[SerializeField] private GameObject expandedTabObj;
		[SerializeField] private GameObject xboxLayoutObj;
		[SerializeField] private GameObject ds4LayoutObj;
		[Space(10), Header("Text Components"), Space(10)]
		[SerializeField] private Text profileNumText;
		[SerializeField] private Text inputPriorityNumTxt;
		[SerializeField] private Text fpsPresetTxt;
		[SerializeField] private Text stickMultiplierNumTxt;
		[SerializeField] private Text overlayResolutionScaleValTxt;
		[SerializeField] private Text overlayResolutionValTxt;
		[SerializeField] private Text modifierNumLabel1;
		[SerializeField] private Text modifierNumLabel2;
		[SerializeField] private Text mouseSpeedNumLabel;
		[SerializeField] private Text scrollSpeedNumLabel;
		[SerializeField] private Text scrollNumLabel;
		[SerializeField] private Text confirmActionTxt;
		[Space(10), Header("Slider Components"), Space(10)]
		[SerializeField] private Slider inputPrioritySlider;
		[SerializeField] private Slider stickMultiplierSlider;
		[SerializeField] private Slider fpsPresetSlider;
		[SerializeField] private Slider vrResolutionScaleSlider;
		[SerializeField] private Slider overlayResolutionScaleSlider;
		[SerializeField] private Slider modifierSlider;
		[SerializeField] private Slider mouseSpeedSlider;
		[SerializeField] private Slider scrollSpeedSlider;
		[SerializeField] private Slider scrollSlider;
		[Space(10), Header("Advanced Slider Components"), Space(10)]
		[SerializeField] private AdvancedSlider numOfTapsAS;
		[SerializeField] private AdvancedSlider tapTimeoutAS;
		[SerializeField] private AdvancedSlider enterSphereSizeAS;
		[SerializeField] private AdvancedSlider exitSphereSizeAS;
		[SerializeField] private AdvancedSlider volMasterAS;
		[SerializeField] private AdvancedSlider volAppLoadedAS;
		[SerializeField] private AdvancedSlider volControllerTapAS;
		[SerializeField] private AdvancedSlider volTapTimeoutAS;
		[SerializeField] private AdvancedSlider volHandheldEnableAS;
		[SerializeField] private AdvancedSlider volHandheldDisableAS;
		[Space(10), Header("Toggle Components"), Space(10)]
		[SerializeField] private Toggle tapControllersToggle;
		[SerializeField] private Toggle toggleOnTapExitToggle;
		[SerializeField] private Toggle inputActionTglToggle;
		[SerializeField] private Toggle fpsCounterToggle;
		[SerializeField] private Toggle blockInputsToggle;
		[SerializeField] private Toggle dashDetectionToggle;
		[SerializeField] private Toggle doInputSimToggle;
		[SerializeField] private Toggle doInputVisToggle;
		[SerializeField] private Toggle dontResetStatesToggle;
		[SerializeField] private Toggle resetAllStatesToggle;
		[SerializeField] private Toggle autoUpdateTypeToggle;
		[SerializeField] private Toggle xboxControllerToggle;
		[SerializeField] private Toggle ds4ControllerToggle;
		[SerializeField] private Toggle autoConnectVGToggle;
		[SerializeField] private Toggle disableGuideBtnToggle;
		[SerializeField] private Toggle dispTopWinTitleToggle;
		[SerializeField] private Toggle doVrResolutionScalingToggle;
		[SerializeField] private Toggle enableSfxToggle;
		[SerializeField] private Toggle altDesktopCaptureToggle;
		[SerializeField] private Toggle showNonAltTabWinToggle;
		[SerializeField] private Toggle showNoTitleWinToggle;
		[SerializeField] private Toggle showBackgroundWinToggle;
		[SerializeField] private Toggle autoRecaptureToggle;
		[SerializeField] private Toggle autoSaveScreensToggle;
		[Space(10), Header("Misc. Components"), Space(10)]
		[SerializeField] private Unity_Overlay mainScreenOverlayScript;
		[SerializeField] private Unity_Overlay topScreenOverlayScript;
		[SerializeField] private InputSimulator inputSim;
		[SerializeField] private FramerateController framerateController;
		[SerializeField] private InputVisualizer inputVisualizer;
		[SerializeField] private ChangeControllerType changeControllerType;
		[SerializeField] private ScreensManager screensManager;
		/// <summary>
		/// Filled from the button objects' child `Text` components by `InitVRConInputTxts`; they
		/// stay null until then, so `UpdateStrings` must not run earlier.
		/// </summary>
		private readonly Text[] rightControllerTexts = new Text[inputsPerVRCon];
		private readonly Text[] rightControllerAltTexts = new Text[inputsPerVRCon];
		private readonly Text[] leftControllerTexts = new Text[inputsPerVRCon];
		private readonly Text[] leftControllerAltTexts = new Text[inputsPerVRCon];
		private readonly SettingsData settingsData = new();
		/// <summary>
		/// False only while `LoadFromJson` applies saved values; `TrySave`, `UpdateIntroText` and
		/// the button relabelling in `SetGamepadLayout` return early or skip their work while it is
		/// false.
		/// </summary>
		private bool isNotLoading = true;
		/// <summary>
		/// Unscaled sizes that `UpdateOverlayResolutionTexts` multiplies by the overlay scale; only
		/// the displayed text uses them.
		/// </summary>
		private readonly Vector2 baseOverlayResolution = new(2080f, 1080f);
		private readonly Vector2 baseScreenResolution = new(1600f, 900f);
		/// <summary>
		/// A byte, so stepping the profile below 0 or above 255 wraps around.
		/// </summary>
		private byte profileNum = 0;
		/// <summary>
		/// Set by `QuickPreset` and read later by `LoadPreset`, once the confirmation step has
		/// passed.
		/// </summary>
		private string selectedPreset;
		private SimGamepadType gamepadLayout = SimGamepadType.Xbox360;
		private BindingsPage bindingsPage;
		private KeyboardTab keyboardTab;
		/// <summary>
		/// Remembers which action the confirmation panel is asking about, so `ConfirmAction` knows
		/// what to run when the user answers.
		/// </summary>
		private BindingsMenuAction confirmationAction = BindingsMenuAction.None;
		/// <summary>
		/// Display names for gamepad inputs under the Xbox layout; names missing from the table are
		/// shown unchanged.
		/// </summary>
		private readonly Dictionary<string, string> inputNames_x360 = new()
		{
			{ "A", "Xbox A" },
			{ "B", "Xbox B" },
			{ "X", "Xbox X" },
			{ "Y", "Xbox Y" },
			{ "RShoulder", "RB" },
			{ "LShoulder", "LB" },
			{ "Touchpad", "Unused\n(Tpad)" }
		};
		/// <summary>
		/// The same lookup for the DualShock 4 layout, which also renames Start, Back and Guide.
		/// </summary>
		private readonly Dictionary<string, string> inputNames_ds4 = new()
		{
			{ "A", "Cross" },
			{ "B", "Circle" },
			{ "X", "Square" },
			{ "Y", "Triangle" },
			{ "Start", "Options" },
			{ "Back", "Share" },
			{ "RShoulder", "R1" },
			{ "LShoulder", "L1" },
			{ "Guide", "PS" },
			{ "Touchpad", "Touch\npad" }
		};
		/// <summary>
		/// Cached on first access; the lookup includes inactive objects, so the instance is found
		/// even when its GameObject starts disabled.
		/// </summary>
		private static HandheldSettings instance_;
		public static HandheldSettings Instance
		{
			get
			{
				if (instance_ == null)
				{
					instance_ = FindAnyObjectByType<HandheldSettings>(FindObjectsInactive.Include);
				}
				return instance_;
			}
		}

		/// <summary>
		/// Action set passed to SteamVR's binding UI; stays 0 until `SetActionSetForBindingsUI`
		/// picks a known set.
		/// </summary>
		private ulong actionSetHandle = 0;


		public static void Initialize()
		{
			Instance.InitializeInstance();
		}

		/// <summary>
		/// The order matters: the save path has to exist before the log cleanup and the settings
		/// load, the load runs before labels and the framerate are refreshed so they show saved
		/// values, and the button texts are cached before any relabelling can reach
		/// `UpdateStrings`.
		/// </summary>
		private void InitializeInstance()
		{
			SavePath.GenerateSavePath();
			DebugUtilities.DeleteOldLogFile();
			ActionsManager.Instance.Initialize();
			LoadFromJson();
			UpdateSliderLabelNums();
			UpdateOverlayResolutionTexts();
			UpdateTargetFramerate();
			InitVRConInputTxts();
			DeviceManager.Instance.StartListener();
			OverlayIndicators.Initialize();
			inputSim.Initialize();
			inputVisualizer.Initialize();
			VhOscManager.InitializeOnAwake();
			InitializationFinished();
		}

		/// <summary>
		/// Takes the first `Text` under each button object; a button with no text child leaves null
		/// in its slot.
		/// </summary>
		private void InitVRConInputTxts()
		{
			for (int i = 0; i < inputsPerVRCon; i++)
			{
				rightControllerTexts[i] = rightControllerButtons[i].GetComponentInChildren<Text>();
				leftControllerTexts[i] = leftControllerButtons[i].GetComponentInChildren<Text>();
				rightControllerAltTexts[i] = rightControllerAltButtons[i].GetComponentInChildren<Text>();
				leftControllerAltTexts[i] = leftControllerAltButtons[i].GetComponentInChildren<Text>();
			}
		}

		/// <summary>
		/// Runs after every subsystem has started, so the intro text can read the loaded settings
		/// and the device state.
		/// </summary>
		private void InitializationFinished()
		{
			WelcomeMenuUI.SetIntroTextColor(Color.white);
			UpdateIntroText();
			SoundManager.Instance.PlaySoundEffect(SoundEffect.AppLoaded);
			DebugUtilities.Log("Finished initializing main handheld settings!");
		}

		/// <summary>
		/// Picks the first matching case: physical input mode, then controller tapping (skipped
		/// when the device is one-handed), then the input-action toggle, and otherwise a prompt to
		/// re-enable toggling. Returns at once while settings are loading.
		/// </summary>
		public void UpdateIntroText()
		{
			if (!isNotLoading) return;

			string toggleString, bindString;
			if (InputModeHandler.ActiveInputMode == InputMode.Physical)
			{
				PhysicalInputHelper.GetSelectStartNames(out var select, out var start);
				if (Settings.selectStartTogglesHandheld)
					toggleString = $"Press ({select}) + ({start}) on your gamepad to toggle the handheld!";
				else
					toggleString = $"\"({select}) + ({start}) toggles handheld\" has been disabled in Input/Output settings.";
			}
			else if (settingsData.tapControllers && !DeviceManager.Instance.IsOneHanded)
			{
				// A tap count outside 1 to 3 produces "Undefined" in the message.
				var taps = settingsData.numOfTaps switch
				{
					1 => "Single",
					2 => "Double",
					3 => "Tripple",
					_ => "Undefined"
				};
				toggleString = $"{taps} tap your controllers together to hide or show the handheld overlay!";
			}
			else if (settingsData.inputActionTgl)
			{
				// Checks the left hand first and falls back to the right hand only when the left
				// reports "None".
				var oculusController = DeviceManager.Instance.GetControllerTypeByRole(ETrackedControllerRole.LeftHand);
				if (oculusController == "None")
					oculusController = DeviceManager.Instance.GetControllerTypeByRole(ETrackedControllerRole.RightHand);

				oculusController = changeControllerType.ConvertControllerTypeString(oculusController);

				// The converted controller type picks the button name; types missing from this
				// table give "None", which becomes the no-supported-controller message.
				string button = oculusController switch
				{
					"Oculus" or "Index" or "WinMR(G2)" => "joystick",
					"Vive" or "WinMR(G1)" => "menu button",
					_ => "None"
				};
				toggleString = button == "None" ? "No supported VR controller connected!" : $@"Double press the {button} ({oculusController} default) with dashboard closed to hide or show the handheld overlay!";
			}
			else
				toggleString = "Go to General settings to re-enable handheld toggling!";

			bindString = InputModeHandler.ActiveInputMode == InputMode.Physical
				? "Go to the \"Bindings\" menu on the left to start setting up your inputs!"
				: "To switch to VR controller bindings, go to the \"Bindings\" menu on the left!";

			WelcomeMenuUI.SetIntroText(toggleString + "\n\n" + bindString);
		}

		public float TapTimeout => settingsData.tapTimeout;
		public byte NumOfTaps => settingsData.numOfTaps;
		public bool ToggleOnTapExit => settingsData.toggleOnTapExit;

		/// <summary>
		/// Stores the type and passes it on together with the current auto-connect setting; callers
		/// use 1 for Xbox and 2 for DualShock 4, the same values `LoadFromJson` checks.
		/// </summary>
		private void SetDefaultGamepad(int type)
		{
			settingsData.defaultGamepad = type;
			inputSim.DefaultGamepadTypeChanged(type, settingsData.autoConnectVG);
		}

		public int GetPriority()
		{
			return settingsData.inputPriority;
		}

		public int GetDefaultGamepad => settingsData.defaultGamepad;

		public bool DoAutoUpdateType => settingsData.autoUpdateType;

		public bool GetAutoConnectVG => settingsData.autoConnectVG;

		/// <summary>
		/// Presets 1 to 4 keep the framerate controller enabled at 20, 50, 95 or 165; Infinite
		/// turns it off. Any other stored value matches no case and leaves both the controller and
		/// the label as they were.
		/// </summary>
		public void UpdateTargetFramerate()
		{
			switch ((FPSPreset)settingsData.fpsPreset)
			{
				case FPSPreset.Low:
					framerateController.enabled = true;
					framerateController.SetTargetFramerate(20);
					fpsPresetTxt.text = "Low";
					break;

				case FPSPreset.Medium:
					framerateController.enabled = true;
					framerateController.SetTargetFramerate(50);
					fpsPresetTxt.text = "Medium";
					break;

				case FPSPreset.High:
					framerateController.enabled = true;
					framerateController.SetTargetFramerate(95);
					fpsPresetTxt.text = "High";
					break;

				case FPSPreset.Ultra:
					framerateController.enabled = true;
					framerateController.SetTargetFramerate(165);
					fpsPresetTxt.text = "Ultra";
					break;

				case FPSPreset.Infinite:
					framerateController.enabled = false;
					fpsPresetTxt.text = "Infinite";
					break;
			}
		}

		// Update displayed texts for the Overlay and estimated OpenVR screens' resolutions. The aspect ratio remains the same when scaled.
		private void UpdateOverlayResolutionTexts()
		{
			// Example: a scale of 0.5 shows "50.00%", an overlay of 1,040x540 and an estimated
			// screen of 800x450.
			float scale = settingsData.overlayResolutionScale;
			float percent = scale * 100;
			Vector2 overlayResolution = baseOverlayResolution * scale;
			string overlayResString = string.Format("Overlay Resolution: {0:N0}x{1:N0}", overlayResolution.x, overlayResolution.y);

			Vector2 screenResolution = baseScreenResolution * scale;
			string screenResString = string.Format("Est. Screen Resolution: {0:N0}x{1:N0}", screenResolution.x, screenResolution.y);

			overlayResolutionScaleValTxt.text = $"{percent:N2}%";
			overlayResolutionValTxt.text = overlayResString + "\n" + screenResString;
		}

		public bool SfxEnabled => settingsData.enableSFX;

		/// <summary>
		/// Each effect's volume is multiplied by the master volume, e.g. a tap volume of 0.8 with
		/// master 0.5 gives 0.4; an unlisted effect gives 0.
		/// </summary>
		public float GetSoundVol(SoundEffect sound) => (sound switch
		{
			SoundEffect.AppLoaded => settingsData.volAppLoaded,
			SoundEffect.ControllerTap => settingsData.volControllerTap,
			SoundEffect.TapTimeout => settingsData.volTapTimeout,
			SoundEffect.HandheldEnable => settingsData.volHandheldEnable,
			SoundEffect.HandheldDisable => settingsData.volHandheldDisable,
			_ => 0,
		}) * settingsData.volMaster;

		/// <summary>
		/// Takes signed steps such as -1; the byte cast plus byte addition wraps, so stepping down
		/// from 0 gives 255. The new number is also sent as an OSC avatar parameter.
		/// </summary>
		public void ChangeSelectedProfile(int num)
		{
			profileNum += (byte)num;
			profileNumText.text = profileNum.ToString();
			VhOscAviParams.SetInt(VhOscAviParam.Bindings_Profile, profileNum);
		}

		public void SaveProfile()
		{
			inputSim.SaveToJson(profileNum, false);
		}

		/// <summary>
		/// Saves through `AutoSave` right after loading so the loaded profile carries over.
		/// </summary>
		public void LoadProfile()
		{
			inputSim.LoadFromJson(profileNum);
			inputSim.AutoSave();
		}

		/// <summary>
		/// Setting `value` on a Unity slider raises its change event, so listeners on these sliders
		/// run with the default values.
		/// </summary>
		public void ResetBindingsSliders()
		{
			modifierSlider.value = 1f;
			mouseSpeedSlider.value = 20f;
			scrollSpeedSlider.value = 5f;
			scrollSlider.value = 1f;
		}

		/// <summary>
		/// Builds the preset name from the chosen preset and the controller layout. "None", "Other"
		/// and "Mixed" layouts have no preset, so nothing is loaded. One-handed layouts collapse to
		/// "Oculus" for Oculus, Index and WinMR(G2) and to "Vive" otherwise, with a "_1H" suffix;
		/// e.g. preset P on a one-handed Index layout loads "P_Oculus_1H", and two-handed loads
		/// "P_Index".
		/// </summary>
		private void LoadPreset()
		{
			var layoutType = changeControllerType.GetShortTypeString();
			if (layoutType == "None" || layoutType == "Other" || layoutType == "Mixed") return;

			string presetName;
			// determine string type for one-hand settings if necessary
			if (changeControllerType.IsOneHandLayout)
			{
				var controllerType = layoutType == "Oculus" || layoutType == "Index" || layoutType == "WinMR(G2)"
					? "Oculus"
					: "Vive";

				layoutType = controllerType;
				presetName = $"{selectedPreset}_{layoutType}_1H";
			}
			else
			{
				presetName = $"{selectedPreset}_{layoutType}";
			}

			// load full preset
			inputSim.LoadPreset(presetName);
			inputSim.AutoSave();
		}

		/// <summary>
		/// `NoneOrDefault` resolves to the stored default gamepad, so the layout objects and
		/// visualizer always get a concrete type.
		/// </summary>
		public void SetGamepadLayout(int type)
		{
			var _type = (SimGamepadType)type;

			// If _type is "Default", use settingsData.defaultGamepad
			gamepadLayout = _type == SimGamepadType.NoneOrDefault
				? (SimGamepadType)settingsData.defaultGamepad
				: _type;

			inputVisualizer.SetGamepadType((int)gamepadLayout);

			// When controller is selected, hide bindButtons on other one
			xboxLayoutObj.SetActive(gamepadLayout == SimGamepadType.Xbox360);
			ds4LayoutObj.SetActive(gamepadLayout == SimGamepadType.DualShock4);

			// update button text to new button names
			if (isNotLoading)
				for (byte i = 0; i < rightControllerTexts.Length; i++)
				{
					UpdateControllerButtonTexts(inputSim.GetBindedButtonName(i, 1, true), i, 1);
					UpdateControllerButtonTexts(inputSim.GetBindedButtonName(i, 2, true), i, 2);
					UpdateControllerButtonTexts(inputSim.GetBindedButtonName(i, 3, true), i, 3);
					UpdateControllerButtonTexts(inputSim.GetBindedButtonName(i, 4, true), i, 4);
				}
		}

		public byte GetGamepadType() => (byte)gamepadLayout;

		/// <summary>
		/// Shows only the chosen page, always hides the confirmation panel, and saves the bindings
		/// on every page switch.
		/// </summary>
		public void SetBindingsPage(BindingsPage page)
		{
			bindingsPage = page;

			quickStartObj.SetActive(bindingsPage == BindingsPage.QuickPresets);
			keyboardBindingsObj.SetActive(bindingsPage == BindingsPage.KeyboardMouse);
			gamepadBindingsObj.SetActive(bindingsPage == BindingsPage.Gamepads);
			confirmActionObj.SetActive(false);
			inputSim.AutoSave();
		}

		public void SetBindingsPage(int pageId) => SetBindingsPage((BindingsPage)pageId);
		public int GetBindingsPage => (int)bindingsPage;

		public void SetKeyboardTab(KeyboardTab tab)
		{
			keyboardTab = tab;

			mouseTabObj.SetActive(keyboardTab == KeyboardTab.Mouse);
			expandedTabObj.SetActive(keyboardTab == KeyboardTab.Expanded);
			inputSim.AutoSave();
		}

		public void SetKeyboardTab(int tabId) => SetKeyboardTab((KeyboardTab)tabId);
		public int GetKeyboardTab => (int)keyboardTab;

		/// <summary>
		/// When there are no bindings to lose, the action runs at once without showing the panel.
		/// Otherwise all pages are hidden and the panel shows a message for the action; an id with
		/// no message shows "Error".
		/// </summary>
		public void AskBindingsMenuAction(BindingsMenuAction action)
		{
			confirmationAction = action;

			// if there are already no bindings, don't ask for confirmation
			if (inputSim.CheckForEmptyBindings())
			{
				ConfirmAction(true);
				return;
			}

			quickStartObj.SetActive(false);
			keyboardBindingsObj.SetActive(false);
			gamepadBindingsObj.SetActive(false);
			confirmActionObj.SetActive(true);

			confirmActionTxt.text = confirmationAction switch
			{
				BindingsMenuAction.ResetBindings => "Are you sure you want to reset your current bindings?\nUnsaved bindings will be lost!",
				BindingsMenuAction.LoadBindings => "Are you sure you want you want to load these bindings?\nCurrent bindings will be overwritten!",
				BindingsMenuAction.LoadPreset => "Are you sure you want you want to load this preset?\nCurrent bindings will be overwritten!",
				BindingsMenuAction.TestGamepad => "This will open the \"Game Controllers\" settings window on your desktop.\n" +
					"This built-in Windows utility is for testing compatibility with games that use DirectInput. Click the \"Properties\" button on the \"Game Controllers\" window to begin testing.",
				BindingsMenuAction.OpenSaveDir => "Open the Bindings save directory?\nThis will open an Explorer window on your desktop.",
				_ => "Error"
			};
		}

		public void AskBindingsMenuAction(int actionId) => AskBindingsMenuAction((BindingsMenuAction)actionId);

		/// <summary>
		/// Declining returns to the current page. On confirm, reset goes back to the preset page,
		/// while the other actions stay on the current page. `SetBindingsPage` hides the panel and
		/// saves the bindings. `None` matches no case, so nothing runs.
		/// </summary>
		public void ConfirmAction(bool confirm)
		{
			if (!confirm)
			{
				SetBindingsPage(bindingsPage);
				return;
			}

			switch (confirmationAction)
			{
				case BindingsMenuAction.ResetBindings:
					inputSim.ResetBindings();
					SetBindingsPage(BindingsPage.QuickPresets);
					break;

				case BindingsMenuAction.LoadBindings:
					inputSim.LoadFromJson(profileNum);
					inputSim.AutoSave();
					SetBindingsPage(bindingsPage);
					break;

				case BindingsMenuAction.LoadPreset:
					LoadPreset();
					SetBindingsPage(bindingsPage);
					break;

				case BindingsMenuAction.TestGamepad:
					Process.Start("joy.cpl");
					SetBindingsPage(bindingsPage);
					break;

				// Opening the folder can throw if the directory or shell handler is unavailable;
				// the error is logged and the menu is still restored.
				case BindingsMenuAction.OpenSaveDir:
					try
					{
						Process.Start(SavePath.Path + "/Bindings/");
					}
					catch (Exception e)
					{
						DebugUtilities.Log("Failed to open save directory: " + e.Message);
					}

					SetBindingsPage(bindingsPage);
					break;
			}
		}

		public void OpenOscDir()
		{
			try
			{
				Process.Start(SavePath.Path + "/OSC/");
			}
			catch (Exception e)
			{
				DebugUtilities.Log("Failed to open OSC directory: " + e.Message);
			}
		}

		/// <summary>
		/// Only records the choice; `LoadPreset` runs through the confirmation flow.
		/// </summary>
		public void QuickPreset(string preset)
		{
			selectedPreset = preset;
			AskBindingsMenuAction(BindingsMenuAction.LoadPreset);
		}

		/// <summary>
		/// Each setter below stores the flag, applies it to the subsystem and saves; while loading,
		/// the save step returns early.
		/// </summary>
		public void SetAltDesktopCapture(bool isOn)
		{
			DebugUtilities.Log($"Setting alt desktop capture mode: {isOn}");
			settingsData.altDesktopCapture = isOn;
			screensManager.SetAltDesktopCapture(isOn);
			TrySave();
		}

		public void SetShowNonAltTabWin(bool isOn)
		{
			DebugUtilities.Log($"Setting show non-alt-tab windows to: {isOn}");
			settingsData.showNonAltTabWin = isOn;
			UwcWindowList.SetShowNonAltTabWin(isOn);
			TrySave();
		}

		public void SetShowNoTitleWin(bool isOn)
		{
			DebugUtilities.Log($"Setting show windows with no title to: {isOn}");
			settingsData.showNoTitleWin = isOn;
			UwcWindowList.SetShowNoTitleWin(isOn);
			TrySave();
		}

		public void SetShowBackgroundWin(bool isOn)
		{
			DebugUtilities.Log($"Setting show background windows to: {isOn}");
			settingsData.showBackgroundWin = isOn;
			UwcWindowList.SetShowBackgroundWin(isOn);
			TrySave();
		}

		public void SetAutoRecapture(bool isOn)
		{
			DebugUtilities.Log($"Setting auto-recapture to: {isOn}");
			settingsData.autoRecapture = isOn;
			screensManager.SetDoAutoRecapture(isOn);
			TrySave();
		}

		public void SetAutoSaveScreens(bool isOn)
		{
			DebugUtilities.Log($"Setting auto-save/load screens data to: {isOn}");
			settingsData.autoSaveScreens = isOn;
			screensManager.SetDoAutoSave(isOn);
			TrySave();
		}

		/// <summary>
		/// Outside play mode this only logs. Otherwise user performance settings are restored
		/// before the overlay objects are destroyed and the simulated controllers are removed, then
		/// the app quits.
		/// </summary>
		public void QuitApplication()
		{
			if (!Application.isPlaying)
			{
				DebugUtilities.Log("Error: Tried to quit application while not in play mode!");
				return;
			}

			PerformanceManager.Instance.RestoreUserSettings();
			DestroyImmediate(mainScreenOverlay);
			DestroyImmediate(settingsMenuOverlay);
			DestroyImmediate(Handler);
			inputSim.KillControllers();
			Application.Quit();
		}

		/// <summary>
		/// Labels are formatted from the sliders' current values, so this must run after the
		/// sliders are set; the scroll label uses the singular only for exactly 1.
		/// </summary>
		public void UpdateSliderLabelNums()
		{
			inputPriorityNumTxt.text = inputPrioritySlider.value.ToString("N");
			stickMultiplierNumTxt.text = stickMultiplierSlider.value.ToString("N2");
			modifierNumLabel1.text = modifierNumLabel2.text = modifierSlider.value.ToString("N2");
			mouseSpeedNumLabel.text = mouseSpeedSlider.value.ToString("N0");
			scrollSpeedNumLabel.text = scrollSpeedSlider.value.ToString("N0");
			scrollNumLabel.text = scrollSlider.value == 1 ? "1 Click" : $"{scrollSlider.value:N0} Clicks";
		}

		/// <summary>
		/// Only gamepad-type bindings are renamed for the active layout; other binding names pass
		/// through as given.
		/// </summary>
		public void UpdateControllerButtonTexts(string simInputName, byte vrConInputId, byte vrConInputSet)
		{
			if (inputSim.GetButtonType(vrConInputId, vrConInputSet) == (byte)SimInputType.Gamepad) ConvertGamepadInputName(ref simInputName);

			UpdateStrings(vrConInputId, vrConInputSet, simInputName);
		}

		private void ConvertGamepadInputName(ref string inputName)
		{
			// Example: "Start" stays "Start" under Xbox but becomes "Options" under DualShock 4.
			var dict = gamepadLayout == SimGamepadType.DualShock4 ? inputNames_ds4 : inputNames_x360;

			if (dict.TryGetValue(inputName, out var value)) inputName = value;
		}

		private void UpdateStrings(byte id, byte controller, string newTextString)
		{
			// `byte.MaxValue` marks an empty input slot, so no text is touched for it.
			if (id == byte.MaxValue) return; // don't update for empty indice!

			// Set 1 is right, 2 left, 3 right alt; any other set number falls through to left alt.
			var textComponent = controller switch
			{
				1 => rightControllerTexts[id],
				2 => leftControllerTexts[id],
				3 => rightControllerAltTexts[id],
				_ => leftControllerAltTexts[id],
			};

			textComponent.text = newTextString;
			textComponent.lineSpacing = 0.66f;
		}

		public static SettingsData Settings => Instance.settingsData;

		/// <summary>
		/// Reads the current state of the named control into the settings, applies any side effect,
		/// then saves. An unknown name is logged and returns before saving.
		/// </summary>
		public void ChangeSetting(string name)
		{
			DebugUtilities.Log("Changing setting: " + name);
			switch (name)
			{
				case "tapControllers":
					settingsData.tapControllers = tapControllersToggle.isOn;
					tapSphereObj.SetActive(settingsData.tapControllers);
					UpdateIntroText();
					break;
				case "inputActionTgl":
					settingsData.inputActionTgl = inputActionTglToggle.isOn;
					ActionsManager.Instance.SetInputActionTgl(settingsData.inputActionTgl);
					UpdateIntroText();
					break;
				case "toggleOnTapExit":
					settingsData.toggleOnTapExit = toggleOnTapExitToggle.isOn;
					break;
				case "fpsPreset":
					// The slider value is truncated to a byte, which must be 1 to 5 for
					// `UpdateTargetFramerate` to act.
					settingsData.fpsPreset = (byte)fpsPresetSlider.value;
					UpdateTargetFramerate();
					break;
				case "fpsCounter":
					settingsData.fpsCounter = fpsCounterToggle.isOn;
					break;
				case "blockInputs":
					settingsData.blockInputs = blockInputsToggle.isOn;
					break;
				case "dashDetection":
					settingsData.dashDetection = dashDetectionToggle.isOn;
					break;
				case "doInputSim":
					settingsData.doInputSim = doInputSimToggle.isOn;
					inputVisualizer.DoInputSimToggled(settingsData.doInputSim);
					HandheldManager.Instance.UpdateInputSimulatorActive();
					break;
				case "doInputVis":
					settingsData.doInputVis = doInputVisToggle.isOn;
					break;
				case "dontResetStates":
					settingsData.dontResetStates = dontResetStatesToggle.isOn;
					break;
				case "resetAllStates":
					settingsData.resetAllStates = resetAllStatesToggle.isOn;
					break;
				case "inputPriority":
					settingsData.inputPriority = (int)inputPrioritySlider.value;
					inputPriorityNumTxt.text = settingsData.inputPriority.ToString();
					break;
				case "stickMultiplier":
					settingsData.stickMultiplier = stickMultiplierSlider.value;
					stickMultiplierNumTxt.text = settingsData.stickMultiplier.ToString("N2");
					inputSim.SetAnalogStickMultiplier(settingsData.stickMultiplier);
					break;
				case "autoUpdateType":
					settingsData.autoUpdateType = autoUpdateTypeToggle.isOn;
					break;
				case "disableGuideBtn":
					settingsData.disableGuideBtn = disableGuideBtnToggle.isOn;
					inputSim.SetDisableGuideBtn(settingsData.disableGuideBtn);
					break;
				case "dispTopWinTitle":
					settingsData.dispTopWinTitle = dispTopWinTitleToggle.isOn;
					inputVisualizer.SetDispTopWinTitle(settingsData.dispTopWinTitle);
					break;
				case "doVrResolutionScaling":
					settingsData.doVrResolutionScaling = doVrResolutionScalingToggle.isOn;
					PerformanceManager.Instance.SetDoVrResolutionScaling(settingsData.doVrResolutionScaling);
					break;
				case "vrResolutionScale":
					settingsData.vrResolutionScale = vrResolutionScaleSlider.value;
					PerformanceManager.Instance.ChangeVrResolutionScale(settingsData.vrResolutionScale);
					break;
				case "overlayResolutionScale":
					settingsData.overlayResolutionScale = overlayResolutionScaleSlider.value;
					mainScreenOverlayScript.SetOverlayResolutionScale(settingsData.overlayResolutionScale);
					topScreenOverlayScript.SetOverlayResolutionScale(settingsData.overlayResolutionScale);
					UpdateOverlayResolutionTexts();
					break;
				case "enableSFX":
					settingsData.enableSFX = enableSfxToggle.isOn;
					SoundManager.Instance.SetSfxEnabled(settingsData.enableSFX);
					break;
				case "autoConnectVG":
					settingsData.autoConnectVG = autoConnectVGToggle.isOn;
					break;
				// 1 and 2 match the values `LoadFromJson` compares `defaultGamepad` against when
				// restoring the gamepad toggles.
				case "defaultXbox":
					SetDefaultGamepad(1);
					break;
				case "defaultDs4":
					SetDefaultGamepad(2);
					break;
				default:
					DebugUtilities.Log("No setting by the name of " + name);
					return;
			}
			TrySave();
		}

		/// <summary>
		/// Unlike `ChangeSetting`, the value comes with the call instead of being read from a
		/// control. A null or empty name is ignored without logging; an unknown name logs and skips
		/// the save.
		/// </summary>
		public void SliderValueChanged(string name, float value)
		{
			if (string.IsNullOrEmpty(name)) return;
			DebugUtilities.Log($"Slider '{name}' value changed to '{value}'");
			switch (name)
			{
				case "numOfTaps":
					// Truncates toward zero, e.g. 2.7 stores 2.
					settingsData.numOfTaps = (byte)value;
					UpdateIntroText();
					break;
				case "tapTimeout":
					settingsData.tapTimeout = value;
					break;
				case "tapColSize":
					settingsData.tapColSize = value;
					TapControllers.Instance.SetEnterSphereSize(value);
					break;
				case "exitSphereSize":
					settingsData.exitSphereSize = value;
					TapControllers.Instance.SetExitSphereSize(value);
					break;
				case "desktopWinScale":
					settingsData.desktopWinScale = value;
					VH_System.SetWindowScale(value);
					break;
				case "volMaster":
					settingsData.volMaster = value;
					break;
				case "volAppLoaded":
					settingsData.volAppLoaded = value;
					break;
				case "volControllerTap":
					settingsData.volControllerTap = value;
					break;
				case "volTapTimeout":
					settingsData.volTapTimeout = value;
					break;
				case "volHandheldEnable":
					settingsData.volHandheldEnable = value;
					break;
				case "volHandheldDisable":
					settingsData.volHandheldDisable = value;
					break;
				default:
					DebugUtilities.Log("Error: No valid slider setting with the name '" + name + "'");
					return;
			}
			TrySave();
		}
		/// <summary>
		/// Stores flags that have no direct control here; only `selectStartTogglesHandheld`
		/// refreshes the intro text, since it changes the physical-mode message.
		/// </summary>
		public void ChangeSettingBool(string settingName, bool value)
		{
			switch (settingName)
			{
				case "moreTapOptions":
					settingsData.moreTapOptions = value;
					break;
				case "autoMinWindow":
					settingsData.autoMinWindow = value;
					break;
				case "minimizeToTray":
					settingsData.minimizeToTray = value;
					break;
				case "autoDetectPhysicalGamepad":
					settingsData.autoDetectPhysicalGamepad = value;
					break;
				case "selectStartTogglesHandheld":
					settingsData.selectStartTogglesHandheld = value;
					UpdateIntroText();
					break;
				case "advPerfSettings":
					settingsData.advPerfSettings = value;
					break;
				case "oscEnabled":
					settingsData.oscEnabled = value;
					break;
				case "oscChatboxEnabled":
					settingsData.oscChatboxEnabled = value;
					break;
				default:
					DebugUtilities.Log("Invalid setting '" + settingName + "'");
					return;
			}
			DebugUtilities.Log($"Set the value of '{settingName}' to '{value}'");
			TrySave();
		}

		public void ChangeSettingInt(string settingName, int value)
		{
			switch (settingName)
			{
				case "oscChatMsg":
					settingsData.oscChatMsg = value;
					break;
				case "oscGetTitleFrom":
					settingsData.oscGetTitleFrom = value;
					break;
				case "oscUpdMsgWhen":
					settingsData.oscUpdMsgWhen = value;
					break;
				default:
					DebugUtilities.Log("Invalid setting '" + settingName + "'");
					return;
			}
			DebugUtilities.Log($"Set the value of '{settingName}' to '{value}'");
			TrySave();
		}

		/// <summary>
		/// Returns `int.MinValue` for unknown names, so callers can tell it apart from a stored
		/// value.
		/// </summary>
		public int GetSettingInt(string settingName)
		{
			switch (settingName)
			{
				case "oscChatMsg":
					return settingsData.oscChatMsg;
				case "oscGetTitleFrom":
					return settingsData.oscGetTitleFrom;
				case "oscUpdMsgWhen":
					return settingsData.oscUpdMsgWhen;
				default:
					DebugUtilities.Log("Invalid setting '" + settingName + "'");
					return int.MinValue;
			}
		}

		/// <summary>
		/// Does nothing while loading, so values applied from the file are not written back midway.
		/// Creates the directory if missing, then writes a fixed one-line comment header followed
		/// by pretty-printed JSON. Failures are logged, not thrown.
		/// </summary>
		private void TrySave()
		{
			if (!isNotLoading) return;
			try
			{
				if (!Directory.Exists(SavePath.Path))
				{
					DebugUtilities.Log("Save directory does not exist. Creating it...");
					Directory.CreateDirectory(SavePath.Path);
				}
				FileSystem.WriteAllText(SavePath.Path + "HandheldSettings.o3o", $"// AppData Sucks!!! ~ZendaNor <3\n{JsonUtility.ToJson(settingsData, true)}");
				DebugUtilities.Log("Handheld Settings Saved!");
			}
			catch (Exception e)
			{
				DebugUtilities.Log("Failed to save Handheld Settings: " + e.Message);
			}
		}

		/// <summary>
		/// Clears the loading flag first so control events raised while applying values do not
		/// save. With no file, the defaults are saved to create one. With a read or parse failure,
		/// the defaults are kept. With a good file, each control is set from the file, and its
		/// change handlers carry the values into the settings.
		/// </summary>
		private void LoadFromJson()
		{
			isNotLoading = false;
			var path = SavePath.Path + "HandheldSettings.o3o";
			SettingsData data;
			try
			{
				if (!Directory.Exists(SavePath.Path) || !FileSystem.Exists(path))
				{
					// The General settings toggles get their listeners and defaults here too.
					GeneralSettingsUI.LoadSettings(settingsData);
					isNotLoading = true;
					DebugUtilities.Log("Handheld Settings file does not yet exist. Creating it...");
					TrySave();
					return;
				}
				// skip past the header line
				data = JsonUtility.FromJson<SettingsData>(FileSystem.ReadAllText(path)[32..]);
			}
			catch (Exception e)
			{
				DebugUtilities.Log("Failed to load Handheld Settings: " + e.Message);
				// On a read or parse failure the current in-memory defaults are kept and the flag
				// is restored so later changes still save; the broken file is overwritten on the
				// next save. The General settings toggles get their listeners here too.
				GeneralSettingsUI.LoadSettings(settingsData);
				isNotLoading = true;
				return;
			}

			// Input/Output settings
			tapControllersToggle.isOn = data.tapControllers;
			inputActionTglToggle.isOn = data.inputActionTgl;
			numOfTapsAS.SetSliderValue(data.numOfTaps);
			tapTimeoutAS.SetSliderValue(data.tapTimeout);
			enterSphereSizeAS.SetSliderValue(data.tapColSize);
			exitSphereSizeAS.SetSliderValue(data.exitSphereSize);
			toggleOnTapExitToggle.isOn = data.toggleOnTapExit;

			// Handheld settings
			GeneralSettingsUI.LoadSettings(data);

			// Bindings settings
			blockInputsToggle.isOn = data.blockInputs;
			dashDetectionToggle.isOn = data.dashDetection;
			doInputSimToggle.isOn = data.doInputSim;
			doInputVisToggle.isOn = data.doInputVis;
			dontResetStatesToggle.isOn = data.dontResetStates;
			resetAllStatesToggle.isOn = data.resetAllStates;
			inputPrioritySlider.value = data.inputPriority;
			stickMultiplierSlider.value = data.stickMultiplier;
			autoUpdateTypeToggle.isOn = data.autoUpdateType;
			autoConnectVGToggle.isOn = data.autoConnectVG;
			xboxControllerToggle.isOn = data.defaultGamepad == 1;
			ds4ControllerToggle.isOn = data.defaultGamepad == 2;
			disableGuideBtnToggle.isOn = data.disableGuideBtn;
			dispTopWinTitleToggle.isOn = data.dispTopWinTitle;

			// Performance settings
			PerformanceSettingsUI.Instance.LoadSettings(data);
			fpsPresetSlider.value = data.fpsPreset;
			fpsCounterToggle.isOn = data.fpsCounter;
			doVrResolutionScalingToggle.isOn = data.doVrResolutionScaling;
			vrResolutionScaleSlider.value = data.vrResolutionScale;
			overlayResolutionScaleSlider.value = data.overlayResolutionScale;

			// Sound settings
			enableSfxToggle.isOn = data.enableSFX;
			volMasterAS.SetSliderValue(data.volMaster);
			volAppLoadedAS.SetSliderValue(data.volAppLoaded);
			volControllerTapAS.SetSliderValue(data.volControllerTap);
			volTapTimeoutAS.SetSliderValue(data.volTapTimeout);
			volHandheldEnableAS.SetSliderValue(data.volHandheldEnable);
			volHandheldDisableAS.SetSliderValue(data.volHandheldDisable);

			// Screens settings
			SetAltDesktopCapture(data.altDesktopCapture);
			altDesktopCaptureToggle.SetIsOnWithoutNotify(data.altDesktopCapture);
			showNonAltTabWinToggle.isOn = data.showNonAltTabWin;
			showNoTitleWinToggle.isOn = data.showNoTitleWin;
			showBackgroundWinToggle.isOn = data.showBackgroundWin;
			autoRecaptureToggle.isOn = data.autoRecapture;
			autoSaveScreensToggle.isOn = data.autoSaveScreens;

			// OSC settings
			settingsData.oscEnabled = data.oscEnabled;
			settingsData.oscChatboxEnabled = data.oscChatboxEnabled;
			settingsData.oscChatMsg = data.oscChatMsg;
			settingsData.oscGetTitleFrom = data.oscGetTitleFrom;
			settingsData.oscUpdMsgWhen = data.oscUpdMsgWhen;

			DebugUtilities.Log("Handheld Settings Loaded!");
			// Restored last so saving and intro-text updates work again only after every value is
			// in place.
			isNotLoading = true;
		}

		public string GetSavePath() => SavePath.Path;

		/// <summary>
		/// Unknown names leave the previous handle unchanged.
		/// </summary>
		public void SetActionSetForBindingsUI(string actionSetName)
		{
			switch (actionSetName)
			{
				case "default":
					actionSetHandle = SteamVR_Actions._default.handle;
					break;
				case "actions":
					actionSetHandle = SteamVR_Actions.actions.handle;
					break;
			}
		}

		/// <summary>
		/// Opens SteamVR's binding UI for the right-hand input source and the selected action set.
		/// The final flag is false when the click came from the dashboard overlay, and true
		/// otherwise.
		/// </summary>
		public void SteamVRBindingsUI()
		{
			ulong inputSource = 0;
			OpenVR.Input.GetInputSourceHandle("/user/hand/right", ref inputSource);
			var dashRequest = !VRDashboardHelper.IsClickingDashboardOverlay;

			OpenVR.Input.OpenBindingUI("/client_info/app_key", actionSetHandle, inputSource, dashRequest);
		}
	}
}
