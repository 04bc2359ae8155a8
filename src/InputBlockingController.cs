/*
 * Raises or drops the priority of the default SteamVR action set while the handheld is shown, and
 * releases it while the SteamVR dashboard appears to be open. Dashboard state is inferred from
 * whether the trigger analog action has an active binding. It is polled each FixedUpdate while
 * blocking, detection and the handheld are all on. Handheld toggles and dashboard changes both go
 * through SetBlockingState, which also tells the input simulator. A sprite shows blocking, paused
 * or unknown.
 */
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;

namespace VH
{
	public class InputBlockingController : MonoBehaviour
	{
		[SerializeField] HandheldSettings handheldSettings;
		[SerializeField] InputSimulator inputSim;

		[SerializeField] Image blockingIndicator;
		[SerializeField] Sprite blockingSprite;
		[SerializeField] Sprite blockingPausedSprite;
		[SerializeField] Sprite blockingUnknownSprite;

		private bool dashboardDetected = false;
        private bool doBlockInputs = true;
		private bool doDashboardDetection = true;

        private void Awake()
        {
            HandheldManager.OnHandheldToggled += OnHandheldToggled;
        }

		void Start()
		{
			// The trigger action losing its active binding is taken to mean the dashboard is open.
			dashboardDetected = !SteamVR_Actions.default_trigger_analog.activeBinding;
            UpdateBlockingIcon();
		}

		private void FixedUpdate()
		{
			if (doDashboardDetection && doBlockInputs && HandheldManager.HandheldEnabled)
			{
				DashboardDetection();
			}
		}

		private void OnHandheldToggled(bool handheldEnabled)
		{
			SetBlockingState(handheldEnabled);
		}

		void DashboardDetection()
		{
			// Check to see if dashboard state changed
			bool newDashboardDetected = !SteamVR_Actions.default_trigger_analog.activeBinding;
			if (newDashboardDetected != dashboardDetected)
			{
				dashboardDetected = newDashboardDetected;
				DebugUtilities.Log($"Dashboard Change Detected! Dashboard Open State: {dashboardDetected}");
				DashboardDetected(dashboardDetected);
				// An open dashboard releases the block, and a closed one requests it again.
				SetBlockingState(!dashboardDetected);
			}
		}

		void DashboardDetected(bool isOn)
		{
			if (isOn == true)
			{
				ActionsManager.Instance.DeactivateInputActions();
			}
			else
			{
				ActionsManager.Instance.ActivateInputActions();
			}
		}

		private void UpdateBlockingIcon()
		{
			blockingIndicator.sprite = doDashboardDetection ?
				(dashboardDetected ? blockingPausedSprite : blockingSprite) :
				blockingUnknownSprite;
		}

		/// <summary>
		/// Does nothing while blocking is turned off. A request to block is dropped while a
		/// dashboard is detected and detection is on.
		/// </summary>
		void SetBlockingState(bool state)
		{
			if (doBlockInputs == false)
			{
				return;
			}

			if (state && doDashboardDetection && dashboardDetected)
			{
				return;
			}

			DebugUtilities.Log($"Setting Input Blocking State: {state}");

            try
			{
                // A priority above 0 counts as blocked and 0 as unblocked. If the set already
                // matches the request, the method returns before touching the action set or the
                // simulator. For example, priority 0 with state false returns here.
                int defaultSetPriority = SteamVR_Actions._default.ReadRawSetPriority(SteamVR_Input_Sources.Any);
				bool isDefaultSetEnabled = defaultSetPriority > 0;

				if ((isDefaultSetEnabled && state) || (defaultSetPriority == 0 && !state))
				{
					return;
                }

				int priority = handheldSettings.GetPriority();
				// The set is deactivated before being activated again with the settings priority,
				// or with 0 to unlock.
				SteamVR_Actions._default.Deactivate(SteamVR_Input_Sources.Any);
                SteamVR_Actions._default.Activate(SteamVR_Input_Sources.Any, state ? priority : 0, false);
				
				DebugUtilities.Log(state ?
					$"Attempted To Lock Inputs with priority of: {priority}" :
					$"Attempted to unlock inputs");

				UpdateBlockingIcon();
			}
			catch (System.Exception e)
			{
				DebugUtilities.Log("Failed to block/unblock inputs: " + e.Message);
			}

			// Runs even when the try block threw, but not after any of the early returns above.
			inputSim.DashboardStateChanged(state);
		}

		public void SetDoBlockInputs(bool state)
		{
			// Turning blocking off releases a block in effect; turning it on blocks again while
			// the handheld is shown.
			if (!state) SetBlockingState(false);
			// Unblocking must run before the flag is cleared, because SetBlockingState returns at
			// once when doBlockInputs is false.
			doBlockInputs = state;
			if (state) SetBlockingState(HandheldManager.HandheldEnabled);
		}

		public bool GetDoInputBlocking()
		{
			// True when blocking is on and not paused by a dashboard that detection has seen.
			return doBlockInputs && (!dashboardDetected || !doDashboardDetection);
		}

		/// <summary>
		/// Only the flag and icon change here; the current blocking state is not reapplied.
		/// </summary>
		public void SetDashboardDetection(bool state)
        {
			doDashboardDetection = state;
			UpdateBlockingIcon();
		}

		public bool IsDashboardDetected
		{
			get { return dashboardDetected; }
		}
	}
}
