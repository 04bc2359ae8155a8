/*
 * Runs the title bar buttons: help opens the help menu, while minimize, close and restore pass
 * straight to VH_System. On minimize the restore button replaces minimize and close, the help
 * button slides left, and restore starts grey and non-interactable until
 * SetRestoreButtonInteractable enables it again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VH
{
    public class TitleBarButtons : MonoBehaviour
    {
        public static TitleBarButtons Instance { get; private set; }

        [SerializeField] Button helpButton;
        [SerializeField] Button minimizeButton;
        [SerializeField] Button closeButton;
        [SerializeField] Button restoreButton;

        /// <summary>
        /// Anchored positions for the help button; the minimized one sits 40 units further left and
        /// is used while the restore button is shown.
        /// </summary>
        readonly Vector3 helpButtonDefaultPos = new Vector3(-50, 0, 0);
        readonly Vector3 helpButtonMinimizedPos = new Vector3(-90, 0, 0);

        static readonly Color LightGreen = new Color(0.75f, 1f, 0.5f);

        public static void Initialize()
        {
            Instance = FindAnyObjectByType<TitleBarButtons>(FindObjectsInactive.Include);
            Instance.InitInstance();
        }

        void InitInstance()
        {
            VH_System.OnWindowMinimized += OnWindowMinimized;
            helpButton.onClick.AddListener(PressedHelpButton);
            minimizeButton.onClick.AddListener(PressedMinimizeButton);
            closeButton.onClick.AddListener(PressedCloseButton);
            restoreButton.onClick.AddListener(PressedRestoreButton);
        }

        public static void OnWindowMinimized(bool minimized)
        {
            // Disabling before showing keeps the restore button unusable from its first frame;
            // restoring the window leaves its interactable state alone.
            if (minimized) SetRestoreButtonInteractable(false);
            Instance.SetRestoreButtonActive(minimized);
        }

        public void PressedHelpButton()
        {
            SettingsUIController.SetRootMenu(TopLevelMenu.Help);
        }

        public void PressedMinimizeButton()
        {
            VH_System.PressedMinimizeButton();
        }

        public void PressedCloseButton()
        {
            VH_System.PressedCloseButton();
        }

        public void PressedRestoreButton()
        {
            VH_System.PressedRestoreButton();
        }

        void SetRestoreButtonActive(bool value)
        {
            restoreButton.gameObject.SetActive(value);
            minimizeButton.gameObject.SetActive(!value);
            closeButton.gameObject.SetActive(!value);
            MoveHelpButton(value);
        }

        void MoveHelpButton(bool restoreButtonActive)
        {
            helpButton.GetComponent<RectTransform>().anchoredPosition = restoreButtonActive ? helpButtonMinimizedPos : helpButtonDefaultPos;
        }

        public static void SetRestoreButtonInteractable(bool value)
        {
            Button btn = Instance.restoreButton;
            btn.interactable = value;
            Color color = value ? LightGreen : Color.gray;
            btn.GetComponentInChildren<Text>(true).color = color;
            // Index 1 is the second Image found, searching the button's own object first and then
            // its children, inactive ones included; with fewer than two Images this throws.
            btn.GetComponentsInChildren<Image>(true)[1].color = color;
        }
    }
}
