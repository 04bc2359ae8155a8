/*
 * Exercises the settings UI widgets directly: the root SwitchMenu and its tab event, the help
 * page's buttons, the SteamVR bindings UI request, and the expand toggle, confirm-reset, stepper
 * and advanced slider controls. Each check calls the same handlers the UI buttons call, then reads
 * private fields by name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;
using Xunit;
using static VH.Tests.TestUtil;

namespace VH.Tests
{
	public class MenuTests
	{
		[Fact]
		public void TabsSwitchPagesAndGoBackTheHelpPageOpensLinksAndTheBindingsUIIsRequested()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Step();
				var menu = Get<SwitchMenu>(SettingsUIController.Instance, "rootMenuSwitch");
				var pages = Get<GameObject[]>(menu, "menuButtons");
				var tabs = Get<GameObject[]>(menu, "MenuTabButtons");
				var changes = new List<(TopLevelMenu, int)>();
				// Every tab change is recorded as a (menu, tab) pair, so the whole sequence can be
				// compared at the end.
				SwitchMenu.Ev_MenuTabChanged += (m, t) => changes.Add((m, t));
				menu.SetActiveMenu((int)TopLevelMenu.Screens);
				Assert.Equal(new[] { "Screens" }, pages.Where(p => p.activeSelf).Select(p => p.name).ToArray());
				// The selected tab sits at x = -1 and the others at 0. With Screens selected, tab
				// 3 moves and tab 0 does not.
				Assert.Equal((0f, -1f), (tabs[0].transform.localPosition.x, tabs[3].transform.localPosition.x));
				// The call with 12 raises no event, and GoBack then lands on Welcome rather than
				// Screens, leaving exactly two recorded changes.
				menu.SetActiveMenu(12);
				menu.GoBack();
				Assert.Equal(TopLevelMenu.Welcome, SwitchMenu.SelectedTopMenu);
				Assert.True(pages[0].activeSelf && !pages[3].activeSelf);
				Assert.Equal((-1f, 0f), (tabs[0].transform.localPosition.x, tabs[3].transform.localPosition.x));
				Assert.Equal(new[] { (TopLevelMenu.Screens, -1), (TopLevelMenu.Welcome, -1) }, changes);

				TitleBarButtons.Instance.PressedHelpButton();
				var help = pages[(int)TopLevelMenu.Help].GetComponent<HelpMenuController>();
				Assert.True(help.gameObject.activeSelf);
				var confirmation = Get<Text>(help, "confirmationText");
				help.PressedDiscordButton();
				Assert.Equal(("https://chat.example/invite", true, "Opened server invite on your desktop!"), (Application.LastOpenedURL, confirmation.gameObject.activeSelf, confirmation.text));
				help.PressedOpenEmailButton();
				Assert.Equal("mailto:help@support.example", Application.LastOpenedURL);
				help.PressedCopyButton();
				Assert.Equal("help@support.example", GUIUtility.systemCopyBuffer);
				// Leaving the help page and opening it again hides the confirmation.
				menu.GoBack();
				TitleBarButtons.Instance.PressedHelpButton();
				Assert.False(confirmation.gameObject.activeSelf);

				var settings = HandheldSettings.Instance;
				ulong right = 0;
				OpenVR.Input.GetInputSourceHandle("/user/hand/right", ref right);
				settings.SetActionSetForBindingsUI("actions");
				settings.SteamVRBindingsUI();
				Assert.Equal(("/client_info/app_key", SteamVR_Actions.actions.handle, right, true), VRRuntime.BindingUIRequests.Last());
				// Between the two requests, both the chosen action set and the overlay's mouseDown
				// change. The request's last value goes from true to false.
				VRDashboardHelper.DashMenuOverlay.mouseDown = true;
				settings.SetActionSetForBindingsUI("default");
				settings.SteamVRBindingsUI();
				Assert.Equal(("/client_info/app_key", SteamVR_Actions._default.handle, right, false), VRRuntime.BindingUIRequests.Last());
			});
		}

		[Fact]
		public void ExpandTogglesConfirmResetSteppersAndAdvancedSliderLabels()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Step();
				SettingsUIController.SetRootMenu(TopLevelMenu.General);
				Engine.Step();
				var expand = Find<ExpandToggle>();
				Assert.Equal((55f, false, expand.plusSprite), (expand.rect.sizeDelta.y, expand.expandContent.activeSelf, expand.toggleImage.sprite));
				expand.GetComponent<Toggle>().isOn = true;
				Assert.Equal((265f, true, expand.minusSprite), (expand.rect.sizeDelta.y, expand.expandContent.activeSelf, expand.toggleImage.sprite));

				SettingsUIController.SetRootMenu(TopLevelMenu.OSC);
				var reset = Object.FindAnyObjectByType<ConfirmReset>();
				GameObject button = Get<GameObject>(reset, "resetBtnObj"), confirm = Get<GameObject>(reset, "resetConfirmObj");
				var choices = confirm.GetComponentsInChildren<Button>(true);
				Assert.Equal((true, false), (button.activeSelf, confirm.activeSelf));
				string config = SavePath.Path + "OSC/osc_config.txt";
				// Deleting the config first lets its existence show whether the reset ran.
				File.Delete(config);
				button.GetComponent<Button>().onClick.Invoke();
				// Both choices stay disabled right after the prompt opens and are enabled once 1.1
				// s has passed. Choice 1 cancels, and choice 0 resets and shows the confirmation.
				Assert.Equal((false, true, 2), (button.activeSelf, confirm.activeSelf, choices.Count(b => !b.interactable)));
				Engine.Advance(1.1f);
				Assert.All(choices, b => Assert.True(b.interactable));
				choices[1].onClick.Invoke();
				Assert.Equal((true, false, false), (button.activeSelf, confirm.activeSelf, File.Exists(config)));
				button.GetComponent<Button>().onClick.Invoke();
				Engine.Advance(1.1f);
				choices[0].onClick.Invoke();
				Assert.Equal((false, false, true, true), (button.activeSelf, confirm.activeSelf, Get<GameObject>(reset, "resetConfimedObj").activeSelf, File.Exists(config)));

				var stepper = Get<Stepper>(Object.FindAnyObjectByType<VhOscMenuUI>(), "getTitleFromStepper");
				var unapplied = Get<Text>(Object.FindAnyObjectByType<VhOscMenuUI>(), "unappliedChangesText").gameObject;
				Button back = Get<Button>(stepper, "backArrowBtn"), next = Get<Button>(stepper, "nextArrowBtn");
				Assert.Equal((false, true), (back.interactable, next.interactable));
				stepper.ChangeOptionIdBy(1);
				Assert.Equal(("<color=#FFFFFF>MainScreen</color>", true, true), (Get<Text>(stepper, "optionText").text, back.interactable, unapplied.activeSelf));
				stepper.ChangeOptionIdBy(-1);
				// Stepping below 0 stays at 0 rather than wrapping, so the ids run 0, 1, 0, 0.
				// Returning to the applied option hides the unapplied-changes text.
				stepper.ChangeOptionIdBy(-1);
				Assert.Equal((0, false, false), (stepper.SelectedOptionId, back.interactable, unapplied.activeSelf));

				var settings = HandheldSettings.Instance;
				string Label(string slider) => Get<Text>(Get<AdvancedSlider>(settings, slider), "myValTxt").text;
				Assert.Equal(("2", "1.00s", "8.5cm", "+15%", "80%"), (Label("numOfTapsAS"), Label("tapTimeoutAS"), Label("enterSphereSizeAS"), Label("exitSphereSizeAS"), Label("volMasterAS")));
				var timeout = Get<AdvancedSlider>(settings, "tapTimeoutAS");
				// One interval adds 0.14 s, taking 1.00 to 1.14, and settings.TapTimeout follows
				// the slider at once.
				timeout.IntervalPlus();
				Assert.Equal(("1.14s", 1.14f), (Label("tapTimeoutAS"), settings.TapTimeout));
				// SetSliderValue(10) shows 3.00s, so the label is derived from the slider value
				// rather than showing it raw.
				timeout.SetSliderValue(10);
				Assert.Equal("3.00s", Label("tapTimeoutAS"));
				timeout.ResetSlider();
				Assert.Equal(("1.00s", 1f), (Label("tapTimeoutAS"), settings.TapTimeout));
			});
		}
	}
}
