/*
 * Drives the input simulator's binding UI through HandheldSettings.Instance and checks the labels
 * written into its per-controller Text arrays. The first test binds a gamepad button, a mouse
 * button, a key, an action and an analog axis, then unbinds one and resets all. The second saves
 * and loads numbered profiles and applies a quick preset. It then restarts in a second isolated
 * domain to see what start restores. Private members are reached by name through TestUtil.Get, so
 * renaming one breaks these tests.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static VH.Tests.TestUtil;

namespace VH.Tests
{
	public class BindingTests
	{
		/// <summary>
		/// Looks up the Text array stored under the given member name on HandheldSettings and
		/// returns the label at that slot index. For example, index 0 of rightControllerTexts shows
		/// right primary and index 14 the right menu button.
		/// </summary>
		static string Label(string texts, int input) => Get<Text[]>(HandheldSettings.Instance, texts)[input].text;

		[Fact]
		public void BindingTextsShowXboxOrDualShock4NamesAndUnbindAndResetClearThem()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Step();
				var sim = Get<InputSimulator>(HandheldSettings.Instance, "inputSim");
				var confirm = sim.KeybindConfirm.GetComponent<Text>();
				// With no VR input chosen yet, the key is refused and the confirm text asks for
				// one, so the bindings stay empty.
				sim.SetKeyBinding("A");
				Assert.Equal("Please Select VR Input First!", confirm.text);
				Assert.True(sim.CheckForEmptyBindings());

				sim.SetButtonBeingBinded("rightPrimary");
				sim.SetGamepadBinding("A");
				Assert.Equal("Right Primary", sim.NowBindingText.text);
				Assert.Equal("Xbox: A\nDS4: Cross", sim.CurrentBindingText.text);
				Assert.Equal("Input Rebound!", confirm.text);
				sim.SetButtonBeingBinded("rightMenuButton");
				sim.SetGamepadBinding("Start");
				sim.SetButtonBeingBinded("leftSecondary");
				sim.SetMouseButton("MB4");
				Assert.Equal("MB4", sim.CurrentBindingText.text);
				sim.SetButtonBeingBinded("leftPrimary");
				sim.SetKeyBinding("Space");
				sim.SetButtonBeingBinded("leftGrip");
				sim.SetAction("useAlternateHold");
				Get<Slider>(sim, "modifierValueSlider").value = 0.5f;
				sim.SetButtonBeingBinded("leftTriggerAlt");
				sim.SetAnalogBinding("LTAxis");
				Assert.Equal("Left Trigger Alt", sim.NowBindingText.text);
				Assert.Equal("LTAxis (0.50)", sim.CurrentBindingText.text);
				Assert.Equal(("Xbox A", "Start", "MB4", "Space", "AltSet", "AltSet", "LT\n(0.50)*"), (Label("rightControllerTexts", 0),
					Label("rightControllerTexts", 14), Label("leftControllerTexts", 1), Label("leftControllerTexts", 0),
					Label("leftControllerTexts", 3), Label("leftControllerAltTexts", 3), Label("leftControllerAltTexts", 2)));

				// Turning on ds4LayoutToggle rewrites the gamepad labels within the same call,
				// with no frame step: A becomes Cross, Start becomes Options and LT becomes L2,
				// keeping its modifier suffix.
				Get<Toggle>(sim, "ds4LayoutToggle").isOn = true;
				Assert.Equal(("Cross", "Options", "L2\n(0.50)*"), (Label("rightControllerTexts", 0), Label("rightControllerTexts", 14), Label("leftControllerAltTexts", 2)));

				sim.SetButtonBeingBinded("rightPrimary");
				sim.UnbindButton();
				Assert.Equal(("", "Unbinded", "Input Unbound!"), (Label("rightControllerTexts", 0), sim.CurrentBindingText.text, confirm.text));
				Assert.Equal(0, sim.GetButtonType(0, 1));
				sim.ResetBindings();
				Assert.True(sim.CheckForEmptyBindings());
				Assert.Equal(("", ""), (Label("leftControllerTexts", 0), Label("leftControllerAltTexts", 2)));
			});
		}

		[Fact]
		public void ProfilesSaveAndLoadQuickPresetsFollowTheControllersAndTheAutosaveAndLegacyFilesLoadOnStart()
		{
			var legacy = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "BindingsDataFile3.json");
			File.WriteAllText(legacy, "{\"BindedButtonNamesL\":[\"Z\"],\"ButtonTypesL\":[1],\"AnalogModifiersL\":[0]}");
			try
			{
				Isolated.Run(() =>
				{
					Host.Scene.Start();
					Engine.Advance(1.1f);
					var sim = Get<InputSimulator>(HandheldSettings.Instance, "inputSim");
					var settings = HandheldSettings.Instance;
					var status = Get<Text>(sim, "saveSuccessfulText");
					settings.LoadProfile();
					Assert.Equal("Binding not found!", status.text);
					settings.ChangeSelectedProfile(3);
					settings.LoadProfile();
					Assert.Equal("Z", Label("leftControllerTexts", 0));

					sim.SetButtonBeingBinded("leftPrimary");
					sim.SetKeyBinding("Q");
					Get<Toggle>(sim, "leftTouchToggle").isOn = true;
					Get<Toggle>(sim, "ds4LayoutToggle").isOn = true;
					Get<Slider>(sim, "baseMouseSpeedSlider").value = 40;
					// ChangeSelectedProfile moves by an offset: from 3, -4 gives -1, which wraps
					// to 255, the number in the saved file name.
					settings.ChangeSelectedProfile(-4);
					settings.SaveProfile();
					Assert.Equal("Save Successful!", status.text);
					Assert.True(File.Exists(SavePath.Path + "Bindings/BindingsProfile255.uwu"));
					settings.AskBindingsMenuAction(HandheldSettings.BindingsMenuAction.ResetBindings);
					settings.ConfirmAction(true);
					Assert.True(sim.CheckForEmptyBindings());
					Assert.False(Get<Toggle>(sim, "leftTouchToggle").isOn);
					Assert.Equal(20f, Get<float>(sim, "baseMouseSpeed"));

					// Asking to load applies profile 255 here without a ConfirmAction call. It
					// restores the touch toggle and mouse speed along with the bindings, and
					// GetGamepadType reads 2 from the saved layout toggle.
					settings.AskBindingsMenuAction(HandheldSettings.BindingsMenuAction.LoadBindings);
					Assert.Equal("Load Successful!", status.text);
					Assert.Equal("Q", Label("leftControllerTexts", 0));
					Assert.True(Get<Toggle>(sim, "leftTouchToggle").isOn);
					Assert.Equal(40f, Get<float>(sim, "baseMouseSpeed"));
					Assert.Equal(2, settings.GetGamepadType());

					settings.QuickPreset("Gamepad1");
					settings.ConfirmAction(true);
					Assert.Equal("Preset Loaded!", status.text);
					Assert.Equal(("Xbox A", "RT*"), (Label("rightControllerTexts", 0), Label("rightControllerTexts", 2)));
					// Confirming the load of a profile that doesn't exist closes the prompt too.
					settings.ChangeSelectedProfile(1);
					settings.AskBindingsMenuAction(HandheldSettings.BindingsMenuAction.LoadBindings);
					settings.ConfirmAction(true);
					Assert.Equal("Binding not found!", status.text);
					Assert.False(Get<GameObject>(settings, "confirmActionObj").activeSelf);
					// Removing profile 3's file lets the restart below show that start does not
					// write it again, even though the legacy JSON is still in place.
					File.Delete(SavePath.Path + "Bindings/BindingsProfile3.uwu");
				});
				// keepSaveFolder leaves the first run's files, so start restores the bindings left
				// by the confirmed preset.
				Isolated.Run(() =>
				{
					Host.Scene.Start();
					Engine.Step();
					Assert.Equal("Xbox A", Label("rightControllerTexts", 0));
					Assert.False(File.Exists(SavePath.Path + "Bindings/BindingsProfile3.uwu"));
				}, keepSaveFolder: true);
			}
			finally { File.Delete(legacy); }
		}
	}
}
