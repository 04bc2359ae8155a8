/*
 * Keeps tracking settings tied to the input mode: on each mode change it loads that mode's
 * autosave into TrackingSettings, falls back to a preset file when JsonFileHandler returns null,
 * then refreshes the settings header. AutoSaveTrackingSettings writes the autosave for the active
 * mode under the same file name pattern the loader reads.
 */
using UnityEngine;

namespace VH
{
	public class TrackingProfileHandler : MonoBehaviour
	{
		void Awake()
		{
			InputModeHandler.OnInputModeChanged += OnInputModeChanged;
		}

		void OnDestroy()
		{
			// The event is static, so without this it would keep calling a destroyed handler.
			InputModeHandler.OnInputModeChanged -= OnInputModeChanged;
		}

		void OnInputModeChanged(InputMode mode)
		{
			DebugUtilities.Log($"TrackingProfileHandler received OnInputModeChanged: {mode}");

			LoadTrackingProfile(mode);

			TrackingSettingsUI.Instance.UpdateHeaderText();
		}

		public static void LoadTrackingProfile(InputMode mode)
		{
			// Path to an input mode's autosave
			string path = $"{SavePath.Path}/Tracking/AutoSaves/TrackingAutoSave_{mode}.o-o";

			DebugUtilities.Log($"Loading tracking profile for {mode} Input Mode from path '{path}'");

			// File for the active input mode
			var data = JsonFileHandler.LoadDataFile<TrackingSettingsData>(path);

			// If the file at the input mode's autosave path isn't found / is corrupted
			if (data == null)
			{
				// Fallback to this preset file instead
				var preset =
					mode == InputMode.Virtual ? TrackingPreset.HandheldMode :
					mode == InputMode.Physical ? TrackingPreset.TVModeUpright :
					TrackingPreset.None;

				DebugUtilities.Log($"Tracking profile data for {mode} Input Mode returned null. Using '{preset}' preset.");

				LoadTrackingPreset(preset);

				return;
			}

			// File LOADED successfully
			DebugUtilities.Log($"Tracking settings data returned not null");

			TrackingSettings.LoadData(data);
		}

		public static void AutoSaveTrackingSettings(TrackingSettingsData data)
		{
			// The mode is read at save time, so the file lands under whichever mode is active
			// then; its name must match the one LoadTrackingProfile builds.
			var mode = InputModeHandler.ActiveInputMode;

			string fileName = $"TrackingAutoSave_{mode}.o-o";

			string directory = $"{SavePath.Path}/Tracking/AutoSaves/";

			if (!JsonFileHandler.SaveDataFile(data, fileName, directory))
			{
				DebugUtilities.Log($"Failed to save '{fileName}' to '{directory}'");
			}
			else
			{
				DebugUtilities.Log($"Successfully saved '{fileName}' to '{directory}'");
			}
		}

		public static void LoadTrackingPreset(TrackingPreset preset)
		{
			string path = $"{Application.dataPath}/StreamingAssets/TrackingPresets/{preset}.o-o";

			DebugUtilities.Log($"Loading tracking preset '{preset}' from path '{path}'");

			var data = JsonFileHandler.LoadDataFile<TrackingSettingsData>(path);

			if (data == null)
			{
				// On failure nothing is loaded and the current TrackingSettings stay as they were.
				DebugUtilities.Log("Error: Tracking preset data returned null");
				return;
			}

			DebugUtilities.Log($"Tracking settings data returned not null");
			TrackingSettings.LoadData(data);
		}
	}
}
