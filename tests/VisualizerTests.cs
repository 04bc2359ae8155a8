/*
 * Checks the input visualizer against a simulated SteamVR runtime and a captured window. The first
 * test follows its status message from unresolved issues through missing bindings to play, then
 * checks button labels, colours on press and release, the switch to PlayStation glyphs, and the
 * messages shown when the dashboard opens or the simulator is off. The second test drives the
 * colour page: sliders, face-button colour mode, profile save and load, presets, a missing
 * profile, and the autosave that a second start reads back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;
using Xunit;

namespace VH.Tests
{
	public class VisualizerTests
	{
		[Fact]
		public void VisualizerShowsButtonStatesLabelsColoursAndStatusMessage()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				// A captured window named Game is added so that the status message can name it
				// later.
				uWindowCapture.UwcManager.AddWindow(new uWindowCapture.UwcWindow((IntPtr)0x10010, "Game", 800, 600));
				Engine.Step();
				var vis = UnityEngine.Object.FindAnyObjectByType<InputVisualizer>();
				var message = TestUtil.Get<Text>(vis, "messageText");
				Assert.Equal("Go to Virtual Handheld Settings in SteamVR Dashboard to resolve the input issue(s)!", message.text);
				Assert.Equal(Color.yellow, message.color);
				Engine.Advance(0.5f);
				// The message is still yellow half a second later.
				Assert.Equal(Color.yellow, message.color);

				// Each issue item's main button is clicked, and once all are handled the message
				// asks for bindings instead.
				foreach (var item in IssueResolver.Instance.GetComponentsInChildren<IssueResolverItem>()) item.mainButton.onClick.Invoke();
				Engine.Advance(0.3f);
				Assert.Equal("Go to Virtual Handheld Settings in the SteamVR Dashboard to set your bindings!", message.text);

				HandheldManager.Instance.ToggleHandheld();
				var sim = UnityEngine.Object.FindAnyObjectByType<InputSimulator>();
				// Binding takes two steps, first choosing the button being bound and then giving
				// it a gamepad button or a key: left primary gets A and right trigger gets F13.
				sim.SetButtonBeingBinded("leftPrimary");
				sim.SetGamepadBinding("A");
				sim.SetButtonBeingBinded("rightTrigger");
				sim.SetKeyBinding("F13");
				Engine.Advance(0.3f);
				Assert.Equal("Playing \"Game\"", message.text);
				Assert.Equal(FontStyle.Italic, message.fontStyle);

				var left = TestUtil.Get<Image[]>(vis, "buttonImagesL");
				var right = TestUtil.Get<Image[]>(vis, "buttonImagesR");
				Text Label(Image i) => i.GetComponentInChildren<Text>();
				var styles = TestUtil.Get<ZanyCat.InputVisualizer.Visuals.AllGamepadStyles>(vis, "allGamepadStyles");
				Assert.Equal("A", Label(left[0]).text);
				// The label takes the Xbox style's south face colour.
				Assert.Equal(styles.Xbox.FaceButtons.South.Color, Label(left[0]).color);
				Assert.Equal("F13", Label(right[2]).text);
				Color up = right[2].color;

				SteamVR_Actions._default.trigger_button.SetState(SteamVR_Input_Sources.RightHand, true);
				Engine.Step();
				// Holding the right trigger gives the F13 button a colour that differs both from
				// its resting colour and from its label, and releasing restores the colour read
				// before.
				Assert.NotEqual(up, right[2].color);
				Assert.NotEqual(Label(right[2]).color, right[2].color);
				SteamVR_Actions._default.trigger_button.SetState(SteamVR_Input_Sources.RightHand, false);
				Engine.Step();
				Assert.Equal(up, right[2].color);

				HandheldSettings.Instance.SetGamepadLayout((int)SimGamepadType.DualShock4);
				Assert.Equal("", Label(left[0]).text);
				// GetComponentsInChildren returns the object's own Image first, so index 1 is the
				// first child image; on DualShock4 the text label is emptied and this glyph shows
				// in the PlayStation south colour.
				Assert.True(left[0].GetComponentsInChildren<Image>()[1].enabled);
				Assert.Equal(styles.PlayStation.FaceButtons.South.Color, left[0].GetComponentsInChildren<Image>()[1].color);

				// An empty dashboard overlay name makes the message report disabled inputs, and
				// turning the simulator off replaces it again.
				VRRuntime.DashboardOverlay = "";
				Engine.Advance(0.3f);
				Assert.Equal("Inputs disabled while dashboard is open or SteamVR binding is incomplete", message.text);
				vis.DoInputSimToggled(false);
				Assert.Equal("Input Simulator is turned off", message.text);
			});
		}

		[Fact]
		public void ColourSlidersFaceModeProfilesPresetsAndAutosave()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Step();
				UnityEngine.Object.FindAnyObjectByType<SwitchMenu>().SetActiveMenu((int)TopLevelMenu.Colors);
				var skins = UnityEngine.Object.FindAnyObjectByType<SkinsController>();
				var groups = TestUtil.Get<GameObject[]>(skins, "colorGameObjs");
				// Local helpers: the slider of the second colour group, read as the button-up red
				// channel, and the status text.
				Slider ButtonUpRed() => groups[1].GetComponentInChildren<Slider>();
				string Status() => TestUtil.Get<Text>(skins, "saveSuccessfulText").text;

				ButtonUpRed().value = 50;
				Assert.Equal("50", groups[1].GetComponentInChildren<Text>().text);
				// The slider runs from 0 to 100 and colour channels from 0 to 1, so 50 gives red
				// 0.5 both in the shared colours and in the visualizer.
				Assert.Equal(0.5f, ZanyCat.InputVisualizer.InputVisualColorHandler.Colors.ButtonUpColor.r);
				Assert.Equal(0.5f, TestUtil.Get<Color>(UnityEngine.Object.FindAnyObjectByType<InputVisualizer>(), "buttonUpColor").r);
				TestUtil.Get<Toggle>(skins, "behindGlyphsToggle").isOn = true;
				Assert.Equal(ZanyCat.InputVisualizer.Visuals.FaceButtonColorMode.BehindGlyphs, ZanyCat.InputVisualizer.InputVisualColorHandler.Colors.FaceButtonColorMode);

				// After moving to the next profile and saving there, loading the Default preset
				// sets red to 30 and on-glyphs mode, and loading the profile brings back 50 and
				// behind-glyphs.
				skins.SelectedProfilePlus();
				skins.SaveSkinColors(false);
				Assert.Equal("Save Successful!", Status());
				skins.LoadColorPreset("Default");
				Assert.Equal("Preset Loaded!", Status());
				Assert.Equal(30, ButtonUpRed().value);
				Assert.True(TestUtil.Get<Toggle>(skins, "onGlyphsToggle").isOn);
				skins.LoadSkinColors();
				Assert.Equal("Load Successful!", Status());
				Assert.Equal(50, ButtonUpRed().value);
				Assert.Equal(ZanyCat.InputVisualizer.Visuals.FaceButtonColorMode.BehindGlyphs, ZanyCat.InputVisualizer.InputVisualColorHandler.Colors.FaceButtonColorMode);

				// Two steps back reach a profile with no save, so loading reports it missing and
				// leaves the current values.
				skins.SelectedProfileMinus();
				skins.SelectedProfileMinus();
				skins.LoadSkinColors();
				Assert.Equal("Profile Not Found!", Status());
				Assert.Equal(50, ButtonUpRed().value);
			});
			// The second run keeps the save folder and never opens the colours page, so the
			// searches include inactive objects, and the values set in the first run come back.
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Step();
				var skins = UnityEngine.Object.FindAnyObjectByType<SkinsController>(FindObjectsInactive.Include);
				Assert.Equal(50, TestUtil.Get<GameObject[]>(skins, "colorGameObjs")[1].GetComponentInChildren<Slider>(true).value);
				Assert.True(TestUtil.Get<Toggle>(skins, "behindGlyphsToggle").isOn);
				Assert.Equal(0.5f, ZanyCat.InputVisualizer.InputVisualColorHandler.Colors.ButtonUpColor.r);
			}, keepSaveFolder: true);
		}
	}
}
