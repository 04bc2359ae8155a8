/*
 * Connects a tracking-settings panel to the static TrackingSettings setters: each toggle, slider,
 * index selector and preset button forwards its new value, and LoadFromData pushes stored values
 * back into the controls without notifying them. Initialize must run before any control can change
 * a setting, since it registers every listener. Each call to Initialize adds a further set of
 * listeners, so a second call would make each control call its setter twice. The header reflects
 * the active input mode only when UpdateHeaderText is called, and Instance finds the panel lazily
 * and caches it.
 */
using UnityEngine;
using UnityEngine.UI;
using static VH.DebugUtilities;

namespace VH
{
    public class TrackingSettingsUI : MonoBehaviour
    {
        /// <summary>
        /// Cache for Instance; stays null until the getter first runs.
        /// </summary>
        private static TrackingSettingsUI _instance;

        [Header("Header:")]

        [SerializeField] Text _headerText;

        [Header("Update Handheld Transform:")]

        [SerializeField] Toggle _updateEveryFrameToggle;
        [SerializeField] Toggle _updateOnEnableToggle;
        [SerializeField] Toggle _updateNeverToggle;

        [Header("Stabilization:")]

        [SerializeField] Toggle _stabilizeTrackersToggle;
        /// <summary>
        /// AdvancedSlider exposes OnValueChanged and SetValueWithoutNotify, which are used for
        /// every float setting here.
        /// </summary>
        [SerializeField] AdvancedSlider _angleStabilizationSlider;
        [SerializeField] AdvancedSlider _positionStabilizationSlider;

        [Header("Size & Rotation:")]

        [SerializeField] AdvancedSlider _handheldScaleSlider;
        [SerializeField] AdvancedSlider _handheldAngleSlider;
        [SerializeField] Toggle _lookAtMeToggle;

        [Header("Handheld Position Offsets:")]

        [SerializeField] AdvancedSlider _xPosOffsetSlider;
        [SerializeField] AdvancedSlider _yPosOffsetSlider;
        [SerializeField] AdvancedSlider _zPosOffsetSlider;

        [Header("Track Handheld To:")]

        [SerializeField] Toggle _trackAutoDetectedToggle;
        [SerializeField] Toggle _trackLeftHandToggle;
        [SerializeField] Toggle _trackRightHandToggle;
        [SerializeField] Toggle _trackHeadLookToggle;
        [SerializeField] AdvancedSlider _hmdDistanceSlider;
        [SerializeField] Toggle _trackCustomToggle;
        [SerializeField] IndexSelector _trackerIndexSelector;

        [Header("Presets:")]

        [SerializeField] Button _handheldModeButton;
        [SerializeField] Button _bigHandheldModeButton;
        [SerializeField] Button _placeInWorldModeButton;
        [SerializeField] Button _headLockModeButton;
        [SerializeField] Button _tvModeTiltedButton;
        [SerializeField] Button _tvModeUprightButton;
        [SerializeField] Button _bigScreenFollowButton;
        [SerializeField] Button _bigScreenStayButton;

        public static TrackingSettingsUI Instance
        {
            get
            {
                // Unity's overloaded equality treats a destroyed object as null, so a destroyed
                // cached panel triggers a new search; the search also finds inactive panels and
                // yields null if none exists.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<TrackingSettingsUI>(true);
                }

                return _instance;
            }
        }

        public void Initialize()
        {
            InitializeCallbacks();
            UpdateHeaderText();
        }

        /// <summary>
        /// Uses the WithoutNotify setters so the listeners added in InitializeCallbacks do not fire
        /// and write each loaded value straight back to TrackingSettings.
        /// </summary>
        public void LoadFromData(TrackingSettingsData data)
        {
            SetSelectedPreset(data.preset);
            // Each toggle in a mode group is set from one comparison, so only the toggle matching
            // the stored mode is on; for example TransformUpdateMode.Never turns on
            // _updateNeverToggle and clears the other two.
            _updateEveryFrameToggle.SetIsOnWithoutNotify(data.updateTransformMode == TransformUpdateMode.EveryFrame);
            _updateOnEnableToggle.SetIsOnWithoutNotify(data.updateTransformMode == TransformUpdateMode.OnEnable);
            _updateNeverToggle.SetIsOnWithoutNotify(data.updateTransformMode == TransformUpdateMode.Never);
            _stabilizeTrackersToggle.SetIsOnWithoutNotify(data.stabilizeTrackers);
            _angleStabilizationSlider.SetValueWithoutNotify(data.angleStabilization);
            _positionStabilizationSlider.SetValueWithoutNotify(data.positionStabilization);
            _handheldScaleSlider.SetValueWithoutNotify(data.handheldScale);
            _handheldAngleSlider.SetValueWithoutNotify(data.handheldAngle);
            _lookAtMeToggle.SetIsOnWithoutNotify(data.lookAtMe);
            _xPosOffsetSlider.SetValueWithoutNotify(data.xPosOffset);
            _yPosOffsetSlider.SetValueWithoutNotify(data.yPosOffset);
            _zPosOffsetSlider.SetValueWithoutNotify(data.zPosOffset);
            // Tracker mode uses the same pattern: HeadLook turns on only _trackHeadLookToggle and
            // clears the auto, left, right and custom toggles.
            _trackAutoDetectedToggle.SetIsOnWithoutNotify(data.trackerMode == TrackerMode.Auto);
            _trackLeftHandToggle.SetIsOnWithoutNotify(data.trackerMode == TrackerMode.LeftHandOnly);
            _trackRightHandToggle.SetIsOnWithoutNotify(data.trackerMode == TrackerMode.RightHandOnly);
            _trackHeadLookToggle.SetIsOnWithoutNotify(data.trackerMode == TrackerMode.HeadLook);
            // Distance and tracker index are loaded whatever the tracker mode is.
            _hmdDistanceSlider.SetValueWithoutNotify(data.hmdDistance);
            _trackCustomToggle.SetIsOnWithoutNotify(data.trackerMode == TrackerMode.CustomTracker);
            _trackerIndexSelector.SetValueWithoutNotify(data.trackerIndex);
        }

        private void TestSave()
        {
            TrackingSettings.AutoSave();
        }

        /// <summary>
        /// Unity toggles and buttons expose onValueChanged and onClick, while AdvancedSlider and
        /// IndexSelector expose OnValueChanged; each call gives every control exactly one handler.
        /// </summary>
        private void InitializeCallbacks()
        {
            _updateEveryFrameToggle.onValueChanged.AddListener(ToggledUpdateEveryFrame);
            _updateOnEnableToggle.onValueChanged.AddListener(ToggledUpdateOnEnable);
            _updateNeverToggle.onValueChanged.AddListener(ToggledUpdateNever);
            _stabilizeTrackersToggle.onValueChanged.AddListener(ToggledStabilizeTrackers);

            _angleStabilizationSlider.OnValueChanged.AddListener(ChangedAngleStabilization);
            _positionStabilizationSlider.OnValueChanged.AddListener(ChangedPositionStabilization);

            _handheldScaleSlider.OnValueChanged.AddListener(ChangedHandheldScale);

            _handheldAngleSlider.OnValueChanged.AddListener(ChangedHandheldAngle);

            _lookAtMeToggle.onValueChanged.AddListener(ToggledLookAtMe);

            _xPosOffsetSlider.OnValueChanged.AddListener(ChangedXPosOffset);
            _yPosOffsetSlider.OnValueChanged.AddListener(ChangedYPosOffset);
            _zPosOffsetSlider.OnValueChanged.AddListener(ChangedZPosOffset);

            _trackAutoDetectedToggle.onValueChanged.AddListener(ToggledTrackAutoDetected);
            _trackLeftHandToggle.onValueChanged.AddListener(ToggledTrackLeftHand);
            _trackRightHandToggle.onValueChanged.AddListener(ToggledTrackRightHand);
            _trackHeadLookToggle.onValueChanged.AddListener(ToggledTrackHeadLook);

            _hmdDistanceSlider.OnValueChanged.AddListener(ChangedHmdDistance);
            _trackCustomToggle.onValueChanged.AddListener(ToggledTrackCustom);

            _trackerIndexSelector.OnValueChanged.AddListener(ChangedTrackerIndex);

            _handheldModeButton.onClick.AddListener(PressedHandheldMode);
            _bigHandheldModeButton.onClick.AddListener(PressedBigHandheldMode);
            _placeInWorldModeButton.onClick.AddListener(PressedPlaceInWorldMode);
            _headLockModeButton.onClick.AddListener(PressedHeadLockMode);
            _tvModeTiltedButton.onClick.AddListener(PressedTVModeTilted);
            _tvModeUprightButton.onClick.AddListener(PressedTVModeUpright);
            _bigScreenFollowButton.onClick.AddListener(PressedBigScreenFollow);
            _bigScreenStayButton.onClick.AddListener(PressedBigScreenStay);
        }

        /// <summary>
        /// Acts only when turned on: a toggle being switched off fires with false, which is
        /// ignored, so the mode changes only when another mode toggle turns on.
        /// </summary>
        private void ToggledUpdateEveryFrame(bool isOn)
        {
            if (isOn)
            {
                TrackingSettings.SetTransformUpdateMode(TransformUpdateMode.EveryFrame);
            }
        }

        private void ToggledUpdateOnEnable(bool isOn)
        {
            if (isOn)
            {
                TrackingSettings.SetTransformUpdateMode(TransformUpdateMode.OnEnable);
            }
        }

        private void ToggledUpdateNever(bool isOn)
        {
            if (isOn)
            {
                TrackingSettings.SetTransformUpdateMode(TransformUpdateMode.Never);
            }
        }

        /// <summary>
        /// Plain on/off settings pass both states straight through.
        /// </summary>
        private void ToggledStabilizeTrackers(bool isOn)
        {
            TrackingSettings.SetStabilizeTrackers(isOn);
        }

        /// <summary>
        /// Slider values reach TrackingSettings unchanged, with no range check here.
        /// </summary>
        private void ChangedAngleStabilization(float value)
        {
            TrackingSettings.SetAngleStabilization(value);
        }

        private void ChangedPositionStabilization(float value)
        {
            TrackingSettings.SetPositionStabilization(value);
        }

        private void ChangedHandheldScale(float value)
        {
            TrackingSettings.SetHandheldScale(value);
        }

        private void ChangedHandheldAngle(float value)
        {
            TrackingSettings.SetHandheldAngle(value);
        }

        private void ToggledLookAtMe(bool isOn)
        {
            TrackingSettings.SetLookAtMe(isOn);
        }

        private void ChangedXPosOffset(float value)
        {
            TrackingSettings.SetXPosOffset(value);
        }

        private void ChangedYPosOffset(float value)
        {
            TrackingSettings.SetYPosOffset(value);
        }

        private void ChangedZPosOffset(float value)
        {
            TrackingSettings.SetZPosOffset(value);
        }

        /// <summary>
        /// Tracker mode toggles follow the same on-only rule as the update mode toggles.
        /// </summary>
        private void ToggledTrackAutoDetected(bool isOn)
        {
            if (isOn)
            {
                TrackingSettings.SetTrackerMode(TrackerMode.Auto);
            }
        }

        private void ToggledTrackLeftHand(bool isOn)
        {
            if (isOn)
            {
                TrackingSettings.SetTrackerMode(TrackerMode.LeftHandOnly);
            }
        }

        private void ToggledTrackRightHand(bool isOn)
        {
            if (isOn)
            {
                TrackingSettings.SetTrackerMode(TrackerMode.RightHandOnly);
            }
        }

        private void ToggledTrackHeadLook(bool isOn)
        {
            if (isOn)
            {
                TrackingSettings.SetTrackerMode(TrackerMode.HeadLook);
            }
        }

        /// <summary>
        /// Forwarded even when head look is not the selected tracker mode.
        /// </summary>
        private void ChangedHmdDistance(float value)
        {
            TrackingSettings.SetHmdDistance(value);
        }

        /// <summary>
        /// Turning custom on only changes the mode; the index comes from ChangedTrackerIndex or
        /// LoadFromData.
        /// </summary>
        private void ToggledTrackCustom(bool isOn)
        {
            if (isOn)
            {
                TrackingSettings.SetTrackerMode(TrackerMode.CustomTracker);
            }

        }

        /// <summary>
        /// The selected index is forwarded as is, without checking it against the tracker mode.
        /// </summary>
        private void ChangedTrackerIndex(int value)
        {
            TrackingSettings.SetTrackerIndex(value);
        }

        /// <summary>
        /// Preset buttons only call SetPreset; their interactable states change only through
        /// SetSelectedPreset.
        /// </summary>
        private void PressedHandheldMode()
        {
            TrackingSettings.SetPreset(TrackingPreset.HandheldMode);
        }

        private void PressedBigHandheldMode()
        {
            TrackingSettings.SetPreset(TrackingPreset.BigHandheldMode);
        }

        private void PressedPlaceInWorldMode()
        {
            TrackingSettings.SetPreset(TrackingPreset.PlaceInWorldMode);
        }

        private void PressedHeadLockMode()
        {
            TrackingSettings.SetPreset(TrackingPreset.HeadLockMode);
        }

        private void PressedTVModeTilted()
        {
            TrackingSettings.SetPreset(TrackingPreset.TVModeTilted);
        }

        private void PressedTVModeUpright()
        {
            TrackingSettings.SetPreset(TrackingPreset.TVModeUpright);
        }

        private void PressedBigScreenFollow()
        {
            TrackingSettings.SetPreset(TrackingPreset.BigScreenFollow);
        }

        private void PressedBigScreenStay()
        {
            TrackingSettings.SetPreset(TrackingPreset.BigScreenStay);
        }


        /// <summary>
        /// Physical and Virtual get fixed hex colors, and any other mode passes null to Colorize;
        /// for example Virtual yields Tracking Settings for, then the mode colorized with #00FF00,
        /// then Input Mode.
        /// </summary>
        public void UpdateHeaderText()
        {
            // Read at call time, so the header stays stale after a mode switch until this method
            // runs again.
            InputMode inputMode = InputModeHandler.ActiveInputMode;
            string hexColor =
                inputMode == InputMode.Physical ? "#ffa200" :
                inputMode == InputMode.Virtual ? "#00FF00" :
                null;


            _headerText.text = $"Tracking Settings for {TextColors.Colorize(inputMode, hexColor)} Input Mode";
        }

        /// <summary>
        /// Exactly the button whose preset matches becomes non-interactable and the rest are
        /// enabled, so TVModeTilted disables only _tvModeTiltedButton; a value matching none of the
        /// eight leaves all of them enabled.
        /// </summary>
        public void SetSelectedPreset(TrackingPreset preset)
        {
            // Enable all presets, then disable the selected one
            _handheldModeButton.interactable = preset != TrackingPreset.HandheldMode;
            _bigHandheldModeButton.interactable = preset != TrackingPreset.BigHandheldMode;
            _placeInWorldModeButton.interactable = preset != TrackingPreset.PlaceInWorldMode;
            _headLockModeButton.interactable = preset != TrackingPreset.HeadLockMode;
            _tvModeTiltedButton.interactable = preset != TrackingPreset.TVModeTilted;
            _tvModeUprightButton.interactable = preset != TrackingPreset.TVModeUpright;
            _bigScreenFollowButton.interactable = preset != TrackingPreset.BigScreenFollow;
            _bigScreenStayButton.interactable = preset != TrackingPreset.BigScreenStay;
        }
    }
}
