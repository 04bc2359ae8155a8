/*
 * Shows Windows Forms message boxes, mapping the app's message type to a standard icon.
 */
using System.Windows.Forms;
using UnityEngine;

namespace VH
{
    public class WinSystemMessageBox
    {
        public static void ShowMessageBox(string message, string caption)
        {
            MessageBox.Show(message, caption);
        }

        public static void ShowMessageBox(string message, string caption, OSMessageType type)
        {
            // Any type value not listed falls back to no icon, the same as Normal.
            MessageBoxIcon icon = type switch
            {
                OSMessageType.Normal => MessageBoxIcon.None,
                OSMessageType.Warning => MessageBoxIcon.Warning,
                OSMessageType.Error => MessageBoxIcon.Error,
                OSMessageType.Info => MessageBoxIcon.Information,
                _ => MessageBoxIcon.None,
            };
            // Only an OK button is offered, and the dialog result is not returned.
            MessageBox.Show(message, caption, MessageBoxButtons.OK, icon);
        }
    }
}
