/*
 * Positions the handheld container, every frame or on demand, by following a tracked transform:
 * the head, either hand, the midpoint of both hands or a custom tracker, optionally smoothed by an
 * XRTransformStabilizer. TrackingSettings events and LoadFromData choose the mode, stabilization
 * strength and offsets. In Auto mode, the mode comes from the handedness passed to
 * SetAutoDetectedHandedness. offsetT holds the transform being followed, and the stabilizer
 * targets that same transform. The per-hand offsets widen with the handheld scale and shift inward
 * when the main screen is narrow.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.Interaction.Toolkit.Inputs;

namespace VH
{
    public class TrackingController : MonoBehaviour
    {
        [SerializeField] private Unity_SteamVR_Handler handler;
    
        [SerializeField] private Transform 
            stabilizer,
            hmdBase, hmdLook, hmdOffset, 
            leftHandTracker, leftHandOffset, 
            rightHandTracker, rightHandOffset, 
            bothHands, bothHandsOffset,
            customTracker, customOffset,
            handheldContainerA, handheldContainerB;
    
        [SerializeField] private GameObject handheld;

        [SerializeField] private Text customIndexNumLabel, autoDetectedLbl;
        
        public static TrackingController Instance { get; private set; }
    
        private ScreensManager screensManager;
        private XRTransformStabilizer stabilizerScript;
        private TrackerMode activeTrackerMode;
        /// <summary>
        /// This is the offset transform the handheld follows. It starts at the HMD offset, and
        /// ChangeOffsetTransform swaps it.
        /// </summary>
        private Transform offsetT;
        
        private Handedness autoDetectedHandedness = Handedness.None;
        private Vector3 positionOffsets = Vector3.zero;
    
        private void Awake()
        {
            // Because the handlers are attached first, they are already in place when
            // TrackingSettings.Initialize runs.
            AddEventSubscribers();

            screensManager = FindAnyObjectByType<ScreensManager>(FindObjectsInactive.Include);
            stabilizerScript = stabilizer.GetComponent<XRTransformStabilizer>();

            offsetT = hmdOffset;
            Instance = this;
            TrackingSettings.Initialize();
        }

        private void Update()
        {
            if (TrackingSettings.GetTransformUpdateMode() == TransformUpdateMode.EveryFrame)
            {
                // This uses Unity's object bool check, which is true only while a handler is
                // assigned and not destroyed.
                if (handler == true)
                {
                    UpdateTrackerPosition();
                }
            }
        }
        
        private void AddEventSubscribers()
        {
            TrackingSettings.OnSetTrackerMode += OnSetTrackerMode;
            TrackingSettings.OnSetAngleStabilization += OnSetAngleStabilization;
            TrackingSettings.OnSetPositionStabilization += OnSetPositionStabilization;
            TrackingSettings.OnSetHandheldScale += OnSetHandheldScale;
        }

        private void OnDestroy()
        {
            TrackingSettings.OnSetTrackerMode -= OnSetTrackerMode;
            TrackingSettings.OnSetAngleStabilization -= OnSetAngleStabilization;
            TrackingSettings.OnSetPositionStabilization -= OnSetPositionStabilization;
            TrackingSettings.OnSetHandheldScale -= OnSetHandheldScale;
        }

        public void LoadFromData(TrackingSettingsData data)
        {
            // The stabilizer is configured first, then the tracker, offsets, HMD distance and
            // custom index are set, and a single position update applies the combined result.
            UpdateStabilizeTrackers();
            stabilizerScript.angleStabilization = data.angleStabilization;
            stabilizerScript.positionStabilization = data.positionStabilization;

            ChangeTracker(data.trackerMode);
            ChangeOffsets();
            ChangeHmdDistance(data.hmdDistance);
            SetCustomTracker(data.trackerIndex);

            UpdateTrackerPosition();
        }
        
        private void OnSetTrackerMode(TrackerMode value)
        {
            ChangeTracker(value);
        }

        private void OnSetAngleStabilization(float value)
        {
            stabilizerScript.angleStabilization = value;
        }

        private void OnSetPositionStabilization(float value)
        {
            stabilizerScript.positionStabilization = value;
        }

        private void OnSetHandheldScale(float value)
        {
            ChangeOffsets();
        }

        private void UpdateTrackerPosition()
        {
            switch(activeTrackerMode)
            {
                case TrackerMode.Auto:
                    AutoChangeTracker();
                break;
                case TrackerMode.BothHands:
                    // Both-hands mode places its transform at the midpoint of the two hands, with
                    // a rotation halfway between theirs.
                    bothHands.position = (leftHandTracker.position + rightHandTracker.position) / 2f;
                    bothHands.rotation = Quaternion.Lerp(leftHandTracker.rotation, rightHandTracker.rotation, 0.5f);
                break;
            }

            bool stabilizeTracker = TrackingSettings.GetStabilizeTrackers();
            
            // With stabilization on, the container follows the smoothed stabilizer instead of the
            // raw offset transform.
            handheldContainerA.position = stabilizeTracker ? stabilizer.position : offsetT.position;

            if (TrackingSettings.GetLookAtMe() == true)
            {
                handheldContainerA.LookAt(hmdBase);
                // LookAt points the container's forward axis at the head, and the local rotation
                // of -90° on X and 180° on Y then reorients it.
                handheldContainerA.Rotate(new Vector3(-90, 180, 0));
            }
            else
            {
                handheldContainerA.rotation = stabilizeTracker ? stabilizer.rotation : offsetT.rotation;
            }
        }
        
        public void ChangeTracker(int newMode)
        {
            ChangeTracker((TrackerMode)newMode);
        }

        public void ChangeTracker(TrackerMode newMode)
        {
            // Auto is never stored as the active mode; it is resolved immediately to a concrete
            // mode from the detected handedness.
            if (newMode == TrackerMode.Auto)
            {
                AutoChangeTracker();
                return;
            }

            SetTrackerMode(newMode);
        }
        
        private void SetTrackerMode(TrackerMode newMode)
        {
            activeTrackerMode = newMode;
            
            VhOscAviParams.SetInt(VhOscAviParam.Tracker_Mode, (int)newMode);
            
            ChangeOffsetTransform(newMode);
        }

        private void ChangeOffsetTransform(TrackerMode newMode)
        {
            switch(newMode)
            {
                case TrackerMode.LeftHandOnly:
                    offsetT = leftHandOffset;
                break;

                case TrackerMode.RightHandOnly:
                    offsetT = rightHandOffset;
                break;

                case TrackerMode.HeadLook:
                    offsetT = hmdOffset;
                break;
                
                case TrackerMode.CustomTracker:
                    offsetT = customOffset;
                break;

                case TrackerMode.BothHands:
                    offsetT = bothHandsOffset;
                break;
            }
            // Modes without a case leave offsetT as it was, but the stabilizer is still retargeted
            // to it.
            UpdateStabilizerTarget();
        }

        private void UpdateStabilizerTarget()
        {
            stabilizerScript.targetTransform = offsetT;
        }

        private void AutoChangeTracker()
        {
            // With no detected handedness, head-look is used.
            TrackerMode newMode = autoDetectedHandedness switch
            {
                Handedness.Both => TrackerMode.BothHands,
                Handedness.Left => TrackerMode.LeftHandOnly,
                Handedness.Right => TrackerMode.RightHandOnly,
                _ => TrackerMode.HeadLook,
            };
            SetTrackerMode(newMode);
        }

        public void HandheldToggled(bool isEnabled)
        {
            // Even when positions are not updated every frame, a toggle repositions the handheld
            // once, unless the update mode is Never.
            if (TrackingSettings.GetTransformUpdateMode() != TransformUpdateMode.Never)
            {
                UpdateTrackerPosition();
            }

            // The stabilizer runs only while stabilization is on and the handheld is enabled.
            stabilizer.gameObject.SetActive(TrackingSettings.GetStabilizeTrackers() && isEnabled);
            handheld.SetActive(isEnabled);
        }
        
        public void UpdateStabilizeTrackers()
        {
            bool stabilizeTrackers = TrackingSettings.GetStabilizeTrackers();
            if (stabilizeTrackers)
            {
                UpdateStabilizerTarget();
            }
            else
            {
                // Without stabilization, the selected mode is applied again, which refreshes
                // offsetT and the stabilizer target.
                ChangeTracker(TrackingSettings.GetTrackerMode());
            }
            stabilizer.gameObject.SetActive(stabilizeTrackers && handheld.activeInHierarchy);
        }
        
        public void ChangeOffsets()
        {
            positionOffsets = new Vector3(TrackingSettings.GetXPosOffset(), TrackingSettings.GetYPosOffset(), TrackingSettings.GetZPosOffset());
            
            float currentScale = TrackingSettings.GetHandheldScale();

            float currScreenWidthRel = screensManager.MainScreenWidth;
            // Screens wider than 16 add no shift, and narrower ones move the hands inward: a width
            // of 12 gives (12 - 16) / 100 = -0.04.
            float xCenterOffsetRel = currScreenWidthRel > 16 ? 0 : (currScreenWidthRel - 16) / 100;

            // With scale 1 and width 12, the X offset is 0.5625 - 0.04 = 0.5225, added for the
            // left hand and subtracted for the right.
            Vector3 handsOffsets = new Vector3(0.5625f * currentScale + xCenterOffsetRel, 0, 0);

            bothHandsOffset.localPosition = positionOffsets;
            leftHandOffset.localPosition = positionOffsets + handsOffsets;
            rightHandOffset.localPosition = positionOffsets - handsOffsets;
            hmdOffset.localPosition = positionOffsets;
            customOffset.localPosition = positionOffsets;
        }
        
        public void ChangeHmdDistance(float distance)
        {
            hmdLook.localPosition = new Vector3(0, 0, distance);
        }

        public void SetCustomTracker(int index)
        {
            // Only indices 0 to 63 are passed on; any other index is logged and ignored.
            if (index < 0 || index > 63)
            {
                DebugUtilities.Log($"Error: tracker index {index} is outside the valid range!");
                return;
            }

            handler.SetCustomTracker((uint)index);
        }

        public void SetAutoDetectedHandedness(Handedness handedness)
        {
            autoDetectedHandedness = handedness;

            string label = handedness switch
            {
                Handedness.Both => "Both Hands",
                Handedness.Left => "Left Hand",
                Handedness.Right => "Right Hand",
                _ => "Head Look",
            };
            // The detected mode is shown inside a rich-text color tag.
            autoDetectedLbl.text = "Auto-Detected (<color=#FFFF00>" + label + "</color>)";

            // Detection changes the tracker only when the selected mode is Auto; otherwise it
            // updates just the label.
            if (TrackingSettings.GetTrackerMode() == TrackerMode.Auto)
            {
                AutoChangeTracker();
            }
        }
    }
}
