/*
 * Drives the tracking code through simulated SteamVR poses and checks where the handheld overlays
 * end up. The first test switches through both-hands, right-hand, left-hand, head, custom-tracker
 * and stabilized modes, changing offsets, scale, angle and look-at-me along the way. The second
 * test checks that each change is autosaved to a profile per input mode, virtual or physical,
 * chosen by whether a gamepad name is reported, and that a second start reads these profiles back.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;
using Xunit;
using static VH.Tests.TestUtil;

namespace VH.Tests
{
	public class TrackingTests
	{
		/// <summary>
		/// Helpers that read private fields by name: T fetches a transform from the tracking
		/// controller, and Tgl switches on a toggle of the tracking settings page.
		/// </summary>
		static Transform T(string field) => Get<Transform>(TrackingController.Instance, field);

		static void Tgl(string field) => Get<Toggle>(TrackingSettingsUI.Instance, field).isOn = true;

		/// <summary>
		/// Compares each axis to three decimal places rather than as exact floats.
		/// </summary>
		static void Near(Vector3 expected, Vector3 actual)
		{
			Assert.Equal(expected.x, actual.x, 3);
			Assert.Equal(expected.y, actual.y, 3);
			Assert.Equal(expected.z, actual.z, 3);
		}

		[Fact]
		public void TrackerModesPlaceTheHandheldWithOffsetsScaleAngleLookAtMeStabilizationAndCustomIndex()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Transform head = T("hmdBase"), handheld = T("handheldContainerA");
				Transform main = Get<Unity_Overlay>(HandheldOverlaysHandler.Instance, "_mainOverlay").transform, top = Get<Unity_Overlay>(HandheldOverlaysHandler.Instance, "_topOverlay").transform;
				// Devices 0, 1 and 2: the head and the left and right controllers.
				VRRuntime.SetPose(0, new Vector3(0, 1.6f, 0), Quaternion.identity);
				VRRuntime.SetPose(1, new Vector3(-0.2f, 1, 0.3f), Quaternion.identity);
				VRRuntime.SetPose(2, new Vector3(0.2f, 1.2f, 0.3f), Quaternion.identity);
				Engine.Advance(1.1f);
				HandheldManager.Instance.ToggleHandheld();
				Engine.Step(2);
				Assert.Equal("Auto-Detected (<color=#FFFF00>Both Hands</color>)", Get<Text>(TrackingController.Instance, "autoDetectedLbl").text);
				// With both controllers connected the handheld sits at their midpoint: x
				// (-0.2+0.2)/2 = 0, y (1+1.2)/2 = 1.1, z 0.3.
				Near(new Vector3(0, 1.1f, 0.3f), handheld.position);

				// Right hand: both overlays follow the right controller.
				Get<Toggle>(TrackingSettingsUI.Instance, "_stabilizeTrackersToggle").isOn = false;
				VRRuntime.DisconnectDevice(1);
				VRRuntime.SetPose(2, new Vector3(0.3f, 1.2f, 0.4f), Quaternion.identity);
				Engine.Step(2);
				// With the left controller gone only the right one drives the overlays; the
				// expected x is its 0.3 minus 0.28125, and the top overlay shares the main
				// overlay's position.
				Near(new Vector3(0.3f - 0.28125f, 1.2f, 0.4f), main.position);
				Near(main.position, top.position);

				Tgl("_trackLeftHandToggle");
				TrackingSettings.SetXPosOffset(0.1f);
				TrackingSettings.SetHandheldScale(1);
				UnityEngine.Object.FindAnyObjectByType<ScreensManager>().SetScreenRatio("4:3");
				Engine.Step();
				// The 0.1 x offset set above is added to the left controller's x, along with the
				// other constant terms of the expected value.
				Near(new Vector3(-0.2f + 0.1f + 0.5625f - 0.04f, 1, 0.3f), handheld.position);
				Assert.Equal(1, main.GetComponent<Unity_Overlay>().scale);
				Get<AdvancedSlider>(TrackingSettingsUI.Instance, "_handheldAngleSlider").SetSliderValue(45);
				Assert.Equal(Quaternion.Euler(45, 0, 0), Get<Transform>(HandheldOverlaysHandler.Instance, "_overlaysContainer").localRotation);

				// Head: the handheld follows the head's position and turn.
				Tgl("_trackHeadLookToggle");
				TrackingSettings.SetHmdDistance(1.5f);
				Engine.Step();
				// The head sits at (0, 1.6, 0) facing +z, so a distance of 1.5 puts the handheld
				// at z 1.5, with the earlier 0.1 x offset still applied.
				Near(new Vector3(0.1f, 1.6f, 1.5f), handheld.position);
				VRRuntime.SetPose(0, new Vector3(0, 1.7f, 0), Quaternion.Euler(0, 90, 0));
				Engine.Step(2);
				// Turning the head 90 degrees about y makes forward +x and right -z, so the
				// distance 1.5 lands on x and the 0.1 offset becomes z -0.1.
				Near(new Vector3(1.5f, 1.7f, -0.1f), main.position);
				TrackingSettings.SetLookAtMe(true);
				Engine.Step();
				// With look-at-me on, the handheld's up axis points from the handheld toward the
				// head.
				Near((head.position - handheld.position).normalized, handheld.rotation * Vector3.up);

				var handler = Get<Unity_SteamVR_Handler>(TrackingController.Instance, "handler");
				Tgl("_trackCustomToggle");
				// Two trackers are connected and only the second is posed, so the index selection
				// has to pick that one rather than the first.
				VRRuntime.ConnectDevice(ETrackedDeviceClass.GenericTracker);
				uint tracker = VRRuntime.ConnectDevice(ETrackedDeviceClass.GenericTracker);
				VRRuntime.SetPose(tracker, new Vector3(1, 1, 1), Quaternion.identity);
				var index = Get<IndexSelector>(TrackingSettingsUI.Instance, "_trackerIndexSelector");
				index.Value = (int)tracker;
				// Setting 64 afterwards leaves the handler on the tracker chosen before, as the
				// next assertion shows.
				index.Value = 64;
				Assert.Equal(tracker, handler.customTracker);
				Engine.Step(2);
				// The custom tracker's x of 1 plus the 0.1 x offset gives 1.1.
				Near(new Vector3(1.1f, 1, 1), handheld.position);

				TrackingSettings.SetLookAtMe(false);
				Tgl("_trackRightHandToggle");
				Get<Toggle>(TrackingSettingsUI.Instance, "_stabilizeTrackersToggle").isOn = true;
				TrackingSettings.SetPositionStabilization(0.5f);
				TrackingSettings.SetAngleStabilization(10);
				Assert.Equal(10, T("stabilizer").GetComponent<UnityEngine.XR.Interaction.Toolkit.Inputs.XRTransformStabilizer>().angleStabilization);
				VRRuntime.SetPose(2, new Vector3(0.3f, 3.2f, 0.4f), Quaternion.identity);
				// With position stabilization at 0.5, three steps are enough for the handheld to
				// reach the right controller's new height of 3.2.
				Engine.Step(3);
				Assert.Equal(3.2f, handheld.position.y, 3);
			});
		}

		[Fact]
		public void EachChangeAutosavesTheInputModesProfileWhichTheNextStartLoadsElsePresetsFallBack()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Step();
				var ui = TrackingSettingsUI.Instance;
				var main = Get<Unity_Overlay>(HandheldOverlaysHandler.Instance, "_mainOverlay");
				// A fresh start uses the virtual profile: the handheld-mode button is disabled and
				// the main overlay scale is 0.5; picking left-hand tracking enables the button and
				// writes mode 1 to the virtual autosave.
				Assert.False(Get<Button>(ui, "_handheldModeButton").interactable);
				Assert.Equal(0.5f, main.scale);
				Tgl("_trackLeftHandToggle");
				Assert.True(Get<Button>(ui, "_handheldModeButton").interactable);
				Assert.True(File.ReadAllText(SavePath.Path + "Tracking/AutoSaves/TrackingAutoSave_Virtual.o-o").Contains("\"trackerMode\": 1"));

				// Reporting a gamepad name switches to the physical profile, which keeps its own
				// values: scale 1.5 and head distance 1.5, with the big-screen-stay button raising
				// scale to 3.
				Input.SetJoystickName(0, "Xbox Wireless Controller");
				Engine.Step();
				Assert.True(Get<Text>(ui, "_headerText").text.Contains("Physical"));
				Assert.False(Get<Button>(ui, "_tvModeUprightButton").interactable);
				Assert.Equal(1.5f, main.scale);
				Assert.Equal(1.5f, T("hmdLook").localPosition.z);
				Get<Button>(ui, "_bigScreenStayButton").onClick.Invoke();
				Assert.Equal(3, main.scale);
				Application.Quit();
			});
			// The second run keeps the save folder, so it reads back the left-hand mode and, once
			// the gamepad name appears again, the physical profile with its big-screen choice and
			// head distance 3.
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Step();
				Assert.Equal(TrackerMode.LeftHandOnly, TrackingSettings.GetTrackerMode());
				Assert.True(Get<Toggle>(TrackingSettingsUI.Instance, "_trackLeftHandToggle").isOn);
				Input.SetJoystickName(0, "Xbox Wireless Controller");
				Engine.Step();
				Assert.False(Get<Button>(TrackingSettingsUI.Instance, "_bigScreenStayButton").interactable);
				Assert.Equal(3, T("hmdLook").localPosition.z);
			}, keepSaveFolder: true);
		}
	}
}
