/*
 * Backs the help panel: each button opens an external page or the support email in the desktop's
 * default handler, or copies the address to the clipboard, and then shows a matching confirmation
 * line. Enabling the panel hides and clears that line, so an old message does not reappear.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VH
{
    public class HelpMenuController : MonoBehaviour
    {
        [SerializeField] Text confirmationText;
        const string helpEmail = "help@support.example";

        void OnEnable()
        {
            ShowConfirmationMessage(false, "");
        }

        public void PressedDiscordButton()
        {
            Application.OpenURL("https://chat.example/invite");
            ShowConfirmationMessage(true, "Opened server invite on your desktop!");
        }

        public void PressedSteamButton()
        {
            Application.OpenURL("https://community.example/discussions/");
            ShowConfirmationMessage(true, "Opened discussions page on your desktop!");
        }

        public void PressedCopyButton()
        {
            GUIUtility.systemCopyBuffer = helpEmail;
            ShowConfirmationMessage(true, "Copied email address to clipboard!");
        }

        public void PressedOpenEmailButton()
        {
            Application.OpenURL($"mailto:{helpEmail}");
            ShowConfirmationMessage(true, "Opened email address on your desktop!");
        }

        /// <summary>
        /// Passing false hides the text object and empties it.
        /// </summary>
        private void ShowConfirmationMessage(bool showMessage, string message = "")
        {
            confirmationText.gameObject.SetActive(showMessage);
            confirmationText.text = message;
        }
    }
}
