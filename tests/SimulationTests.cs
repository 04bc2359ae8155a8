/*
 * Drives the input simulator: controller inputs bound in the settings UI turn into keyboard keys,
 * mouse clicks, scrolls and virtual gamepad reports. Output happens only while the handheld is
 * shown and the SteamVR dashboard is closed. Bindings are made by first naming the input with
 * SetButtonBeingBinded, then calling the Set*Binding method that binds it. Inputs are fed through
 * the SteamVR action states, and engine steps let the simulator read them. The keyboard, mouse and
 * ViGEm client record what was sent, so the tests assert on those records, on pad connection and
 * on the pad type.
 */
using GregsStack.InputSimulatorStandard;
using GregsStack.InputSimulatorStandard.Native;
using Nefarius.ViGEm.Client;
using Nefarius.ViGEm.Client.Targets;
using Nefarius.ViGEm.Client.Targets.DualShock4;
using Nefarius.ViGEm.Client.Targets.Xbox360;
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;
using Xunit;
using static Valve.VR.SteamVR_Input_Sources;
using static VH.Tests.TestUtil;

namespace VH.Tests
{
	public class SimulationTests
	{
		[Fact]
		public void BoundInputsBecomeKeysClicksScrollsAndPadReportsOnlyWhileTheHandheldIsShownAndTheDashboardClosed()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Step();
				// The simulator is reached through a private field of the handheld settings.
				var sim = Get<InputSimulator>(HandheldSettings.Instance, "inputSim");
				sim.SetButtonBeingBinded("leftPrimary");
				sim.SetKeyBinding("A");
				sim.SetButtonBeingBinded("leftSecondary");
				sim.SetMouseButton("LClick");
				// The scroll amount comes from this slider's value at the time the click binding
				// is set.
				Get<Slider>(sim, "scrollValueSlider").value = 3;
				sim.SetButtonBeingBinded("leftStickClick");
				sim.SetMouseButton("ScrUp");
				sim.SetButtonBeingBinded("rightPrimary");
				sim.SetGamepadBinding("A");
				// The modifier slider is moved around the analog bindings; the expected trigger
				// value below depends on this order.
				Get<Slider>(sim, "modifierValueSlider").value = 0.5f;
				sim.SetButtonBeingBinded("rightTrigger");
				sim.SetAnalogBinding("RTAxis");
				Get<Slider>(sim, "modifierValueSlider").value = 1;
				sim.SetButtonBeingBinded("rightStickUp");
				sim.SetAnalogBinding("RStickY+");
				Get<Slider>(HandheldSettings.Instance, "stickMultiplierSlider").value = 0.5f;
				// The stick multiplier is read from its slider when this setting-change call runs.
				HandheldSettings.Instance.ChangeSetting("stickMultiplier");

				var d = SteamVR_Actions._default;
				foreach (var a in new[] { d.primary_button, d.secondary_button, d.joystick_button }) a.SetState(LeftHand, true);
				d.primary_button.SetState(RightHand, true);
				d.trigger_analog.SetAxis(RightHand, 0.8f);
				d.joystick.SetAxis(RightHand, new Vector2(0, 1));
				Engine.Step();
				Assert.Empty(KeyboardSimulator.KeysDown);
				// With the handheld hidden, held inputs send nothing and no pad is created.
				Assert.Empty(ViGEmClient.Controllers);

				HandheldManager.Instance.ToggleHandheld();
				Engine.Step();
				Assert.Equal(VirtualKeyCode.VK_A, Assert.Single(KeyboardSimulator.KeysDown));
				Assert.Equal("Left", Assert.Single(MouseSimulator.ButtonsDown));
				// Each frame with the stick click held scrolls by the slider's 3.
				Assert.Equal(3, MouseSimulator.VerticalScrolled);
				var pad = (Xbox360Controller)Assert.Single(ViGEmClient.Controllers);
				Assert.True(pad.IsConnected);
				Assert.Equal(Xbox360Button.A, Assert.Single(pad.ButtonsDown));
				// The 0.8 trigger scaled by 0.5 is 0.4 of the 0–255 slider range; the full stick
				// scaled by the 0.5 stick multiplier is half of 0x7FFF.
				Assert.Equal((byte)(0.4f * 255), pad.Sliders[Xbox360Slider.RightTrigger]);
				Assert.Equal((short)(0.5f * 0x7FFF), pad.Axes[Xbox360Axis.RightThumbY]);

				d.primary_button.SetState(LeftHand, false);
				Engine.Step();
				// Releasing the button releases its key on the next step.
				Assert.Empty(KeyboardSimulator.KeysDown);
				d.primary_button.SetState(LeftHand, true);
				// With an overlay set as the dashboard's current one, the dashboard counts as open
				// and every output is released.
				VRRuntime.DashboardOverlay = "";
				Engine.Step();
				Assert.Empty(KeyboardSimulator.KeysDown);
				Assert.Empty(MouseSimulator.ButtonsDown);
				Assert.Empty(pad.ButtonsDown);
				VRRuntime.DashboardOverlay = null;
				Engine.Step();
				// Closing the dashboard resumes output for inputs that are still held.
				Assert.Equal(VirtualKeyCode.VK_A, Assert.Single(KeyboardSimulator.KeysDown));

				HandheldManager.Instance.ToggleHandheld();
				Engine.Step();
				Assert.Empty(KeyboardSimulator.KeysDown);
				Assert.Empty(MouseSimulator.ButtonsDown);
				Assert.Empty(pad.ButtonsDown);
				Assert.Equal(0, pad.Sliders[Xbox360Slider.RightTrigger]);
				// Hiding the handheld releases every key, button and pad button, and sets the
				// analog values back to 0.
				Assert.Equal(0, pad.Axes[Xbox360Axis.RightThumbY]);
			});
		}

		[Fact]
		public void HoldingTheAltSetInputSwapsBindingsAndPadTouchModeSendsTouchedDirections()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Step();
				var sim = Get<InputSimulator>(HandheldSettings.Instance, "inputSim");
				sim.SetButtonBeingBinded("leftGrip");
				// The left grip now selects the alternate set while held.
				sim.SetAction("useAlternateHold");
				sim.SetButtonBeingBinded("leftPrimary");
				sim.SetKeyBinding("A");
				// The Alt entry is the left primary button's binding in the alternate set.
				sim.SetButtonBeingBinded("leftPrimaryAlt");
				sim.SetKeyBinding("B");
				sim.SetButtonBeingBinded("leftTrackpadUp");
				sim.SetKeyBinding("W");
				HandheldManager.Instance.ToggleHandheld();
				Engine.Step();

				var d = SteamVR_Actions._default;
				d.grip_button.SetState(LeftHand, true);
				Engine.Step();
				d.primary_button.SetState(LeftHand, true);
				Engine.Step();
				// With the grip held, the primary button sends the alternate set's B.
				Assert.Equal(VirtualKeyCode.VK_B, Assert.Single(KeyboardSimulator.KeysDown));
				d.grip_button.SetState(LeftHand, false);
				Engine.Step();
				// Releasing the grip swaps A back in on the next step, even though the button is
				// still held.
				Assert.Equal(VirtualKeyCode.VK_A, Assert.Single(KeyboardSimulator.KeysDown));
				d.primary_button.SetState(LeftHand, false);

				d.trackpad_up.SetState(LeftHand, true);
				Engine.Step();
				// The trackpad direction sends nothing until touch mode is turned on for the left
				// pad.
				Assert.Empty(KeyboardSimulator.KeysDown);
				Get<Toggle>(sim, "leftTouchToggle").isOn = true;
				Engine.Step();
				Assert.Equal(VirtualKeyCode.VK_W, Assert.Single(KeyboardSimulator.KeysDown));
				d.trackpad_up.SetState(LeftHand, false);
				Engine.Step();
				Assert.Empty(KeyboardSimulator.KeysDown);

				// With "don't reset states" on, a held key stays through the set change, also after the next start.
				Get<Toggle>(HandheldSettings.Instance, "dontResetStatesToggle").isOn = true;
				d.primary_button.SetState(LeftHand, true);
				Engine.Step();
				d.grip_button.SetState(LeftHand, true);
				Engine.Step();
				Assert.Equal(VirtualKeyCode.VK_A, Assert.Single(KeyboardSimulator.KeysDown));
			});
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Step();
				// The toggle's state was saved, so the next start has state resets turned off.
				Assert.False(Get<bool>(Get<InputSimulator>(HandheldSettings.Instance, "inputSim"), "doResetStates"));
			}, keepSaveFolder: true);
		}

		[Fact]
		public void VirtualPadConnectsSwitchesTypeAndDisconnects()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Step();
				var sim = Get<InputSimulator>(HandheldSettings.Instance, "inputSim");
				var label = Get<Text>(sim, "connectGamepadLbl");
				sim.ToggleXboxController();
				// The first toggle creates and connects an Xbox 360 pad.
				var xbox = (Xbox360Controller)ViGEmClient.Controllers[0];
				Assert.True(xbox.IsConnected);
				Assert.Equal("Disconnect Virtual Gamepad", label.text);
				sim.ToggleDS4Controller();
				// Switching to DualShock 4 creates a second pad and disconnects the first.
				var ds4 = (DualShock4Controller)ViGEmClient.Controllers[1];
				Assert.False(xbox.IsConnected);
				Assert.True(ds4.IsConnected);
				Assert.Equal(SimGamepadType.DualShock4, InputSimulator.ConnectedGamepadType);

				sim.SetButtonBeingBinded("rightPrimary");
				sim.SetGamepadBinding("A");
				sim.SetButtonBeingBinded("rightStickUp");
				sim.SetDpadBinding("North");
				HandheldManager.Instance.ToggleHandheld();
				SteamVR_Actions._default.primary_button.SetState(RightHand, true);
				SteamVR_Actions._default.joystick_up.SetState(RightHand, true);
				Engine.Step(2);
				// Gamepad binding A is sent as Cross on a DualShock 4, and the dpad binding North
				// is sent as the pad's north direction.
				Assert.Equal(DualShock4Button.Cross, Assert.Single(ds4.ButtonsDown));
				Assert.Equal(DualShock4DPadDirection.North, ds4.DPad);
				// Hiding the handheld releases the DualShock 4's trigger, not the unplugged Xbox pad's.
				sim.SetButtonBeingBinded("rightTrigger");
				sim.SetAnalogBinding("RTAxis");
				SteamVR_Actions._default.trigger_analog.SetAxis(RightHand, 1);
				Engine.Step();
				Assert.NotEqual(0, ds4.Sliders[DualShock4Slider.RightTrigger]);
				HandheldManager.Instance.ToggleHandheld();
				Assert.Equal(0, ds4.Sliders[DualShock4Slider.RightTrigger]);
				SteamVR_Actions._default.trigger_analog.SetAxis(RightHand, 0);
				// The trigger is released and the handheld is shown again before the layout is
				// changed.
				HandheldManager.Instance.ToggleHandheld();

				// Choosing the Xbox layout disconnects the pad; the next gamepad press connects an Xbox pad.
				Get<Toggle>(sim, "xboxLayoutToggle").isOn = true;
				Assert.False(ds4.IsConnected);
				Assert.Equal(SimGamepadType.NoneOrDefault, InputSimulator.ConnectedGamepadType);
				SteamVR_Actions._default.primary_button.SetState(RightHand, false);
				Engine.Step();
				// The button is released and pressed in separate steps, so a fresh press happens
				// after the Xbox layout is chosen.
				SteamVR_Actions._default.primary_button.SetState(RightHand, true);
				Engine.Step();
				// The earlier Xbox pad object is connected again.
				Assert.True(xbox.IsConnected);
				Assert.Equal(SimGamepadType.Xbox360, InputSimulator.ConnectedGamepadType);

				sim.ToggleXboxController();
				Assert.False(xbox.IsConnected);
				Assert.Equal("Connect Virtual Gamepad", label.text);
				// Only two pads were ever created; reconnecting reused the first one.
				Assert.Equal(2, ViGEmClient.Controllers.Count);
			});
		}

		[Fact]
		public void WithoutTheDriverThePadStaysOffAndNotDetectedShows()
		{
			Isolated.Run(() =>
			{
				// The driver is marked missing before start, so the startup check sees it.
				ViGEmClient.DriverAbsent = true;
				Host.Scene.Start();
				Engine.Step();
				var sim = Get<InputSimulator>(HandheldSettings.Instance, "inputSim");
				Assert.True(Get<GameObject>(sim, "notDetectedLabel").activeSelf);
				Assert.False(Get<GameObject>(sim, "isDetectedLabel").activeSelf);
				sim.ToggleXboxController();
				Assert.Empty(ViGEmClient.Controllers);
				// Without the driver a toggle creates no pad and leaves the type unset.
				Assert.Equal(SimGamepadType.NoneOrDefault, InputSimulator.ConnectedGamepadType);
			});
		}
	}
}
