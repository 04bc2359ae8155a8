/*
 * Handles application exit. Static helpers mark the app as quitting and hand off to
 * HandheldSettings, optionally after an OS message box that explains why. OnApplicationQuit runs
 * the final cleanup of the OSC avatar parameter, the chatbox and the system tray icon. IsQuitting
 * is shared by both paths, so a later quit request shows no further message.
 */
using UnityEngine;
using System.Threading;

namespace VH
{
    public class VH_Shutdown : MonoBehaviour
    {
        public static bool IsQuitting { get; private set; }

        /// <summary>
        /// Stop the application.
        /// </summary>
        public static void QuitApplication()
        {
            IsQuitting = true;
            HandheldSettings.Instance.QuitApplication();
        }

        /// <summary>
        /// Stop the application, after showing an OSMessage box with a reason to quit.
        /// </summary>
        public static void QuitWithMessage(QuitMessage message, object error = null)
        {
            // A quit already under way returns early, so only the first reason is ever shown to
            // the user.
            if (IsQuitting) { return; }
            string msg;
            string title;
            OSMessageType type;
            // The default branch covers QuitMessage.Default and any value without its own case.
            switch (message)
            {
                default:
                    msg = "The application will now exit.";
                    title = "Quit Message";
                    type = OSMessageType.Normal;
                    break;
                case QuitMessage.InitializeOpenVRFailure:
                    msg = "Could not initialize OpenVR! Please make sure that a compatible VR runtime is installed and running, and that " +
                        "your VR headset is turned on and connected before launching this app.";
                    title = "No VR?";
                    type = OSMessageType.Error;
                    break;
                case QuitMessage.OverlayAlreadyExists:
                    msg = "Error: An instance of VH is already running!";
                    title = "There in an imposter among us";
                    type = OSMessageType.Error;
                    break;
                case QuitMessage.FileAccessError:
                    msg = "File access error: Could not access VH save data!\n\n" +
                          "If you have OneDrive configured to back up your Documents folder: " +
                          "\n- Make sure you are online and logged in to OneDrive" +
                          "\n- Right-click the \"\\Documents\\My Games\\Virtual Handheld\" folder and turn on \"Always keep on this device\"" +
                          "\n- Consider excluding the Documents folder from OneDrive backup";
                    title = "The Rat Stole My Documents!";
                    type = OSMessageType.Error;
                    break;
            }

            // The error object is appended through string interpolation, so an exception, for
            // example, adds its text after a blank line.
            if(error != null)
            { msg = $"{msg}\n\nError: {error}"; }

            msg += "\n\nClick \"OK\" or close this window to exit.";
            // The box is shown before QuitApplication is called, so the message comes first in the
            // exit sequence.
            OS_API.ShowMessageBox(msg, "[VH] " + title, type);
            QuitApplication();
        }

        //singleton messiness
        private void OnApplicationQuit()
        {
            // Set here as well because exit can also start outside QuitApplication, for example
            // when the window is closed.
            IsQuitting = true;
            // Clears the Handheld_On OSC avatar parameter before the chatbox and tray are torn
            // down.
            SendHandheldOffParam();
            HideAndDestroyChatbox();
            WinSystemTray.Quitting();
        }

        #region osc shiz

        const int ChatboxSleepTime = 1000;
        private static void HideAndDestroyChatbox()
        {
            VhOscChatbox chatbox = VhOscChatbox.Instance;
            if (chatbox == null) { return; }
            // Sleeping blocks the calling thread for one second, since ChatboxSleepTime is in
            // milliseconds, before the chatbox is forced hidden.
            if (chatbox.ChatboxTooEarly)
            {
                //let the final typing indicator go through
                Thread.Sleep(ChatboxSleepTime);
            }
            chatbox.ForceHideAndDestroy();
        }

        private static void SendHandheldOffParam()
        {
            VhOscAviParams.SetBool(VhOscAviParam.Handheld_On, false);
        }

        #endregion
    }
}
