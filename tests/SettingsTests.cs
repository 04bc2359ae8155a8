/*
 * Checks that handheld settings changed through the UI are written to the save file and restored
 * into the same controls on the next start. It also checks that a damaged file leaves defaults and
 * gets overwritten, that sound effects use the effect volume times the master volume, that
 * resolution scaling and frame-rate presets reach SteamVR and the frame-rate controller, and that
 * the issue resolver fixes SteamVR settings. Each test starts a scene in isolation; the tests with
 * two runs keep the save folder so that the second run reads what the first one wrote.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;
using Xunit;
using static VH.Tests.TestUtil;

namespace VH.Tests
{
	public class SettingsTests
	{
		[Fact]
		public void SettingsChangedInTheUISaveAndTheNextStartRestoresThemIntoTheUI()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Step();
				var settings = HandheldSettings.Instance;
				string file = SavePath.Path + "HandheldSettings.o3o";
				// The file is removed first, so its presence later shows which calls wrote it.
				File.Delete(file);
				settings.ChangeSetting("tapController");
				settings.SliderValueChanged("numOfTap", 3);
				settings.ChangeSettingBool("autoMinWin", false);
				settings.ChangeSettingInt("oscGetTitle", 2);
				// Calls that name a setting but do not change it through a control write no file.
				Assert.False(File.Exists(file));

				Get<Toggle>(settings, "tapControllersToggle").isOn = false;
				Get<Toggle>(settings, "showNoTitleWinToggle").isOn = true;
				Get<Toggle>(settings, "ds4ControllerToggle").isOn = true;
				Get<Slider>(settings, "fpsPresetSlider").value = 1;
				Get<AdvancedSlider>(settings, "numOfTapsAS").SetSliderValue(3);
				Get<AdvancedSlider>(settings, "volMasterAS").SetSliderValue(0.5f);
				Get<Toggle>(GeneralSettingsUI.Instance, "autoMinWindowTgl").isOn = false;
				Get<AdvancedSlider>(GeneralSettingsUI.Instance, "desktopWinScaleAS").SetSliderValue(1.5f);
				GeneralSettingsUI.Instance.ApplyWinScalePressed();
				settings.ChangeSettingInt("oscGetTitleFrom", 2);

				// The file has a fixed-length prefix before its JSON; Substring(33) drops it so
				// the rest parses as SettingsData.
				var saved = JsonUtility.FromJson<SettingsData>(File.ReadAllText(file).Substring(33));
				// The DS4 toggle is stored as default gamepad 2, and the preset slider value 1 and
				// the three taps are stored as bytes.
				Assert.Equal((false, true, 2, (byte)1, (byte)3, 0.5f, false, 1.5f, 2), (saved.tapControllers, saved.showNoTitleWin, saved.defaultGamepad,
					saved.fpsPreset, saved.numOfTaps, saved.volMaster, saved.autoMinWindow, saved.desktopWinScale, saved.oscGetTitleFrom));
			});
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Step();
				var settings = HandheldSettings.Instance;
				// The second run keeps the folder, so every control must show the value saved
				// above.
				Assert.False(Get<Toggle>(settings, "tapControllersToggle").isOn);
				Assert.True(Get<Toggle>(settings, "showNoTitleWinToggle").isOn);
				Assert.True(Get<Toggle>(settings, "ds4ControllerToggle").isOn);
				Assert.False(Get<Toggle>(settings, "xboxControllerToggle").isOn);
				// Preset 1 is labelled "Low".
				Assert.Equal("Low", Get<Text>(settings, "fpsPresetTxt").text);
				Assert.Equal("3", Get<Text>(Get<AdvancedSlider>(settings, "numOfTapsAS"), "myValTxt").text);
				Assert.Equal("50%", Get<Text>(Get<AdvancedSlider>(settings, "volMasterAS"), "myValTxt").text);
				Assert.False(Get<Toggle>(GeneralSettingsUI.Instance, "autoMinWindowTgl").isOn);
				Assert.Equal("150%", Get<Text>(Get<AdvancedSlider>(GeneralSettingsUI.Instance, "desktopWinScaleAS"), "myValTxt").text);
				// Loading and saving again round-trips: the file body equals the current settings
				// written as indented JSON.
				Assert.Equal(File.ReadAllText(SavePath.Path + "HandheldSettings.o3o").Substring(33), JsonUtility.ToJson(HandheldSettings.Settings, true));
			}, keepSaveFolder: true);
		}

		[Fact]
		public void ACorruptSettingsFileKeepsTheDefaultsAndIsOverwrittenByTheNextChange()
		{
			Isolated.Run(() =>
			{
				Directory.CreateDirectory(SavePath.Path);
				// The JSON after the prefix stops mid-object, so parsing it fails.
				File.WriteAllText(SavePath.Path + "HandheldSettings.o3o", "// AppData Sucks!!! ~ZendaNor <3\n{\"numOfTaps\": 3,");
				Host.Scene.Start();
				Engine.Step();
				// After the failed load every setting still equals a new SettingsData.
				Assert.Equal(JsonUtility.ToJson(new SettingsData()), JsonUtility.ToJson(HandheldSettings.Settings));
				Assert.True(Get<Toggle>(HandheldSettings.Instance, "tapControllersToggle").isOn);
				Get<Toggle>(GeneralSettingsUI.Instance, "autoMinWindowTgl").isOn = false;
				// A single change rewrites the whole file as JSON that parses again.
				Assert.False(JsonUtility.FromJson<SettingsData>(File.ReadAllText(SavePath.Path + "HandheldSettings.o3o").Substring(33)).autoMinWindow);
			}, keepSaveFolder: true);
		}

		[Fact]
		public void EffectsPlayAtEffectTimesMasterVolumeAndNotAtAllWithSfxOff()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Step();
				var settings = HandheldSettings.Instance;
				Get<AdvancedSlider>(settings, "volMasterAS").SetSliderValue(0.5f);
				Get<AdvancedSlider>(settings, "volHandheldEnableAS").SetSliderValue(0.6f);
				HandheldManager.Instance.ToggleHandheld();
				var audio = SoundManager.Instance.GetComponent<AudioSource>();
				Assert.Equal("handheldEnableClip", audio.clip.name);
				// Effect volume 0.6 times master volume 0.5 gives 0.3.
				Assert.Equal(0.3f, audio.volume, 4);

				Get<Toggle>(settings, "enableSfxToggle").isOn = false;
				HandheldManager.Instance.ToggleHandheld();
				Assert.Equal("handheldEnableClip", audio.clip.name);
				// With effects off the earlier clip stays assigned but nothing plays.
				Assert.False(audio.isPlaying);
			});
		}

		[Fact]
		public void ResolutionScalingLowersSupersamplingWhileShownFpsPresetsCapAndOverlayScaleReachesOverlaysAndTexts()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Step();
				var settings = HandheldSettings.Instance;
				var error = EVRSettingsError.None;
				(float, bool) SteamVR() => (OpenVR.Settings.GetFloat("steamvr", "supersampleScale", ref error), OpenVR.Settings.GetBool("steamvr", "supersampleManualOverride", ref error));
				OpenVR.Settings.SetFloat("steamvr", "supersampleScale", 1.4f, ref error);
				Get<Toggle>(settings, "doVrResolutionScalingToggle").isOn = true;
				Get<Slider>(settings, "vrResolutionScaleSlider").value = 0.6f;
				Assert.Equal("60%", Get<Text>(PerformanceManager.Instance, "resolutionScaleValTxt").text);
				// Turning scaling on only updates the label; SteamVR keeps 1.4 until the handheld
				// is shown.
				Assert.Equal((1.4f, false), SteamVR());
				HandheldManager.Instance.ToggleHandheld();
				Assert.Equal((0.6f, true), SteamVR());
				HandheldManager.Instance.ToggleHandheld();
				// Hiding the handheld puts back the 1.4 scale and clears the override.
				Assert.Equal((1.4f, false), SteamVR());

				var fps = Get<FramerateController>(settings, "framerateController");
				Get<Slider>(settings, "fpsPresetSlider").value = 1;
				// Preset 1 caps the frame rate at 20 through the enabled controller.
				Assert.Equal(("Low", 20f, true), (Get<Text>(settings, "fpsPresetTxt").text, Get<float>(fps, "targetFramerate"), fps.enabled));
				Get<Slider>(settings, "fpsPresetSlider").value = 5;
				// Preset 5 is shown as "Infinite" and turns the controller off.
				Assert.Equal(("Infinite", false), (Get<Text>(settings, "fpsPresetTxt").text, fps.enabled));

				Get<Slider>(settings, "overlayResolutionScaleSlider").value = 1.5f;
				Assert.Equal((1.5f, 1.5f), (Get<Unity_Overlay>(settings, "mainScreenOverlayScript").resolutionScale, Get<Unity_Overlay>(settings, "topScreenOverlayScript").resolutionScale));
				Assert.Equal("150.00%", Get<Text>(settings, "overlayResolutionScaleValTxt").text);
				// The resolution text uses thousands separators.
				Assert.Equal("Overlay Resolution: 3,120x1,620\nEst. Screen Resolution: 2,400x1,350", Get<Text>(settings, "overlayResolutionValTxt").text);
			});
		}

		[Fact]
		public void IssueResolverAutoFixesSteamVRSettingsAndIgnoresTheGamepadAddOn()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Step();
				var resolver = IssueResolver.Instance;
				var items = resolver.GetComponentsInChildren<IssueResolverItem>();
				// At start two issues are listed, the global input one first.
				Assert.Equal(2, items.Length);
				Assert.StartsWith("The SteamVR setting \"Enable global input", items[0].messageText.text);
				Assert.Equal("Auto\nFix", items[0].mainButton.GetComponentInChildren<Text>().text);
				var error = EVRSettingsError.None;
				items[0].mainButton.onClick.Invoke();
				Assert.True(OpenVR.Settings.GetBool("steamvr", "globalActionSetPriority", ref error));
				// One issue is still open, so the resolver stays visible.
				Assert.True(resolver.gameObject.activeSelf);
				items[1].mainButton.onClick.Invoke();
				Assert.False(OpenVR.Settings.GetBool("dashboard", "autoShowGameTheater", ref error));
				// Fixing the second issue empties the list and hides the resolver.
				Assert.False(resolver.gameObject.activeSelf);

				VRRuntime.ConnectDevice(ETrackedDeviceClass.Controller, ETrackedControllerRole.Invalid, "gamepad");
				Engine.Step();
				Assert.True(resolver.gameObject.activeSelf);
				// A controller named as a gamepad brings the resolver back with one add-on item
				// offering "Ignore".
				var addOn = Assert.Single(resolver.GetComponentsInChildren<IssueResolverItem>());
				Assert.Equal("Ignore", addOn.mainButton.GetComponentInChildren<Text>().text);
				addOn.mainButton.onClick.Invoke();
				Assert.False(resolver.gameObject.activeSelf);
				VRRuntime.ConnectDevice(ETrackedDeviceClass.Controller, ETrackedControllerRole.Invalid, "gamepad");
				Engine.Step();
				// Once ignored, connecting the same kind of device again does not show the
				// resolver.
				Assert.False(resolver.gameObject.activeSelf);
			});
		}
	}
}
