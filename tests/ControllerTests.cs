/*
 * Simulates controllers, gamepads and the dashboard through VRRuntime and Unity's Input, steps the
 * engine, then reads private UI and tracking state to check how the app reacts. The first test
 * follows handedness, tracker mode and layout panels as controllers come and go. The second checks
 * the default action set's priority while the handheld is shown. The third checks the switch
 * between virtual and physical input mode driven by the joystick name.
 */
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;
using Xunit;

namespace VH.Tests
{
	public class ControllerTests
	{
		[Fact]
		public void ConnectAndDisconnectSetHandednessTrackerLayoutPresetsAndReportGamepadAddOn()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Advance(1.5f);
				// Txt, Shown and Tracker fetch the fields through TestUtil.Get on each call, so
				// every assertion sees the values after the latest step.
				var types = Object.FindAnyObjectByType<ChangeControllerType>();
				string Txt(string f) => TestUtil.Get<Text>(types, f).text;
				bool Shown(string f) => TestUtil.Get<GameObject>(types, f).activeSelf;
				TrackerMode Tracker() => TestUtil.Get<TrackerMode>(TrackingController.Instance, "activeTrackerMode");

				Assert.Equal(Handedness.Both, DeviceManager.Instance.UserHandedness);
				Assert.Equal(TrackerMode.BothHands, Tracker());
				Assert.Equal("Index Layout", Txt("layoutLabel"));
				Assert.Equal("X/B Button Swap", Txt("gamepad2Txt"));
				Assert.True(Shown("indexLayoutL") && Shown("indexLayoutR") && Shown("quickPresetsObj"));

				// Device 2 is the right hand. One frame after it goes, the app treats the user as
				// left-handed, tracks that hand only and changes the second preset's text.
				VRRuntime.DisconnectDevice(2);
				Engine.Step();
				Assert.Equal(Handedness.Left, DeviceManager.Instance.UserHandedness);
				Assert.Equal(TrackerMode.LeftHandOnly, Tracker());
				Assert.Equal("Index Left Layout", Txt("layoutLabel"));
				Assert.Equal("FPS Game", Txt("gamepad2Txt"));
				Assert.False(Shown("indexLayoutR"));

				// Connects are followed by 1.5 s rather than one frame before checking. With two
				// different controller kinds the layout counts as mixed, so the presets panel is
				// hidden behind a message and the right-hand panel for the new kind appears.
				VRRuntime.ConnectDevice(ETrackedDeviceClass.Controller, ETrackedControllerRole.RightHand, "oculus_touch");
				Engine.Advance(1.5f);
				Assert.Equal(TrackerMode.BothHands, Tracker());
				Assert.Equal("Index+Oculus Layout", Txt("layoutLabel"));
				Assert.Equal("No presets available for mixed controller layouts", Txt("selectPresetTxt"));
				Assert.False(Shown("quickPresetsObj"));
				Assert.True(Shown("oculusLayoutR") && Shown("TRNotAvailableLbl"));

				// A gamepad joins with no hand role. It raises an issue naming the add-on and
				// leaves handedness at Both, so it does not count as a hand.
				VRRuntime.ConnectDevice(ETrackedDeviceClass.Controller, ETrackedControllerRole.Invalid, "gamepad");
				Engine.Step();
				Assert.True(System.Array.Exists(IssueResolver.Instance.GetComponentsInChildren<IssueResolverItem>(), i => i.messageText.text.Contains("\"Gamepad Support\" Add-On")));
				Assert.Equal(Handedness.Both, DeviceManager.Instance.UserHandedness);

				// The HP layout has no menu button, on either hand.
				VRRuntime.DisconnectDevice(1);
				VRRuntime.ConnectDevice(ETrackedDeviceClass.Controller, ETrackedControllerRole.LeftHand, "hpmotioncontroller");
				Engine.Advance(1.5f);
				Assert.True(Shown("winmrG2LayoutL") && !Shown("menuButtonL"));
			});
		}

		[Fact]
		public void DefaultSetTakesThePriorityWhileTheHandheldIsShownAndPausesForTheDashboard()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Step();
				var set = SteamVR_Actions._default;
				// The default set starts at priority 0 and rises only while the handheld is shown
				// with blocking on.
				Assert.Equal(0, set.ReadRawSetPriority(SteamVR_Input_Sources.Any));

				HandheldManager.Instance.ToggleHandheld();
				Engine.Step();
				Assert.Equal(30000000, set.ReadRawSetPriority(SteamVR_Input_Sources.Any));

				// A non-null DashboardOverlay pauses input: the default set drops to priority 0
				// and the actions set is deactivated. Both come back once the overlay is null
				// again.
				VRRuntime.DashboardOverlay = "";
				Engine.Step();
				Assert.Equal(0, set.ReadRawSetPriority(SteamVR_Input_Sources.Any));
				Assert.False(SteamVR_Actions.actions.IsActive());

				VRRuntime.DashboardOverlay = null;
				Engine.Step();
				Assert.Equal(30000000, set.ReadRawSetPriority(SteamVR_Input_Sources.Any));
				Assert.True(SteamVR_Actions.actions.IsActive());

				HandheldManager.Instance.ToggleHandheld();
				Assert.Equal(0, set.ReadRawSetPriority(SteamVR_Input_Sources.Any));

				// With blocking turned off in the settings, showing the handheld blocks nothing.
				var blockInputs = TestUtil.Get<Toggle>(HandheldSettings.Instance, "blockInputsToggle");
				blockInputs.isOn = false;
				HandheldManager.Instance.ToggleHandheld();
				Assert.Equal(0, set.ReadRawSetPriority(SteamVR_Input_Sources.Any));
				// Turned on and off while the handheld is shown, blocking follows at once.
				blockInputs.isOn = true;
				Assert.Equal(30000000, set.ReadRawSetPriority(SteamVR_Input_Sources.Any));
				blockInputs.isOn = false;
				Assert.Equal(0, set.ReadRawSetPriority(SteamVR_Input_Sources.Any));
			});
		}

		[Fact]
		public void PhysicalGamepadSwitchesToPhysicalModeWhenAutoDetectIsOnAndTheButtonReturnsToVirtual()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Step();
				var general = GeneralSettingsUI.Instance;
				var autoDetect = TestUtil.Get<Toggle>(general, "autoDetectPhysicalGamepadTgl");
				string Intro() => TestUtil.Get<Text>(WelcomeMenuUI.Instance, "introductionText").text;
				string SelectStart() => TestUtil.Get<Text>(general, "selectStartTogglesHandheldLabel").text;
				var changer = Object.FindAnyObjectByType<InputVisualizers.InputVisualizerChanger>();
				ZendaNor.InputVisualizer.PhysicalGamepadVisualizer Visualizer() => TestUtil.Get<ZendaNor.InputVisualizer.PhysicalGamepadVisualizer>(changer, "_gamepadVisualizer");

				// With auto-detect off, a named joystick leaves the mode Virtual. Turning the
				// toggle on is enough for the next frame to switch to Physical, without the pad
				// reconnecting.
				autoDetect.isOn = false;
				Input.SetJoystickName(0, "Xbox Wireless Controller");
				Engine.Step();
				Assert.Equal(InputMode.Virtual, InputModeHandler.ActiveInputMode);

				autoDetect.isOn = true;
				Engine.Step();
				Assert.Equal(InputMode.Physical, InputModeHandler.ActiveInputMode);
				Assert.StartsWith("Press (Back/View) + (Start/Menu) on your gamepad", Intro());
				Assert.Equal("(Back/View) + (Start/Menu) toggles handheld", SelectStart());
				// Assert.True and Assert.False on a Unity object go through its bool conversion,
				// which tests whether it still exists. So these checks show the visualizer was
				// created here and destroyed later.
				Assert.True(Visualizer());
				Assert.Equal(ZendaNor.PhysicalInput.GamepadStyle.Xbox, TestUtil.Get<ZendaNor.PhysicalInput.GamepadStyle>(Visualizer(), "style"));
				Assert.False(TestUtil.Get<GameObject>(changer, "VRInputVisuals").activeSelf);
				// A press on the pad shows on its visualizer, in the Xbox art.
				Input.SetKey(KeyCode.JoystickButton0, true);
				Engine.Step();
				Assert.True(TestUtil.Get<GameObject[]>(Visualizer(), "styleVisuals")[(int)ZendaNor.PhysicalInput.GamepadStyle.Xbox].activeSelf);
				Assert.Equal(ZanyCat.InputVisualizer.InputVisualColorHandler.Colors.ButtonDownColor, TestUtil.Get<Image[]>(Visualizer(), "buttonImages")[0].color);
				Input.SetKey(KeyCode.JoystickButton0, false);
				var sim = Object.FindAnyObjectByType<InputSimulator>(FindObjectsInactive.Include).gameObject;
				Assert.False(sim.activeSelf);

				// The joystick name is read again on later frames, so renaming the pad changes the
				// labels' button names without any other call.
				Input.SetJoystickName(0, "Wireless Controller");
				Engine.Step();
				Assert.Equal("(Select/Share) + (Start/Options) toggles handheld", SelectStart());
				Input.SetJoystickName(0, "Pro Controller");
				Engine.Step();
				Assert.StartsWith("Press (-) + (+)", Intro());

				// The button on PhysicalInputEnabledUI returns to Virtual. It destroys the
				// visualizer and that UI, and reactivates the VR visuals and the simulator.
				Object.FindAnyObjectByType<PhysicalInputEnabledUI>().GetComponentInChildren<Button>().onClick.Invoke();
				Engine.Step();
				Assert.Equal(InputMode.Virtual, InputModeHandler.ActiveInputMode);
				Assert.False(Visualizer());
				Assert.True(TestUtil.Get<GameObject>(changer, "VRInputVisuals").activeSelf && sim.activeSelf);
				Assert.StartsWith("Double tap your controllers together", Intro());
				Assert.False(Object.FindAnyObjectByType<PhysicalInputEnabledUI>());
				// Unplugging the pad leaves the mode as it is.
				Input.SetJoystickName(0, "");
				Engine.Step();
				Assert.Equal(InputMode.Virtual, InputModeHandler.ActiveInputMode);
				Assert.True(sim.activeSelf && !Visualizer());

				// Once the bindings page's switcher and the visualizer changer are gone, as on a
				// scene unload, a mode change no longer reaches them.
				var switcher = Object.FindAnyObjectByType<BindingsMenuSwitcher>(FindObjectsInactive.Include);
				var virtualBindings = TestUtil.Get<GameObject>(switcher, "virtualInputBindingsUI");
				// Unity carries out Destroy at the end of the frame, hence the Step before the pad
				// reconnects.
				Object.Destroy(switcher);
				Object.Destroy(changer);
				Engine.Step();
				Input.SetJoystickName(0, "Xbox Wireless Controller");
				Engine.Step();
				Assert.Equal(InputMode.Physical, InputModeHandler.ActiveInputMode);
				// Only components were destroyed and their GameObjects remain, so activeSelf still
				// reads. Staying true shows that the switch to Physical hid neither.
				Assert.True(virtualBindings.activeSelf && TestUtil.Get<GameObject>(changer, "VRInputVisuals").activeSelf);
			});
		}
	}
}
