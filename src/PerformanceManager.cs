/*
 * Overrides the SteamVR supersampling scale while handheld mode and resolution scaling are both
 * on, and puts back the user's own values when either is turned off. HandheldEnabled,
 * SetDoVrResolutionScaling and ChangeVrResolutionScale change shared state and then call
 * UpdateVrResolutionScaling, which saves the user's settings once before overriding and restores
 * them afterwards. One instance is reached through Instance, which finds or creates it.
 */
using UnityEngine;
using UnityEngine.UI;

using Valve.VR;

namespace VH
{
    public class PerformanceManager : MonoBehaviour
    {
        [SerializeField]
        private Text resolutionScaleValTxt;

        private bool isHandheldEnabled;

        private bool doVrResolutionScaling;

        /// <summary>
        /// Scale applied while overriding; 0.5 shows on the label as "50%".
        /// </summary>
        private float vrResolutionScale = 0.5f;

        /// <summary>
        /// True only between a successful GetUserSettings and the next RestoreUserSettings, so a
        /// second read cannot overwrite the saved user values with this class's own override.
        /// </summary>
        private bool hasStoredUserSettings;
        private bool storedResolutionScaleOverride;
        private float storedResolutionScale = 1.0f;

        private static PerformanceManager instance_;
        public static PerformanceManager Instance
        {
            get { return CreateInstance(); }
        }

        /// <summary>
        /// Returns the cached instance, else one already in the scene, else a new GameObject with
        /// the component added; each path stores the result so later calls return it directly.
        /// </summary>
        public static PerformanceManager CreateInstance()
        {
            if (instance_ != null)
                return instance_;

            PerformanceManager obj = FindAnyObjectByType<PerformanceManager>();
            if (obj)
            {
                instance_ = obj;
                return obj;
            }

            GameObject container = new GameObject("Performance Manager");
            instance_ = container.AddComponent<PerformanceManager>();
            return instance_;
        }

        // Awake is called when initializing the script.
        private void Awake()
        {
            UpdateVrResolutionScaleValTxt();
        }

        public void HandheldEnabled(bool state)
        {
            isHandheldEnabled = state;
            UpdateVrResolutionScaling();
            // Scaling is re-evaluated and a sound played on every call, even when the state is
            // unchanged.
            SoundManager.Instance.PlaySoundEffect(state ? SoundEffect.HandheldEnable : SoundEffect.HandheldDisable);
        }


        public void SetDoVrResolutionScaling(bool doScaling)
        {
            doVrResolutionScaling = doScaling;
            
            UpdateVrResolutionScaling();
        }

        // Changes the VR rendering resolution to the given scale
        public void ChangeVrResolutionScale(float scale)
        {
            vrResolutionScale = scale;

            UpdateVrResolutionScaling();

            UpdateVrResolutionScaleValTxt();
        }

        private void UpdateVrResolutionScaling()
        {
            // Enable render scaling whenever handheld mode is enabled
            // Use the performance slider scale to get the desired render scale
            if (!isHandheldEnabled || !doVrResolutionScaling)
            {
                // If nothing was saved, RestoreUserSettings returns at once, so turning off either
                // switch repeatedly changes nothing.
                RestoreUserSettings();
                return;
            }

            // The user's values are read only once per override period, so values this class wrote
            // are not saved as the user's.
            if (!hasStoredUserSettings)
            {
                GetUserSettings();
            }

            SetResolutionScaleOverride(true);
            SetVrResolutionScale(vrResolutionScale);
        }

        private void SetVrResolutionScale(float scale)
        {
            EVRSettingsError settingsError = EVRSettingsError.None;

            // Errors come back through settingsError and are only logged, so the caller cannot
            // tell whether the write took effect.
            OpenVR.Settings.SetFloat("steamvr", "supersampleScale", scale, ref settingsError);
            if (settingsError != EVRSettingsError.None)
            {
                DebugUtilities.Log($"Failed to set the VR Resolution Scale: {settingsError}");
                return;
            }

            DebugUtilities.Log($"Set the VR Resolution Scale to '{scale}'");
        }

        private void SetResolutionScaleOverride(bool setting)
        {
            EVRSettingsError settingsError = EVRSettingsError.None;

            OpenVR.Settings.SetBool("steamvr", "supersampleManualOverride", setting, ref settingsError);
            if (settingsError != EVRSettingsError.None)
            {
                DebugUtilities.Log($"Failed to set the VR Resolution Scale Override: {settingsError}");
                return;
            }

            DebugUtilities.Log($"Set the VR Resolution Scale Override to '{setting}'");
        }

        private void GetUserSettings()
        {
            EVRSettingsError settingsError = EVRSettingsError.None;

            // If either read fails the method returns with hasStoredUserSettings still false, so
            // the next UpdateVrResolutionScaling call tries the read again.
            storedResolutionScaleOverride = OpenVR.Settings.GetBool("steamvr", "supersampleManualOverride", ref settingsError);
            if (settingsError != EVRSettingsError.None)
            {
                DebugUtilities.Log($"Failed to get the Resolution Scale Override: {settingsError}");
                return;
            }

            storedResolutionScale = OpenVR.Settings.GetFloat("steamvr", "supersampleScale", ref settingsError);
            if (settingsError != EVRSettingsError.None)
            {
                DebugUtilities.Log($"Failed to get the VR Resolution Scale: {settingsError}");
                return;
            }

            DebugUtilities.Log("Got the user's resolution settings!");
            hasStoredUserSettings = true;
        }

        /// <summary>
        /// Clearing the flag afterwards lets the next override save fresh user values.
        /// </summary>
        public void RestoreUserSettings()
        {
            if (!hasStoredUserSettings) return;

            DebugUtilities.Log("Restoring user resolution settings...");

            SetResolutionScaleOverride(storedResolutionScaleOverride);
            SetVrResolutionScale(storedResolutionScale);

            hasStoredUserSettings = false;
        }

        private void UpdateVrResolutionScaleValTxt()
        {
            // For example a scale of 1.25 gives 125, shown with no decimals as "125%".
            float valText = vrResolutionScale * 100;

            // A manager created in code has no label to fill.
            if (resolutionScaleValTxt == null) return;
            resolutionScaleValTxt.text = $"{valText:N0}%";
        }
    }
}
