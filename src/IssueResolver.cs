/*
 * Checks two VR runtime settings at startup and lists each problem as a row with one button, then
 * hides itself once every row is gone. Initialize stores the scene instance and must run before
 * OnStart or GamepadAddOnDetected, both of which go through Instance. Rows live in a dictionary
 * keyed by issue, which blocks duplicates and whose count decides visibility. Each button handler
 * applies its fix or records the choice, then removes its row; when the last row goes, the input
 * message changes and the intro text returns.
 */
using System.Collections.Generic;
using UnityEngine;
using static VH.DebugUtilities;

namespace VH
{
    public class IssueResolver : MonoBehaviour
    {
        /// <summary>
        /// Set only by Initialize and null until then.
        /// </summary>
        public static IssueResolver Instance { get; private set; }

        /// <summary>
        /// The prefab must carry an IssueResolverItem component, because AddIssueItem uses the
        /// GetComponent result without checking it.
        /// </summary>
        [SerializeField] GameObject itemPrefab;
        [SerializeField] Transform listContent;

        /// <summary>
        /// One row per issue: the key check in AddIssueItem prevents duplicates, and the count
        /// decides whether the panel stays visible.
        /// </summary>
        readonly Dictionary<ResolverIssue, IssueResolverItem> issueResolverItems;
        readonly Dictionary<ResolverIssue, string> issueResolverMessages;
        readonly Dictionary<IssueButtonType, string> issueButtonTexts;
        Color lightGreen;

        public static void Initialize()
        {
            Instance = FindObjectOfType<IssueResolver>(true);
        }

        public static void OnStart()
        {
            Instance.CheckForIssues();
        }

        private void CheckForIssues()
        {
            if (VR_API_SteamVR_Settings.GetSteamVRSetting(SteamVR_Setting.GlobalInput) is false)
            {
                AddIssueItem(ResolverIssue.GlobalInput, IssueButtonType.AutoFix).OnMainButtonPressed += PressedFixGlobalInput;
            }
            if (VR_API_SteamVR_Settings.GetSteamVRSetting(SteamVR_Setting.TheaterMode) is true)
            {
                AddIssueItem(ResolverIssue.TheaterMode, IssueButtonType.AutoFix).OnMainButtonPressed += PressedFixTheaterMode;
            }

            // Runs after both checks, so finding no issues hides the panel and brings back the
            // intro text.
            if (issueResolverItems.Count > 0)
            {
                IssuesFound();
            }
            else
            {
                SetIssueResolverActive(false);
            }
        }

        private void IssuesFound()
        {
            SetIssueResolverActive(true);
            FindObjectOfType<InputVisualizer>(true).SetInputMessage(InputMessages.InputIssue);
        }

        private void AllIssuesFixed()
        {
            FindObjectOfType<InputVisualizer>(true).SetInputMessage(InputMessages.InputIssuesFixed);
            SetIssueResolverActive(false);
        }

        private void SetIssueResolverActive(bool value)
        {
            // The panel and the intro text are always shown oppositely: true shows the panel and
            // hides the intro.
            gameObject.SetActive(value);
            WelcomeMenuUI.SetIntroTextActive(!value);
        }

        private IssueResolverItem AddIssueItem(ResolverIssue issue, IssueButtonType type)
        {
            // A repeated issue returns null and creates no second row; AddGamepadAddOnIssue relies
            // on this to ignore repeat detections.
            if (issueResolverItems.ContainsKey(issue))
            {
                // Issue item with this issue is already added
                return null;
            }

            IssueResolverItem issueItem = Instantiate(itemPrefab, listContent).GetComponent<IssueResolverItem>();

            // Set item values
            issueItem.messageText.text = GetIssueMessage(issue);
            ButtonText issueButton = GetIssueButton(type);
            issueItem.SetButtonText(issueButton);

            issueResolverItems.Add(issue, issueItem);

            return issueItem;

        }

        private string GetIssueMessage(ResolverIssue issue)
        {
            if (issueResolverMessages.TryGetValue(issue, out string value))
            {
                return value;
            }

            return "Error: Issue resolver message not found!";
        }

        private ButtonText GetIssueButton(IssueButtonType type)
        {
            ButtonText issueButton = new();

            if (issueButtonTexts.TryGetValue(type, out string value))
            {
                issueButton.text = value;
            }
            else
            {
                issueButton.text = "Error!";
            }

            // AutoFix gets light green, Ignore gets white and any other type gets red; for example
            // AutoFix yields the label Auto and Fix on two lines in light green, while an unmapped
            // type shows Error! in red.
            issueButton.textColor = type switch
            {
                IssueButtonType.AutoFix => lightGreen,
                IssueButtonType.Ignore => Color.white,
                _ => Color.red
            };

            return issueButton;
        }

        private void RemoveIssueItem(ResolverIssue issue)
        {
            if (issueResolverItems.TryGetValue(issue, out IssueResolverItem issueItem))
            {
                GameObject issueItemObject = issueItem.gameObject;
                // The row is deactivated first because Destroy takes effect only at the end of the
                // frame, so the row vanishes at once.
                issueItemObject.SetActive(false);
                Destroy(issueItemObject);
                issueResolverItems.Remove(issue);
            }

            // This is checked even when the issue was not listed, so removing any issue from an
            // already empty list still runs AllIssuesFixed.
            if (issueResolverItems.Count == 0)
                AllIssuesFixed();
        }

        private void PressedFixGlobalInput()
        {
            VR_API_SteamVR_Settings.SetSteamVRSetting(SteamVR_Setting.GlobalInput, true);
            RemoveIssueItem(ResolverIssue.GlobalInput);
        }

        private void PressedFixTheaterMode()
        {
            VR_API_SteamVR_Settings.SetSteamVRSetting(SteamVR_Setting.TheaterMode, false);
            RemoveIssueItem(ResolverIssue.TheaterMode);
        }

        /// <summary>
        /// Static, so once set it stays set for every later GamepadAddOnDetected call, across
        /// instances.
        /// </summary>
        private static bool ignoreGamepadAddOn;

        private void PressedIgnoreGamepadAddOn()
        {
            Log("Ignoring Gamepad Add-On...");
            ignoreGamepadAddOn = true;
            RemoveIssueItem(ResolverIssue.GamepadAddOn);
        }

        /// <summary>
        /// Entry point for detection from outside this class; it does nothing after the user
        /// pressed Ignore, and otherwise adds the row through Instance.
        /// </summary>
        public static void GamepadAddOnDetected()
        {
            if (ignoreGamepadAddOn)
                return;

            Log("Gamepad Add-On detected!");
            Instance.AddGamepadAddOnIssue();
        }

        private void AddGamepadAddOnIssue()
        {
            IssueResolverItem gamepadAddOnIssue = AddIssueItem(ResolverIssue.GamepadAddOn, IssueButtonType.Ignore);
            // Null means the row is already listed, so no second handler is attached and
            // IssuesFound is not repeated.
            if (gamepadAddOnIssue == null)
                return;

            gamepadAddOnIssue.OnMainButtonPressed += PressedIgnoreGamepadAddOn;

            // Shows the panel again even if the startup checks had hidden it.
            IssuesFound();
        }

        /// <summary>
        /// The dictionaries are filled here because readonly fields can only be assigned in a
        /// constructor, and so they exist before any other method reads them.
        /// </summary>
        public IssueResolver()
        {
            issueResolverItems = new();

            issueResolverMessages = new()
        {
            { ResolverIssue.GlobalInput, "The SteamVR setting \"Enable global input from overlays (Experimental)\" is turned off. This must be turned on for input blocking to work correctly. Press \"Auto Fix\" to fix this issue." },
            { ResolverIssue.TheaterMode, "\"Present Non - VR Applications on Theater Screen Upon Launch\" is turned on. This may cause issues with overlay input priority. Press \"Auto Fix\" to disable this." },
            { ResolverIssue.GamepadAddOn, "The \"Gamepad Support\" Add-On may cause binding conflicts and is not recommended to be used with this app. Go to <i>SteamVR Settings > Startup / Shutdown > MANAGE ADD-ONS</i> to disable it, then restart SteamVR." }
        };

            issueButtonTexts = new()
        {
            { IssueButtonType.AutoFix, "Auto\nFix" },
            { IssueButtonType.Ignore, "Ignore" }
        };

            lightGreen = new Color(0.75f, 1f, 0.5f);
        }
    }

    /// <summary>
    /// Label and color carried from GetIssueButton to IssueResolverItem.SetButtonText.
    /// </summary>
    public class ButtonText
    {
        public string text;
        public Color textColor;
    }
}
