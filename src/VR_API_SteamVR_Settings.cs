/*
 * Reads and writes two SteamVR settings through OpenVR.Settings. Global input from overlays is
 * stored as globalActionSetPriority in the steamvr section, and theater mode is stored as
 * autoShowGameTheater in the dashboard section. The public Get and Set methods dispatch on
 * SteamVR_Setting to one reader or writer per setting, and every access logs whether OpenVR
 * reported an error. Errors are only logged, never returned, so callers get a bare bool or
 * nothing.
 */
using Valve.VR;

namespace VH
{
    public class VR_API_SteamVR_Settings
    {
        /// <summary>
        /// Key name within the dashboard section, shared by the theater mode reader and writer.
        /// </summary>
        private const string k_pch_Dashboard_AutoShowGameTheater = "autoShowGameTheater";

        #region general setting access

        public static bool GetSteamVRSetting(SteamVR_Setting setting)
        {
            bool value;
            switch (setting)
            {
                // Covers any SteamVR_Setting value without its own case; the caller receives
                // false, which cannot be told apart from a setting that is off.
                default:
                    DebugUtilities.Log($"Error getting SteamVR setting: {setting} is not a valid SteamVR setting!");
                    value = false;
                    break;
                case SteamVR_Setting.GlobalInput:
                    value = CheckGlobalInputs();
                    break;
                case SteamVR_Setting.TheaterMode:
                    value = CheckTheaterMode();
                    break;
            }
            return value;
        }

        public static void SetSteamVRSetting(SteamVR_Setting setting, bool value)
        {
            switch (setting)
            {
                // Unknown settings are logged and nothing is written.
                default:
                    DebugUtilities.Log($"Error setting SteamVR setting: {setting} is not a valid SteamVR setting!");
                    break;
                case SteamVR_Setting.GlobalInput:
                    SetGlobalInput(value);
                    break;
                case SteamVR_Setting.TheaterMode:
                    SetTheaterMode(value);
                    break;
            }
        }

        #endregion

        #region specific settings

        //Check if Canvas to Overlay inputs are enabled in SteamVR (must be)
        static bool CheckGlobalInputs()
        {
            EVRSettingsError error = EVRSettingsError.None;
            bool isOn = OpenVR.Settings.GetBool("steamvr", "globalActionSetPriority", ref error);

            // The read value is returned whether or not an error occurred; only the log shows a
            // failed read.
            if (error == EVRSettingsError.None)
            {
                DebugUtilities.Log("The SteamVR setting 'Enable global input from overlays (Experimental)' is: " + (isOn ? "on" : "off"));
            }
            else
            {
                DebugUtilities.Log(string.Format("Attempt to read 'Enable global input from overlays (Experimental)' returned with an error: {0}", (object)error));
            }
            //return is specific to function
            return isOn;
        }

        static void SetGlobalInput(bool value)
        {
            EVRSettingsError error = EVRSettingsError.None;
            // Failure is reported only through the ref error argument, which must be assigned
            // before the call and is checked right after it.
            OpenVR.Settings.SetBool("steamvr", "globalActionSetPriority", value, ref error);

            if (error == EVRSettingsError.None)
            {
                DebugUtilities.Log("Attempt to set 'Enable global input from overlays (Experimental)' returned with no error");
            }
            else
            {
                DebugUtilities.Log(string.Format("Attempt to set 'Enable global input from overlays (Experimental)' returned with an error: {0}", (object)error));
            }
        }

        private static bool CheckTheaterMode()
        {
            EVRSettingsError error = EVRSettingsError.None;
            bool isOn = OpenVR.Settings.GetBool("dashboard", k_pch_Dashboard_AutoShowGameTheater, ref error);

            if (error == EVRSettingsError.None)
            {
                DebugUtilities.Log("The Dashboard setting 'autoShowGameTheater' is: " + (isOn ? "on" : "off"));
            }
            else
            {
                DebugUtilities.Log(string.Format("Attempt to read 'autoShowGameTheater' returned with an error: {0}", (object)error));
            }
            //return is specific to the function
            return isOn;
        }

        /// <summary>
        /// Unlike the other three accessors, this one is public, so theater mode can be written
        /// without going through SetSteamVRSetting.
        /// </summary>
        public static void SetTheaterMode(bool value)
        {
            EVRSettingsError error = EVRSettingsError.None;
            OpenVR.Settings.SetBool("dashboard", k_pch_Dashboard_AutoShowGameTheater, value, ref error);

            if (error == EVRSettingsError.None)
            {
                DebugUtilities.Log("Attempt to turn set 'autoShowGameTheater' returned with no error");
            }
            else
            {
                DebugUtilities.Log(string.Format("Attempt to set 'autoShowGameTheater' returned with an error: {0}", (object)error));
            }
        }

        #endregion
    }
}
