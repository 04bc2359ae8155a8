/*
 * Holds the active tracking settings and is where other scripts read and change them. LoadData
 * stores a settings object and pushes it to the tracking UI, the tracking controller and the
 * handheld overlays. Each setter writes one field, informs its consumer through an event or a
 * direct TrackingController call, logs, and then runs SettingUpdate, which drops any selected
 * preset and saves. Getters and setters read the stored object without a null check, so LoadData
 * must have run before them.
 */
using System;

namespace VH
{
    /// <summary>
    /// A static class that offers other scripts an interface for
    /// data manipulation for tracking settings.
    /// <br/>
    /// It tells other scripts when to update and saves the current changes
    /// to a json at the end of <see cref="TrackingSettings.SettingUpdate"/>.
    /// </summary>
    public static class TrackingSettings
    {
        const string NullSettingsMessage = "Tracking settings should not be null!";

        /// <summary>
        /// Null until LoadData stores an object.
        /// </summary>
        static TrackingSettingsData _currentSettings;
        static TrackingSettingsData CurrentSettings
        {
            get => _currentSettings;
            set => _currentSettings = value;
        }

        /// <summary>
        /// Sets up the tracking UI first, then loads the tracking profile for whichever input mode
        /// is active.
        /// </summary>
        public static void Initialize()
        {
            TrackingSettingsUI.Instance.Initialize();
            AutoLoad();
        }

        public static void AutoLoad()
        {
            TrackingProfileHandler.LoadTrackingProfile(InputModeHandler.ActiveInputMode);
        }

        /// <summary>
        /// Pushes the data to the consumers below but fires none of the OnSet events and does not
        /// itself save or clear the preset.
        /// </summary>
        public static void LoadData(TrackingSettingsData data)
        {
            CurrentSettings = data;

            TrackingSettingsUI.Instance.LoadFromData(data);
            TrackingController.Instance.LoadFromData(data);
            HandheldOverlaysHandler.Instance.SetHandheldOverlayScale(data.handheldScale);
            HandheldOverlaysHandler.Instance.SetHandheldOverlayAngle(data.handheldAngle);
        }

        public static void AutoSave()
        {
            // Before any LoadData there is nothing to save, so this only logs and returns.
            if (CurrentSettings == null)
            {
                DebugUtilities.Log("Error: attempted to save null tracking settings");
                return;
            }

            DebugUtilities.Log("Performing tracking settings auto save...");
            TrackingProfileHandler.AutoSaveTrackingSettings(CurrentSettings);
        }

        /// <summary>
        /// A hand edit means the values no longer match a preset, so the preset is reset to None in
        /// the data and in the UI before saving. Example: with a preset selected,
        /// SetHandheldScale(1.2) stores 1.2, marks the preset None and saves.
        /// </summary>
        static void SettingUpdate()
        {
            if (_currentSettings.preset != TrackingPreset.None)
            {
                _currentSettings.preset = TrackingPreset.None;
                TrackingSettingsUI.Instance.SetSelectedPreset(TrackingPreset.None);
            }

            AutoSave();
        }

        //Demands
        public static event Action<TrackerMode> OnSetTrackerMode;
        /// <summary>
        /// Each event is raised after its field is stored, so a handler reading the getter sees the
        /// new value.
        /// </summary>
        public static event Action<float> OnSetAngleStabilization;
        public static event Action<float> OnSetPositionStabilization;
        public static event Action<float> OnSetHandheldScale;
        public static event Action<float> OnSetHandheldAngle;

        //Gets and Sets

        #region Preset

        public static TrackingPreset GetPreset() => CurrentSettings.preset;

        /// <summary>
        /// Unlike the field setters, this skips SettingUpdate: TrackingProfileHandler loads the
        /// preset, AutoSave writes whatever CurrentSettings then holds, and the preset is not reset
        /// to None.
        /// </summary>
        public static void SetPreset(TrackingPreset value)
        {
            TrackingProfileHandler.LoadTrackingPreset(value);
            DebugUtilities.Log($"Set tracking preset to: {value}");
            AutoSave();
        }

        #endregion

        #region Toggles and Updates

        public static TransformUpdateMode GetTransformUpdateMode() => CurrentSettings.updateTransformMode;

        /// <summary>
        /// Only stores and saves; no consumer is told of the new update mode here.
        /// </summary>
        public static void SetTransformUpdateMode(TransformUpdateMode value)
        {
            CurrentSettings.updateTransformMode = value;
            DebugUtilities.Log($"Set tracking transform update mode to: {value}");
            SettingUpdate();
        }

        public static bool GetStabilizeTrackers() => CurrentSettings.stabilizeTrackers;

        public static void SetStabilizeTrackers(bool value)
        {
            CurrentSettings.stabilizeTrackers = value;
            // The field is written before the controller is told, so a controller reading the
            // getter gets the new value.
            TrackingController.Instance.UpdateStabilizeTrackers();
            DebugUtilities.Log($"Set stabilize trackers to: {value}");
            SettingUpdate();
        }

        public static float GetAngleStabilization() => CurrentSettings.angleStabilization;

        public static void SetAngleStabilization(float value)
        {
            CurrentSettings.angleStabilization = value;
            // Invoke is skipped when no handler is subscribed; the value is still stored and
            // saved.
            OnSetAngleStabilization?.Invoke(value);
            DebugUtilities.Log($"Set angle stabilization to: {value}");
            SettingUpdate();
        }

        public static float GetPositionStabilization() => CurrentSettings.positionStabilization;

        public static void SetPositionStabilization(float value)
        {
            CurrentSettings.positionStabilization = value;
            OnSetPositionStabilization?.Invoke(value);
            DebugUtilities.Log($"Set position stabilization to: {value}");
            SettingUpdate();
        }

        public static float GetHandheldScale() => CurrentSettings.handheldScale;

        public static void SetHandheldScale(float value)
        {
            CurrentSettings.handheldScale = value;
            OnSetHandheldScale?.Invoke(value);
            DebugUtilities.Log($"Set handheld scale to: {value}");
            SettingUpdate();
        }

        public static float GetHandheldAngle() => CurrentSettings.handheldAngle;

        public static void SetHandheldAngle(float value)
        {
            CurrentSettings.handheldAngle = value;
            OnSetHandheldAngle?.Invoke(value);
            DebugUtilities.Log($"Set handheld angle to: {value}");
            SettingUpdate();
        }

        #endregion

        #region Advanced Settings

        public static bool GetLookAtMe() => CurrentSettings.lookAtMe;

        public static void SetLookAtMe(bool value)
        {
            CurrentSettings.lookAtMe = value;
            DebugUtilities.Log($"Set look-at-me to: {value}");
            SettingUpdate();
        }

        public static float GetXPosOffset() => CurrentSettings.xPosOffset;

        public static void SetXPosOffset(float value)
        {
            CurrentSettings.xPosOffset = value;
            // ChangeOffsets receives no value; all three offset setters write their field first
            // and share this call.
            TrackingController.Instance.ChangeOffsets();
            DebugUtilities.Log($"Set x pos offset to: {value}");
            SettingUpdate();
        }

        public static float GetYPosOffset() => CurrentSettings.yPosOffset;

        public static void SetYPosOffset(float value)
        {
            CurrentSettings.yPosOffset = value;
            TrackingController.Instance.ChangeOffsets();
            DebugUtilities.Log($"Set y pos offset to: {value}");
            SettingUpdate();
        }

        public static float GetZPosOffset() => CurrentSettings.zPosOffset;

        public static void SetZPosOffset(float value)
        {
            CurrentSettings.zPosOffset = value;
            TrackingController.Instance.ChangeOffsets();
            DebugUtilities.Log($"Set z pos offset to: {value}");
            SettingUpdate();
        }

        public static TrackerMode GetTrackerMode() => CurrentSettings.trackerMode;

        public static void SetTrackerMode(TrackerMode value)
        {
            CurrentSettings.trackerMode = value;
            OnSetTrackerMode?.Invoke(value);
            DebugUtilities.Log($"Set tracker mode to: {value}");
            SettingUpdate();
        }

        public static float GetHmdDistance() => CurrentSettings.hmdDistance;

        public static void SetHmdDistance(float value)
        {
            CurrentSettings.hmdDistance = value;
            // Unlike the offsets, the distance is passed to the controller directly as well as
            // stored.
            TrackingController.Instance.ChangeHmdDistance(value);
            DebugUtilities.Log($"Set hmd distance to: {value}");
            SettingUpdate();
        }

        public static int GetTrackerIndex() => CurrentSettings.trackerIndex;

        public static void SetTrackerIndex(int value)
        {
            CurrentSettings.trackerIndex = value;
            // The index goes to the controller as given; no range check happens here.
            TrackingController.Instance.SetCustomTracker(value);
            DebugUtilities.Log($"Set tracker index to: {value}");
            SettingUpdate();
        }

        #endregion
    }
}
