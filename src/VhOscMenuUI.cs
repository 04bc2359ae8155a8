/*
 * Drives the OSC settings panel. Toggles that act at once, for OSC, chatbox, avatar parameters and
 * the advanced panel, call straight into VhOscManager. The chatbox template, title source and
 * update timing are kept as pending static values and reach the manager only through
 * ApplyChatboxSettings, while a label is shown as long as they differ from the saved settings. The
 * class also builds the colored debug status text and keeps one text line per avatar parameter,
 * drawn on screen only while tab 2 of the OSC menu is open. LoadOscSettingsUI sets controls
 * without firing their callbacks, so loading does not call back into the manager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VH
{
    public class VhOscMenuUI : MonoBehaviour
    {
        [SerializeField] private Text oscDebugInfoText;
        [SerializeField] private Text unappliedChangesText;

        [SerializeField] private Text aviParamNameText;

        [SerializeField] private Toggle oscEnabledToggle;
        [SerializeField] private Toggle showAdvancedToggle;
        [SerializeField] private Toggle chatboxEnabledToggle;
        [SerializeField] private Toggle playingVhToggle;
        [SerializeField] private Toggle playingWinTitleToggle;

        [SerializeField] private Toggle aviParamEnabledToggle;

        [SerializeField] private Stepper getTitleFromStepper;
        [SerializeField] private Stepper updMsgWhenStepper;

        [SerializeField] private RectTransform advancedPanelRecT;
        [SerializeField] private GameObject advancedConfigButtons;

        /// <summary>
        /// Builds the preview from the pending template and title source, not the saved ones.
        /// </summary>
        public static string NewChatboxMsg
        {
            get
            {
                return VhOscChatMsgMaker.MakeChatboxMsg(newChatMsgTemplate, newGetTitleFrom);
            }
        }

        /// <summary>
        /// Pending values edited by the UI; they differ from the saved settings until applied.
        /// </summary>
        private static VhOscChatMsgTpl newChatMsgTemplate = VhOscChatMsgTpl.Default;
        private static VhOscGetTitleFrom newGetTitleFrom = VhOscGetTitleFrom.Auto;
        private static VhOscUpdMsgWhen newUpdMsgWhen = VhOscUpdMsgWhen.ManuallyApplied;
        /// <summary>
        /// Result of the last comparison of pending and saved values; drives the label.
        /// </summary>
        private bool unappliedSettings;

        private static VH_OSC_Settings oscSettings_;
        /// <summary>
        /// Fetched lazily from SettingsWrangler the first time a comparison or the advanced toggle
        /// needs it.
        /// </summary>
        private static VH_OSC_Settings OscSettings
        {
            get
            {
                if (oscSettings_ == null)
                {
                    oscSettings_ =
                    (VH_OSC_Settings)SettingsWrangler.GetSettings<VH_OSC_Settings>();
                }
                return oscSettings_;
            }
        }





        private void Awake()
        {
            // Hidden until a pending value differs from the saved one.
            unappliedChangesText.gameObject.SetActive(false);
            // Lets the parameter list redraw or clear itself when the shown tab changes.
            SwitchMenu.Ev_MenuTabChanged += MenuChanged;
        }

        public void LoadOscSettingsUI(VH_OSC_Settings data)
        {
            oscEnabledToggle.SetIsOnWithoutNotify(data.oscEnabled);
            showAdvancedToggle.SetIsOnWithoutNotify(data.showAdvanced);
            // Called directly because SetIsOnWithoutNotify fires no callback; its TrySave does
            // nothing while the manager is still loading.
            ShowAdvancedToggled(data.showAdvanced);

            chatboxEnabledToggle.SetIsOnWithoutNotify(data.chatboxEnabled);
            aviParamEnabledToggle.SetIsOnWithoutNotify(data.aviParamEnabled);
            // Both toggles come from one template, so at most one is on, and a template that is
            // neither leaves both off.
            playingVhToggle.SetIsOnWithoutNotify(data.messageTemplate == VhOscChatMsgTpl.Default);
            playingWinTitleToggle.SetIsOnWithoutNotify(data.messageTemplate == VhOscChatMsgTpl.WindowTitle);

            // Option ids are the enum values cast to int, so stepper option order has to match the
            // enum order.
            getTitleFromStepper.SetOptionId((int)data.getTitleFrom);
            updMsgWhenStepper.SetOptionId((int)data.updMsgWhen);

            SetNewChatMsgTemplate(data.messageTemplate);
            newUpdMsgWhen = data.updMsgWhen;
            // Forced hidden after loading, whatever SetNewChatMsgTemplate computed before
            // newUpdMsgWhen was set.
            unappliedChangesText.gameObject.SetActive(false);
        }

        private static string Colorize(object obj, string hexColor)
        { return TextColors.Colorize(obj, hexColor); }



        /// <summary>
        /// Builds one line per item and joins them. Invalid loop times are shown red, valid ones
        /// white.
        /// </summary>
        public void SetDebugInfoText(VhOscStatus status, VhOscConfigData config, bool chatboxLoopTimeValid, bool avatarsLoopTimeValid)
        {
            List<string> lines = new();

            GetStatusText(status, out string statusTxt, out string colorCode);
            lines.Add("OSC Status: " + Colorize(statusTxt, colorCode));

            lines.Add("Send IP Address: " + config.SendIpAddress);
            lines.Add($"Send Port: {config.SendPort}");

            colorCode = chatboxLoopTimeValid ? "#FFFFFF" : "#FF0000";
            lines.Add("Chatbox Loop Time: " + Colorize($"{config.ChatboxLoopTime} seconds", colorCode));

            colorCode = avatarsLoopTimeValid ? "#FFFFFF" : "#FF0000";
            lines.Add("Avatars Loop Time: " + Colorize($"{config.AvatarsLoopTime} seconds", colorCode));


            // Reading these addresses can trigger the config load on first access through
            // VhOscCoreSender.
            lines.Add("Chatbox Address: " + VhOscCoreSender.ChatboxAddress);
            lines.Add("Parameters Address: " + VhOscCoreSender.ParametersAddress);

            StringFilters.LinesFromArray(out string statusText, lines.ToArray());
            oscDebugInfoText.text = statusText;
        }

        /// <summary>
        /// Used when no config is loaded, so only the status line is shown.
        /// </summary>
        public void SetDebugInfoText(VhOscStatus status)
        {
            GetStatusText(status, out string statusTxt, out string colorCode);
            string statusText = "OSC Status: " + Colorize(statusTxt, colorCode);

            oscDebugInfoText.text = statusText ?? "";
        }

        private void GetStatusText(VhOscStatus status, out string statusTxt, out string colorCode)
        {
            // Errors are red, Shutdown yellow, Disabled gray; any status not listed shows as
            // Undefined in magenta.
            switch (status)
            {
                case VhOscStatus.Disabled:
                    statusTxt = "Disabled";
                    colorCode = "#808080";
                    break;

                case VhOscStatus.Active:
                    statusTxt = "Active";
                    colorCode = "#00FF00";
                    break;

                case VhOscStatus.Error:
                    statusTxt = "Error";
                    colorCode = "#FF0000";
                    break;

                case VhOscStatus.IpAddressError:
                    statusTxt = "IP Error";
                    colorCode = "#FF0000";
                    break;

                case VhOscStatus.PortError:
                    statusTxt = "Port Error";
                    colorCode = "#FF0000";
                    break;

                case VhOscStatus.Shutdown:
                    statusTxt = "Shutting Down...";
                    colorCode = "#FFFF00";
                    break;

                case VhOscStatus.InvalidConfig:
                    statusTxt = "Invalid Config";
                    colorCode = "#FF0000";
                    break;

                default:
                    statusTxt = "Undefined";
                    colorCode = "#FF00FF";
                    break;
            }
        }

        private void SetActiveUnappliedChangesText()
        {
            // For example saved template Default with pending WindowTitle makes this true and
            // shows the label; applying all three pending values hides it again.
            unappliedSettings = (OscSettings.messageTemplate != newChatMsgTemplate) ||
                                (OscSettings.getTitleFrom != newGetTitleFrom) ||
                                (OscSettings.updMsgWhen != newUpdMsgWhen);

            unappliedChangesText.gameObject.SetActive(unappliedSettings);
        }

        /// <summary>
        /// Holds one display line per parameter, keyed by parameter; a newer value replaces the
        /// older line.
        /// </summary>
        private readonly Dictionary<VhOscAviParam, string> paramTexts = new();

        public void SetAviParam(AviParamData data)
        {
            // Dispatch uses the exact runtime type, so subclasses of these two types and any other
            // data type are ignored.
            System.Type dataType = data.GetType();
            if (dataType == typeof(AviParamData_Bool))
            {
                SetAviParam((AviParamData_Bool)data);
                return;
            }
            if (dataType == typeof(AviParamData_Int))
            {
                SetAviParam((AviParamData_Int)data);
            }
        }

        public void SetAviParam(AviParamData_Bool data)
        {
            // True is green and false red; int values below stay white.
            string colorCode = (data.Value == true) ? "#00FF00" : "#FF0000";
            SetParamText(data, VhOscAviParamType.Bool, data.Value, colorCode);
        }

        public void SetAviParam(AviParamData_Int data)
        {
            string colorCode = "#FFFFFF";
            SetParamText(data, VhOscAviParamType.Int, data.Value, colorCode);
        }

        private void SetParamText(AviParamData data, VhOscAviParamType paramType, object value, string statusColor = "#FFFFFF")
        {
            string paramName = GetParamLangName(data.Parameter);
            // The line is the readable name, the quoted parameter name, the type in angle brackets
            // and the value, for example Handheld On: "name" <Bool> = value, each part wrapped by
            // Colorize in its color.
            string paramText = paramName + ": " +
                               "\"" + Colorize(data.Name, "#00FFFF") + "\"" +
                               " <" + Colorize(paramType, "#FFFF00") + ">" +

                               " = " + Colorize(value, statusColor);
            UpdateParamLine(data.Parameter, paramText);
        }

        public static string GetParamLangName(VhOscAviParam param)
        {
            string settingName;

            switch (param)
            {
                case VhOscAviParam.Handheld_On:
                    settingName = "Handheld On";
                    break;

                case VhOscAviParam.Bindings_Profile:
                    settingName = "Bindings Profile";
                    break;

                case VhOscAviParam.Gamepad_Type:
                    settingName = "Gamepad Type";
                    break;

                case VhOscAviParam.Screens_Main:
                    settingName = "Main Screen Enabled";
                    break;

                case VhOscAviParam.Screens_Top:
                    settingName = "Top Screen Enabled";
                    break;

                case VhOscAviParam.Color_Profile:
                    settingName = "Color Profile";
                    break;

                case VhOscAviParam.Tracker_Mode:
                    settingName = "Track Handheld To";
                    break;

                default:
                    settingName = "Error: Not Found!";
                    break;
            }

            return settingName;
        }

        /// <summary>
        /// Static, so every menu instance follows the flag MenuChanged sets.
        /// </summary>
        private static bool doRefreshParamText = false;
        private void UpdateParamLine(VhOscAviParam param, string text)
        {
            // Removing and re-adding keeps one line per parameter. Printing follows Dictionary
            // enumeration, whose order the type does not guarantee.
            if (paramTexts.ContainsKey(param)) { paramTexts.Remove(param); }
            paramTexts.Add(param, text);

            // When the tab is hidden the line is only stored; it is drawn on the next switch to
            // the tab.
            if (doRefreshParamText) { RefreshParamText(); }
        }

        private void RefreshParamText()
        {
            // A header line with the current parameters address comes first, then one line per
            // stored parameter.
            string displayText = "Parameters Address: " + "\"" + Colorize(VhOscCoreSender.ParametersAddress, "#B2A4D4") + "\"" + "\n";

            foreach (KeyValuePair<VhOscAviParam, string> paramText in paramTexts)
            { displayText += paramText.Value + "\n"; }

            AppendDisabledParams(ref displayText);

            aviParamNameText.text = displayText;
        }

        private void AppendDisabledParams(ref string displayText)
        {
            int disabledParams = VhOscAviParams.DisabledParamsCount;
            // For example 3 gives the plural sentence, 1 the singular one, and 0 or less the hint
            // on renaming and disabling parameters.
            string howDisabled =   (disabledParams > 1)  ? $"{disabledParams} parameters are disabled and have been excluded. Poor parameters! :("            :
                                 ((disabledParams == 1) ? "1 parameter is disabled and has been excluded. Poor parameter! :(" :
                                                          "For advanced users: You can rename a parameter by changing its name on the right side in the osc_config file. You can also disable it by setting its name empty (\"\") or null!");
            StringFilters.AddNewLine(ref displayText, Colorize(howDisabled, "#808080"));
        }

        public void UpdateAreAviParamsActive()
        {
            bool canSetAviParams = VhOscManager.CanSetAviParams;
            // Grays the list whenever parameters cannot be sent, for example while OSC is off.
            aviParamNameText.material.color = canSetAviParams ? Color.white : Color.gray;
        }


        private void MenuChanged(TopLevelMenu topMenu, int tabId)
        {
            // Only tab 2 of the OSC menu shows the list; any other tab clears the text.
            doRefreshParamText = (topMenu == TopLevelMenu.OSC) && (tabId == 2);
            if (doRefreshParamText) { RefreshParamText(); }
            else { ClearParamListText(); }
        }

        private void ClearParamListText()
        {
            aviParamNameText.text = string.Empty;
        }



        public void OscEnabledToggled(bool isOn)
        {
            VhOscManager.SetOscEnabled(isOn);
        }

        public void ShowAdvancedToggled(bool isOn)
        {
            // Saved at once, unlike the pending chatbox values.
            OscSettings.showAdvanced = isOn;
            VhOscManager.TrySave();

            if (isOn) { ShowAdvanced(); }
            else { HideAdvanced(); }
        }

        private void ShowAdvanced()
        {
            // Width stays 580; height 265 shows the advanced buttons, 55 in HideAdvanced collapses
            // the panel.
            advancedPanelRecT.sizeDelta = new Vector2(580, 265);
            advancedConfigButtons.SetActive(true);
        }

        private void HideAdvanced()
        {
            advancedPanelRecT.sizeDelta = new Vector2(580, 55);
            advancedConfigButtons.SetActive(false);
        }

        public void EnableChatboxToggled(bool isOn)
        {
            VhOscManager.SetVrcChatboxEnabled(isOn);
        }

        /// <summary>
        /// Switching off does nothing, so the last of the two toggles switched on decides the
        /// pending template.
        /// </summary>
        public void PlayingVhToggled(bool isOn)
        {
            if (isOn)
            { SetNewChatMsgTemplate(VhOscChatMsgTpl.Default); }
        }

        public void PlayingWinTitleToggled(bool isOn)
        {
            if (isOn)
            { SetNewChatMsgTemplate(VhOscChatMsgTpl.WindowTitle); }
        }

        private void SetNewChatMsgTemplate(VhOscChatMsgTpl template)
        {
            // Only the pending value changes; the preview and label are refreshed, but the chatbox
            // keeps the saved template until applied.
            newChatMsgTemplate = template;
            VhOscChatboxPreviews.SetNewMsgText(NewChatboxMsg);
            SetActiveUnappliedChangesText();
        }

        /// <summary>
        /// Only these four controls are locked during shutdown or chatbox removal; the steppers and
        /// other toggles stay usable.
        /// </summary>
        public void SetGuiInteractable(bool interactable)
        {
            oscEnabledToggle.interactable = interactable;
            chatboxEnabledToggle.interactable = interactable;
            playingVhToggle.interactable = interactable;
            playingWinTitleToggle.interactable = interactable;
        }

        public void EnableParamToggled(bool isOn)
        {
            VhOscManager.SetAviParamsEnabled(isOn);
        }

        public void ApplyChatboxSettings()
        {
            // Each setter saves and forwards to the chatbox if one exists; the message is then
            // rebuilt once with all three values.
            VhOscManager.SetChatboxMsgTemplate(newChatMsgTemplate);
            VhOscManager.SetGetTitleFrom(newGetTitleFrom);
            VhOscManager.SetUpdMsgWhen(newUpdMsgWhen);
            VhOscManager.ManuallyUpdateChatboxMsg();

            // Recomputed against the saved settings.
            SetActiveUnappliedChangesText();
        }

        public void ChangeIntSetting(string settingName, int value)
        {
            // Names must match those the UI passes in. Any other name returns early without
            // touching the label.
            switch (settingName)
            {
                case "getTitleFrom":
                    newGetTitleFrom = (VhOscGetTitleFrom)value;
                    break;

                case "oscUpdMsgWhen":
                    newUpdMsgWhen = (VhOscUpdMsgWhen)value;
                    break;

                default:
                    return;
            }

            SetActiveUnappliedChangesText();
        }
    }
}
