/*
 * Wraps the OpenVR checks that VH_Startup runs before initializing anything. These cover whether
 * an OpenVR system is available, whether another instance's settings overlay already exists, and
 * the SteamVR runtime start. A failed check requests a quit with a matching message itself, so
 * callers only need the boolean.
 */
using UnityEngine;
using Valve.VR;

namespace VH
{
    public class VH_Startup_SteamVR
    {
        public static bool CheckForOpenVR()
        {
            if (OpenVR.System != null)
            {
                DebugUtilities.Log("OpenVR Initialized");
                return true;
            }
            else
            {
                DebugUtilities.Log("Failed to initialize OpenVR. Quitting with error message...");
                VH_Shutdown.QuitWithMessage(QuitMessage.InitializeOpenVRFailure);
                return false;
            }
        }

        public static bool CheckForExistingOverlay()
        {
            ulong overlayHandle = 0;
            // Any result other than UnknownOverlay, including a successful find, is treated as an
            // existing instance and triggers the quit.
            EVROverlayError error = OpenVR.Overlay.FindOverlay("virtual_handheld_settings", ref overlayHandle);
            //we need this check since we can't just close the app ourselves
            if (error != EVROverlayError.UnknownOverlay)
            {
                DebugUtilities.Log("Found an existing instance of the Virtual Handheld Settings overlay. Quitting with error message...");
                VH_Shutdown.QuitWithMessage(QuitMessage.OverlayAlreadyExists);
                return true;
            }
            else
            {
                DebugUtilities.Log("Could not find an existing Virtual Handheld Settings overlay instance; Task failed successfully!");
                return false;
            }
        }

        public static void InitializeRuntime()
        {
            SteamVR.Initialize();
        }
    }
}
