/*
 * Gives static access to the Unity_Overlay on the scene's VRDashboardHelper object. Initialize
 * must run first: until then DashMenuOverlay is null, so the other properties and the event
 * accessors would throw.
 */
using System;
using UnityEngine;
using Valve.VR;
using uOverlayToolkit;

namespace VH
{
	public class VRDashboardHelper : MonoBehaviour
	{
		public static VRDashboardHelper Instance { get; private set; }
		public static Unity_Overlay DashMenuOverlay { get; private set; }

		public static event Action<bool> OnSettingsOverlayShown
		{
			add => DashMenuOverlay.OnVisibilityChanged += value;
			remove => DashMenuOverlay.OnVisibilityChanged -= value;
		}

		public static void Initialize()
		{
			Instance = FindAnyObjectByType<VRDashboardHelper>();

			// The overlay component must sit on the same GameObject as VRDashboardHelper.
			DashMenuOverlay = Instance.GetComponent<Unity_Overlay>();
		}

		public static bool IsClickingDashboardOverlay => DashMenuOverlay.mouseDown;

		public static bool IsSettingsOverlayVisible => DashMenuOverlay.overlay.overlayVisible;
	}
}
