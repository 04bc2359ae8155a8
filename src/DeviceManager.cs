/*
 * Tracks which SteamVR controllers hold the left and right hand roles and derives the user's
 * handedness from them. StartListener hooks DeviceConnected to SteamVR's device-connected event.
 * Each controller-class device is identified by its controller-type string: gamepad types are
 * reported to IssueResolver, enabled controllers wait for a role in a coroutine, and disabled ones
 * are cleared by index. Adding or removing a role updates the per-hand fields and the controller
 * count. UpdateHandedness then passes the result to TrackingController, and ChangeControllerType
 * receives the type for that role. Start refreshes both hands' controller types and scans every
 * device slot once for a gamepad.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using Valve.VR;

namespace VH
{
	public class DeviceManager : MonoBehaviour
	{
		private static DeviceManager instance_;
		public static DeviceManager Instance
		{
			get { return CreateInstance(); }
		}

		/// <summary>
		/// Returns the cached instance first. If there is none, it uses a DeviceManager found among
		/// active scene objects, since no FindObjectsInactive argument is passed. Failing that, it
		/// creates a new GameObject carrying the component.
		/// </summary>
		public static DeviceManager CreateInstance()
		{
			if (instance_ != null)
				return instance_;

			var manager = FindAnyObjectByType<DeviceManager>();
            if (manager)
			{
				instance_ = manager;
				return manager;
			}

			instance_ = new GameObject("DeviceManager").AddComponent<DeviceManager>();
			
			return instance_;
		}

		/// <summary>
		/// Stays None until a controller gets a hand role. UpdateHandedness has no branch back to
		/// None, so once both hands disconnect it keeps its last value.
		/// </summary>
		private Handedness userHandedness = Handedness.None;
		public Handedness UserHandedness { get { return userHandedness; } }

		/// <summary>
		/// errorType is what GetControllerType returns when the property read fails, and noneType
		/// marks a hand slot with no controller.
		/// </summary>
		private const string errorType = "E";
		private const string noneType = "None";
		private const string typeGamepad = "gamepad";

		private static ChangeControllerType changeControllerType_;
		private static ChangeControllerType ChangeControllerType
		{
			get
			{
				if (changeControllerType_ != null)
					return changeControllerType_;

				// The search includes inactive objects; if nothing is found the field stays null
				// and the search runs again on the next access.
				changeControllerType_ = FindAnyObjectByType<ChangeControllerType>(FindObjectsInactive.Include);
				return changeControllerType_;
			}
		}

		private static TrackingController trackingController_;
		private static TrackingController TrackingController
		{
			get
			{
				if (trackingController_ != null)
					return trackingController_;

				trackingController_ = FindAnyObjectByType<TrackingController>(FindObjectsInactive.Include);
				return trackingController_;
			}
		}

		/// <summary>
		/// Kept as a running total: it goes up once per hand-role assignment and down once per
		/// matching disable, and is never recomputed from OpenVR.
		/// </summary>
		private static int numOfControllers;
		public static int NumOfControllers { get { return numOfControllers; } }
		/// <summary>
		/// XOR is false when both hands or neither hand is connected, so this is true only with
		/// exactly one hand.
		/// </summary>
		public bool IsOneHanded { get { return isLeftHandConnected ^ isRightHandConnected; } }

		private bool isLeftHandConnected;
		private bool isRightHandConnected;
		/// <summary>
		/// -1 means no device holds that hand; DeviceDisabled compares disconnecting indices
		/// against these fields.
		/// </summary>
		private int leftControllerIndex = -1;
		private int rightControllerIndex = -1;
		private string leftControllerType = noneType;
		private string rightControllerType = noneType;

		void Start()
		{
			ChangeControllerType.UpdateControllerType(Handedness.Both);
			CheckForGamepadAddOn();
		}

		private UnityAction<int, bool> OnDeviceConnected;
		/// <summary>
		/// Connection events reach DeviceConnected only after this is called; Start does not call
		/// it.
		/// </summary>
		public void StartListener()
		{
			OnDeviceConnected += DeviceConnected;
			SteamVR_Events.DeviceConnected.AddListener(OnDeviceConnected);

			DebugUtilities.Log("Listening for new devices...");
		}

		private void CheckForGamepadAddOn()
		{
			// Walks every OpenVR device slot and stops at the first gamepad, so IssueResolver is
			// notified at most once per scan.
			for (uint i = 0; i < OpenVR.k_unMaxTrackedDeviceCount; i++)
			{
				string controllerType = GetControllerType(i);
				if (controllerType == typeGamepad)
				{
					IssueResolver.GamepadAddOnDetected();
					return;
				}
			}
		}

		/// <summary>
		/// Non-controller devices are only logged. A failed type read ends handling before the
		/// enabled check, so such a disconnect leaves the hand slots as they were.
		/// </summary>
		private void DeviceConnected(int index, bool isEnabled)
		{
			uint trackedDeviceIndex = (uint)index;
            ETrackedDeviceClass deviceClass = OpenVR.System.GetTrackedDeviceClass(trackedDeviceIndex);
            if (deviceClass != ETrackedDeviceClass.Controller)
            {
				DebugUtilities.Log($"Device connected with index '{index}' is class '{deviceClass}'");
			}
			else
			{
				string controllerType = GetControllerType(trackedDeviceIndex);
				if (controllerType == errorType)
                    return;

				if (controllerType == typeGamepad)
				{
					IssueResolver.GamepadAddOnDetected();
					return;
				}

				if (isEnabled)
				{
					// A newly connected controller may not have a role yet, so the role is polled
					// rather than read once.
					StartCoroutine(WaitForControllerRole(trackedDeviceIndex, controllerType));
				}
                else
                {
					DeviceDisabled(index);
				}
			}
		}

		/// <summary>
		/// Polls the role once a second with no timeout. Roles other than LeftHand and RightHand
		/// are logged and change nothing. Example: index 3 assigned LeftHand sets
		/// leftControllerIndex to 3, moves the count from 0 to 1, and sets handedness to Left when
		/// the right hand is absent.
		/// </summary>
		private IEnumerator WaitForControllerRole(uint index, string type)
		{
			DebugUtilities.Log($"Waiting for SteamVR to assign a role to '{type}' with index '{index}'");
			ETrackedControllerRole role = ETrackedControllerRole.Invalid;
            while (role == ETrackedControllerRole.Invalid)
			{
				yield return new WaitForSeconds(1f);
                role = OpenVR.System.GetControllerRoleForTrackedDeviceIndex(index);
			}
			
			DebugUtilities.Log($"Assigned role '{role}' to '{type}' with index '{index}'");

			switch (role)
			{
                case ETrackedControllerRole.LeftHand:
					isLeftHandConnected = true;
					leftControllerIndex = (int)index;
					leftControllerType = type;
					break;
                case ETrackedControllerRole.RightHand:
					isRightHandConnected = true;
					rightControllerIndex = (int)index;
					rightControllerType = type;
					break;
				default:
					DebugUtilities.Log($"Controller role '{role}' is not supported.");
					yield break;
			}
			// Reached only for hand roles, because the default case leaves through yield break.
			numOfControllers++;
			
			UpdateHandedness();

			ChangeControllerType.NewControllerConnected(type, role);
		}

		/// <summary>
		/// Only an index currently recorded for a hand is handled; any other index returns with no
		/// state change. The freed role is reported to ChangeControllerType as noneType.
		/// </summary>
		private void DeviceDisabled(int index)
		{
			ETrackedControllerRole role;
			string controllerType;
			if (leftControllerIndex == index)
            {
				role = ETrackedControllerRole.LeftHand;
				isLeftHandConnected = false;
				leftControllerIndex = -1;
				controllerType = leftControllerType;
				leftControllerType = noneType;
			}
			else if (rightControllerIndex == index)
			{
				role = ETrackedControllerRole.RightHand;
				isRightHandConnected = false;
				rightControllerIndex = -1;
				controllerType = rightControllerType;
				rightControllerType = noneType;
			}
			else
			{
				return;
			}

			DebugUtilities.Log($"Disabled '{controllerType}' with index '{index}' and assigned role '{role}'");
			numOfControllers--;
			UpdateHandedness();

			ChangeControllerType.NewControllerConnected(noneType, role);
		}

		/// <summary>
		/// Example: left connected and right not gives Left; both gives Both.
		/// </summary>
		private void UpdateHandedness()
        {
			if (isLeftHandConnected && isRightHandConnected)
			{
				userHandedness = Handedness.Both;
			}
			else if (isLeftHandConnected)
			{
				userHandedness = Handedness.Left;
            }
			else if (isRightHandConnected)
			{
				userHandedness = Handedness.Right;
            }

			TrackingController.SetAutoDetectedHandedness(userHandedness);
		}

		/// <summary>
		/// Returns noneType both when no device holds the role and when the type read fails, so
		/// callers never receive errorType.
		/// </summary>
		public string GetControllerTypeByRole(ETrackedControllerRole controllerRole)
        {
			uint index = OpenVR.System.GetTrackedDeviceIndexForControllerRole(controllerRole);
			if (index == OpenVR.k_unTrackedDeviceIndexInvalid)
			{
				return noneType;
			}

			string controllerType = GetControllerType(index);
			if (controllerType == errorType)
			{
				return noneType;
			}

			return controllerType;
		}

		private string GetControllerType(uint index)
		{
			ETrackedPropertyError error = ETrackedPropertyError.TrackedProp_Success;

			StringBuilder sb = new StringBuilder(255);
            // Reads the controller-type property into a 255-character buffer; any property error
            // is collapsed into errorType.
            OpenVR.System.GetStringTrackedDeviceProperty(index, ETrackedDeviceProperty.Prop_ControllerType_String, sb, 255u, ref error);
			if (error != ETrackedPropertyError.TrackedProp_Success)
			{
				return errorType;
			}
			return sb.ToString();
		}
	}
}
