// Stand-in for the SteamVR overlay plug-in (uOverlayToolkit): an overlay component that registers
// its key with the simulated VR runtime while enabled, is visible while the dashboard shows it, and
// keeps the scale, 3D mode and resolution it is given; a tracked-device handler that each frame places
// the head, hand and custom tracker transforms it is given on the poses of those devices. Nothing is
// rendered.
using System;
using UnityEngine;
using Valve.VR;

namespace uOverlayToolkit
{
	public class OverlayState
	{
		public ulong handle;
		public bool overlayVisible;
	}
}

public class Unity_Overlay : MonoBehaviour
{
	public string overlayKey;
	public uOverlayToolkit.OverlayState overlay = new uOverlayToolkit.OverlayState();
	public bool mouseDown;
	public float scale = 1, resolutionScale = 1;
	public bool sideBySide, sideBySideFlipped;

	public event Action<bool> OnVisibilityChanged;

	bool started;

	// Registered from Start on, so a scene's own overlays are not yet there when its start looks for
	// another running instance in Awake.
	void Start()
	{
		started = true;
		OnEnable();
	}

	void OnEnable()
	{
		if (started) overlay.handle = VRRuntime.RegisterOverlay(overlayKey);
	}

	void OnDisable() => VRRuntime.UnregisterOverlay(overlayKey);

	// Visible while the VR dashboard shows this overlay.
	void Update()
	{
		bool visible = VRRuntime.DashboardOpen && VRRuntime.DashboardOverlay == overlayKey;
		if (overlay.overlayVisible == visible) return;
		overlay.overlayVisible = visible;
		OnVisibilityChanged?.Invoke(visible);
	}

	public void SetScale(float value) => scale = value;

	public void SetOverlayResolutionScale(float value) => resolutionScale = value;

	public void Toggle3DMode(bool on) => sideBySide = on;

	public void Toggle3DModeflipped(bool on) => sideBySideFlipped = on;
}

public class Unity_SteamVR_Handler : MonoBehaviour
{
	public uint customTracker;
	public Transform hmd, leftHand, rightHand, custom;

	public void SetCustomTracker(uint index) => customTracker = index;

	// A device that is not connected leaves its transform where it was.
	void Update()
	{
		if (OpenVR.System == null) return;
		uint head = 0;
		while (head < OpenVR.k_unMaxTrackedDeviceCount && OpenVR.System.GetTrackedDeviceClass(head) != ETrackedDeviceClass.HMD) head++;
		Place(hmd, head);
		Place(leftHand, OpenVR.System.GetTrackedDeviceIndexForControllerRole(ETrackedControllerRole.LeftHand));
		Place(rightHand, OpenVR.System.GetTrackedDeviceIndexForControllerRole(ETrackedControllerRole.RightHand));
		Place(custom, customTracker);
	}

	static void Place(Transform t, uint device)
	{
		if (t && CVRSystem.At(device) is VRRuntime.Device d && d.connected) (t.position, t.rotation) = (d.position, d.rotation);
	}
}
