/*
 * Forwards window-control and message-box requests to the Windows helper classes, logging each
 * message box request first. InitWindowHandle must run before the minimize, hide and restore
 * calls, since those act on the handle it captures.
 */
namespace VH
{
    public class OS_API
    {
        public static void InitWindowHandle()
        {
            // get handle on the main window
            WinApiBridge.InitWindowHandle();
        }

        public static void MinimizeSelf()
        {
            WinApiBridge.MinimizeSelf();
        }

        public static void HideSelf()
        {
            WinApiBridge.HideSelf();
        }

        public static void RestoreSelf()
        {
            WinApiBridge.RestoreSelf();
        }

        public static void ShowMessageBox(string message, string caption)
        {
            DebugUtilities.Log($"Showing message box with message \"{message}\" and caption \"{caption}\"");

            WinSystemMessageBox.ShowMessageBox(message, caption);
        }

        /// <summary>
        /// Same as the two-argument overload, but passes the message type on so the helper can
        /// choose an icon.
        /// </summary>
        public static void ShowMessageBox(string message, string caption, OSMessageType type)
        {
            DebugUtilities.Log($"Showing message box with message \"{message}\" and caption \"{caption}\" of type {type}");

            WinSystemMessageBox.ShowMessageBox(message, caption, type);
        }
    }
}
