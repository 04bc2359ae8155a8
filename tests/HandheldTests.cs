/*
 * Checks the three ways of toggling the handheld: the SteamVR toggle action, tapping the
 * controllers together, and Select+Start on a physical pad. It also checks what showing it
 * reaches: overlays, button text, sounds, tracking, the OSC parameter and input priority.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;
using Xunit;
using static VH.Tests.TestUtil;

namespace VH.Tests
{
	public class HandheldTests
	{
		[Fact]
		public void ToggleActionTogglesOnReleaseAfterCooldownReachingEveryPartAndSettingsActionOpensDashboard()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Advance(1);
				// Press holds the action for exactly one frame and releases it without stepping.
				// Since the toggle fires on release, its effect shows only after the next Step.
				void Press(SteamVR_Action_Boolean action)
				{
					action.SetState(SteamVR_Input_Sources.RightHand, true);
					Engine.Step();
					action.SetState(SteamVR_Input_Sources.RightHand, false);
				}
				Press(SteamVR_Actions.actions.toggle_handheld);
				Assert.False(HandheldManager.HandheldEnabled);
				Engine.Step();
				Assert.True(HandheldManager.HandheldEnabled);
				Engine.Step();
				ulong handle = 0;
				Assert.Equal(EVROverlayError.None, OpenVR.Overlay.FindOverlay("virtual_handheld_main", ref handle));

				var manager = HandheldManager.Instance;
				Assert.Equal("Toggle Handheld Off", Get<Text>(manager, "toggleHandheldBtnTxt").text);
				Assert.True(Get<GameObject>(manager, "handheldObject").activeSelf);
				Assert.True(Get<bool>(Object.FindAnyObjectByType<ScreensManager>(), "handheldEnabled"));
				Assert.True(Get<GameObject>(Object.FindAnyObjectByType<TrackingController>(), "handheld").activeSelf);
				Assert.Equal("handheldEnableClip", SoundManager.Instance.GetComponent<AudioSource>().clip.name);
				var param = Get<IDictionary<VhOscAviParam, AviParamData>>(typeof(VhOscAviParams), "avatarParams")[VhOscAviParam.Handheld_On];
				Assert.True(((AviParamData_Bool)param).Value);
				Assert.Equal(HandheldSettings.Settings.inputPriority, SteamVR_Actions._default.ReadRawSetPriority(SteamVR_Input_Sources.Any));

				// A second press right away is ignored by a cooldown, but the same press 0.2 s
				// later turns the handheld off.
				Press(SteamVR_Actions.actions.toggle_handheld);
				Engine.Step();
				Assert.True(HandheldManager.HandheldEnabled);
				Engine.Advance(0.2f);
				Press(SteamVR_Actions.actions.toggle_handheld);
				Engine.Step();
				Assert.False(HandheldManager.HandheldEnabled);
				Assert.Equal("handheldDisableClip", SoundManager.Instance.GetComponent<AudioSource>().clip.name);
				Assert.All(new[] { "virtual_handheld_main", "virtual_handheld_top" }, key => Assert.Equal(EVROverlayError.UnknownOverlay, OpenVR.Overlay.FindOverlay(key, ref handle)));

				Press(SteamVR_Actions.actions.handheld_settings);
				Engine.Step();
				Assert.Equal("virtual_handheld_settings", VRRuntime.DashboardOverlay);
			});
		}

		[Fact]
		public void TappingControllersTheSetNumberOfTimesWithinTheTimeoutToggles()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Advance(1.5f);
				// The right controller (device 2) moves to the left one and back.
				void Tap()
				{
					VRRuntime.SetPose(2, new Vector3(-0.2f, 1.1f, 0.3f), Quaternion.identity);
					Engine.Step(2);
					VRRuntime.SetPose(2, new Vector3(0.25f, 1.1f, 0.3f), Quaternion.identity);
					Engine.Step(2);
				}
				Tap();
				var tapSource = Get<AudioSource>(SoundManager.Instance, "tapControllersSrc");
				Assert.Equal("controllerTapClip", tapSource.clip.name);
				// The tap sound plays at 0.8 × 0.8 = 0.64, compared to four decimals.
				Assert.Equal(0.8f * 0.8f, tapSource.volume, 4);
				// With the defaults that MenuTests reads (2 taps within 1.00 s), waiting 1.1 s
				// times out the single tap. The next two taps start a fresh count, and the second
				// one toggles.
				Engine.Advance(1.1f);
				Assert.Equal("tapTimeoutClip", SoundManager.Instance.GetComponent<AudioSource>().clip.name);
				Tap();
				Assert.False(HandheldManager.HandheldEnabled);
				Tap();
				Assert.True(HandheldManager.HandheldEnabled);
			});
		}

		[Fact]
		public void SelectStartOnAPhysicalPadTogglesInPhysicalModeOnlyAndTheUIButtonTogglesBack()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Step();
				void SelectStart()
				{
					Input.SetKey(KeyCode.JoystickButton6, true);
					Input.SetKey(KeyCode.JoystickButton7, true);
					Engine.Step();
					Input.SetKey(KeyCode.JoystickButton6, false);
					Input.SetKey(KeyCode.JoystickButton7, false);
					Engine.Step();
				}
				Input.SetJoystickName(0, "Xbox Controller");
				Engine.Step();
				// The pad's name alone switches to Physical, with auto-detect at its default.
				Assert.Equal(InputMode.Physical, InputModeHandler.ActiveInputMode);
				SelectStart();
				Assert.True(HandheldManager.HandheldEnabled);

				// ToggleHandheld takes effect within the call and updates the button text at once.
				HandheldManager.Instance.ToggleHandheld();
				Assert.False(HandheldManager.HandheldEnabled);
				Assert.Equal("Toggle Handheld On", Get<Text>(HandheldManager.Instance, "toggleHandheldBtnTxt").text);

				// With this setting off, the same button pair no longer toggles.
				HandheldSettings.Instance.ChangeSettingBool("selectStartTogglesHandheld", false);
				SelectStart();
				Assert.False(HandheldManager.HandheldEnabled);
			});
		}
	}
}
