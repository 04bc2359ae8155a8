/*
 * Keeps the controller type chosen for each hand and makes the settings UI match it: the per-hand
 * layout diagram and input groups shown, the layout label, a trackpad footnote and the
 * quick-preset buttons. Types arrive either from NewControllerConnected while auto-update is on,
 * or from a two-step UI flow: SetControllerType stores a pending type, then SetControllerHand
 * assigns it to one or both hands. Every path writes controllerTypeL or controllerTypeR first and
 * then calls UpdateControllerType. That method toggles the GameObjects for the changed hands and
 * then refreshes the text, footnote and presets from both stored types.
 */
using UnityEngine;
using Valve.VR;
using uWindowCapture;
using UnityEngine.UI;
using OscCore;
using System;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Nefarius.ViGEm.Client.Targets.Xbox360;
using Kirurobo;

namespace VH
{
    /// <summary>
    /// Its only state is the two hand types and a pending selection. Every visible element is a
    /// serialized reference, so each field below must be assigned in the Inspector before any
    /// update method runs, or the SetActive and text calls on it will fail.
    /// </summary>
    public class ChangeControllerType : MonoBehaviour
    {
        /// <summary>
        /// Used only for UpdateIntroText; the auto-update flag is read from
        /// HandheldSettings.Instance instead.
        /// </summary>
        [SerializeField] private HandheldSettings handheldSettings;
        [SerializeField] private Text layoutLabel;
        [SerializeField] private Text selectPresetTxt;
        [SerializeField] private Text gamepad1Txt;
        [SerializeField] private Text gamepad2Txt;
        [SerializeField] private GameObject quickPresetsObj;
        [SerializeField] private GameObject controllerTypes;
        [SerializeField] private GameObject controllerHands;
        [SerializeField] private GameObject controllerInputs;
        /// <summary>
        /// Paired left and right layout diagrams. After SetActiveLayoutObjects runs for a hand,
        /// exactly one of that hand's six is active, or none when its type is "None".
        /// </summary>
        [SerializeField] private GameObject oculusLayoutL;
        [SerializeField] private GameObject oculusLayoutR;
        [SerializeField] private GameObject viveLayoutL;
        [SerializeField] private GameObject viveLayoutR;
        [SerializeField] private GameObject winmrG1LayoutL;
        [SerializeField] private GameObject winmrG1LayoutR;
        [SerializeField] private GameObject indexLayoutL;
        [SerializeField] private GameObject indexLayoutR;
        [SerializeField] private GameObject winmrG2LayoutL;
        [SerializeField] private GameObject winmrG2LayoutR;
        [SerializeField] private GameObject allLayoutL;
        [SerializeField] private GameObject allLayoutR;
        /// <summary>
        /// Per-hand input-group overlays, switched on and off by the capability flags chosen in
        /// SetActiveLayoutObjects.
        /// </summary>
        [SerializeField] private GameObject triggerGripL;
        [SerializeField] private GameObject triggerGripR;
        [SerializeField] private GameObject primarySecondaryL;
        [SerializeField] private GameObject primarySecondaryR;
        [SerializeField] private GameObject menuButtonL;
        [SerializeField] private GameObject menuButtonR;
        [SerializeField] private GameObject stickClickL;
        [SerializeField] private GameObject stickClickR;
        [SerializeField] private GameObject joystickL;
        [SerializeField] private GameObject joystickR;
        [SerializeField] private GameObject thumbrestL;
        [SerializeField] private GameObject thumbrestR;
        [SerializeField] private GameObject trackpadL;
        [SerializeField] private GameObject trackpadR;
        [SerializeField] private GameObject TRNotAvailableLbl;

        [Space(10), Header("Presets"), Space(10)]
        private string controllerTypeL = typeNone;
        private string controllerTypeR = typeNone;
        /// <summary>
        /// "None" is both a raw type and its own short label, so the same comparison works before
        /// and after ConvertControllerTypeString.
        /// </summary>
        private const string typeNone = "None";
        /// <summary>
        /// Holds the type picked by SetControllerType until SetControllerHand uses it. The value
        /// "Auto" makes SetControllerHand read each hand's type from DeviceManager instead of
        /// copying this string.
        /// </summary>
        private string setType = null;
        

        /// <summary>
        /// Called with a newly connected device's type and role. The intro text refreshes on every
        /// call, but the stored type changes only while DoAutoUpdateType is set. Roles other than
        /// left or right hand are logged and leave both types as they were.
        /// </summary>
        public void NewControllerConnected(string type, ETrackedControllerRole role)
        {
            handheldSettings.UpdateIntroText();
            if (!HandheldSettings.Instance.DoAutoUpdateType) return;
            Handedness handedness;
            switch (role)
            {
                case ETrackedControllerRole.LeftHand:
                    controllerTypeL = type;
                    handedness = Handedness.Left;
                    break;
                case ETrackedControllerRole.RightHand:
                    controllerTypeR = type;
                    handedness = Handedness.Right;
                    break;
                default:
                    DebugUtilities.Log($"Newly connected controller type \"{type}\" role ({role}) is not handed!");
                    return;
            }
            UpdateControllerType(handedness);
        }

        public void UpdateControllerType(Handedness handedness)
        {
            // None means no hand changed, so the method returns before redrawing anything, the
            // label included.
            if (handedness == Handedness.None) return;
            switch (handedness)
            {
                case Handedness.Both:
                    SetActiveLayoutObjects(Handedness.Left);
                    SetActiveLayoutObjects(Handedness.Right);
                    break;
                case Handedness.Left:
                    SetActiveLayoutObjects(Handedness.Left);
                    break;
                case Handedness.Right:
                    SetActiveLayoutObjects(Handedness.Right);
                    break;
            }
            // These three read both stored types, not only the changed hand, so they run once
            // after the layout objects and see the combined state.
            UpdateLayoutText();
            UpdateFootnotes();
            UpdateQuickPresets();
        }

        /// <summary>
        /// Works in three steps: pick the stored type for the hand, map it to one set of layout and
        /// capability flags, then apply those flags to that hand's objects. Both and None pick no
        /// type and return without touching anything.
        /// </summary>
        private void SetActiveLayoutObjects(Handedness handedness)
        {
            string typeString;
            switch (handedness)
            {
                case Handedness.Left:
                    typeString = controllerTypeL;
                    break;
                case Handedness.Right:
                    typeString = controllerTypeR;
                    break;
                default:
                    return;
            }
            bool vive, index, touch, winG1, winG2, unknown, triggers, face, system, menu, stickClick, stick, thumbrest, trackpad;
            // "None" hides every diagram and input group. Any unrecognized string falls to
            // default, which shows the combined all-inputs diagram with every group on. A null
            // type also lands in default; that happens when SetControllerHand runs before any
            // SetControllerType.
            switch (typeString)
            {
                case "vive_controller":
                    vive = true; index = false; touch = false; winG1 = false; winG2 = false; unknown = false;
                    triggers = true; face = false; system = true; menu = true; stickClick = false; stick = false; thumbrest = true; trackpad = true;
                    break;
                case "knuckles":
                    vive = false; index = true; touch = false; winG1 = false; winG2 = false; unknown = false;
                    triggers = true; face = true; system = true; menu = true; stickClick = true; stick = true; thumbrest = true; trackpad = true;
                    break;
                case "oculus_touch":
                    vive = false; index = false; touch = true; winG1 = false; winG2 = false; unknown = false;
                    triggers = true; face = true; system = false; menu = false; stickClick = true; stick = true; thumbrest = true; trackpad = false;
                    break;
                case "holographic_controller":
                    vive = false; index = false; touch = false; winG1 = true; winG2 = false; unknown = false;
                    triggers = true; face = false; system = true; menu = true; stickClick = false; stick = true; thumbrest = true; trackpad = true;
                    break;
                case "hpmotioncontroller":
                    vive = false; index = false; touch = false; winG1 = false; winG2 = true; unknown = false;
                    triggers = true; face = true; system = true; menu = false; stickClick = true; stick = true; thumbrest = false; trackpad = false;
                    break;
                case typeNone:
                    vive = false; index = false; touch = false; winG1 = false; winG2 = false; unknown = false;
                    triggers = false; face = false; system = false; menu = false; stickClick = false; stick = false; thumbrest = false; trackpad = false;
                    break;
                default:
                    vive = false; index = false; touch = false; winG1 = false; winG2 = false; unknown = true;
                    triggers = true; face = true; system = true; menu = true; stickClick = true; stick = true; thumbrest = true; trackpad = true;
                    break;
            }
            // Only the requested hand's objects change; the other hand's overlays keep whatever
            // its last call set.
            switch (handedness)
            {
                case Handedness.Left:
                    viveLayoutL.SetActive(vive);
                    indexLayoutL.SetActive(index);
                    oculusLayoutL.SetActive(touch);
                    winmrG1LayoutL.SetActive(winG1);
                    winmrG2LayoutL.SetActive(winG2);
                    allLayoutL.SetActive(unknown);
                    triggerGripL.SetActive(triggers);
                    primarySecondaryL.SetActive(face);
                    menuButtonL.SetActive(menu);
                    stickClickL.SetActive(stickClick);
                    joystickL.SetActive(stick);
                    thumbrestL.SetActive(thumbrest);
                    trackpadL.SetActive(trackpad);
                    break;
                case Handedness.Right:
                    viveLayoutR.SetActive(vive);
                    indexLayoutR.SetActive(index);
                    oculusLayoutR.SetActive(touch);
                    winmrG1LayoutR.SetActive(winG1);
                    winmrG2LayoutR.SetActive(winG2);
                    allLayoutR.SetActive(unknown);
                    triggerGripR.SetActive(triggers);
                    primarySecondaryR.SetActive(face);
                    menuButtonR.SetActive(menu);
                    stickClickR.SetActive(stickClick);
                    joystickR.SetActive(stick);
                    thumbrestR.SetActive(thumbrest);
                    trackpadR.SetActive(trackpad);
                    break;
            }
        }

        /// <summary>
        /// Builds the label from short type names. With L "knuckles" and R "None" it reads "Index
        /// Left Layout"; with L "oculus_touch" and R "knuckles" it reads "Oculus+Index Layout";
        /// with both "None" it reads "None Layout".
        /// </summary>
        private void UpdateLayoutText()
        {
            string label;
            if (controllerTypeL == controllerTypeR)
            {
                label = GetShortTypeString() + " Layout";
            }
            else
            {
                if (controllerTypeL == typeNone)
                {
                    label = GetShortTypeString(Handedness.Right) + " Right Layout";
                }
                else if (controllerTypeR == typeNone)
                {
                    label = GetShortTypeString(Handedness.Left) + " Left Layout";
                }
                else
                {
                    label = GetShortTypeString(Handedness.Left) + "+" + GetShortTypeString(Handedness.Right) + " Layout";
                }
            }
            layoutLabel.text = label;
        }

        /// <summary>
        /// Checks the raw strings, so the note follows either hand whether the layout is matched,
        /// one-handed or mixed.
        /// </summary>
        private void UpdateFootnotes()
        {
            // Show Trackpad Limitations note
            TRNotAvailableLbl.SetActive(controllerTypeL == "oculus_touch" || controllerTypeR == "oculus_touch");
        }

        /// <summary>
        /// Picks the preset list from how the two types combine. Equal types, both "None" included,
        /// use the two-hand list. When exactly one hand is "None", the one-hand list is used and
        /// GetShortTypeString() yields the held hand's short type. Two different real types hide
        /// the presets. The prompt text is reset first so a message from an earlier branch does not
        /// linger.
        /// </summary>
        private void UpdateQuickPresets()
        {
            selectPresetTxt.text = "Select a preset to get started...";
            if (controllerTypeL == controllerTypeR)
            {
                UpdatePresetsBothHands(GetShortTypeString());
            }
            else if (controllerTypeL == typeNone || controllerTypeR == typeNone)
            {
                UpdatePresetsOneHand(GetShortTypeString());
            }
            else
            {
                selectPresetTxt.text = "No presets available for mixed controller layouts";
                quickPresetsObj.SetActive(false);
            }
        }

        /// <summary>
        /// Short types with no case here, such as "Oculus", "Index", "WinMR(G2)" and "All", get the
        /// default two-hand labels. "Other" comes from any unrecognized raw type.
        /// </summary>
        private void UpdatePresetsBothHands(string shortType)
        {
            switch (shortType)
            {
                case "Vive": // All Vive Controllers - No face buttons
                    gamepad1Txt.text = "Prioritize Joysticks";
                    gamepad2Txt.text = "Prioritize Face Buttons";
                    quickPresetsObj.SetActive(true);
                    break;
                case "WinMR(G1)":
                    gamepad1Txt.text = "Basic Gamepad";
                    gamepad2Txt.text = "Gamepad Alternate";
                    quickPresetsObj.SetActive(true);
                    break;
                case typeNone:
                    selectPresetTxt.text = "Select VR controller type to see presets...";
                    quickPresetsObj.SetActive(false);
                    break;
                case "Other":
                    selectPresetTxt.text = "No presets available for selected controller layout";
                    quickPresetsObj.SetActive(false);
                    break;
                case "Mixed":
                    selectPresetTxt.text = "No presets available for mixed controller layouts";
                    quickPresetsObj.SetActive(false);
                    break;
                default: // Standard Preset
                    gamepad1Txt.text = "Basic Gamepad";
                    gamepad2Txt.text = "X/B Button Swap";
                    quickPresetsObj.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// One-hand counterpart. Here "Vive" and "WinMR(G1)" share one pair of labels, and the
        /// remaining recognized types get the default pair.
        /// </summary>
        private void UpdatePresetsOneHand(string shortType)
        {
            switch (shortType)
            {
                case "Vive":
                case "WinMR(G1)":
                    // Controllers without face buttons
                    gamepad1Txt.text = "Prioritize Joysticks";
                    gamepad2Txt.text = "Prioritize Face Buttons";
                    quickPresetsObj.SetActive(true);
                    break;
                case typeNone:
                    selectPresetTxt.text = "Select VR controller type to see presets...";
                    quickPresetsObj.SetActive(false);
                    break;
                case "Other":
                    selectPresetTxt.text = "No presets available for selected controller layout";
                    quickPresetsObj.SetActive(false);
                    break;
                case "Mixed":
                    selectPresetTxt.text = "No presets available for mixed controller layouts";
                    quickPresetsObj.SetActive(false);
                    break;
                default:
                    gamepad1Txt.text = "Platformer";
                    gamepad2Txt.text = "FPS Game";
                    quickPresetsObj.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// First step of the manual flow: stores the choice and swaps the type panel for the hand
        /// panel. Nothing is applied until SetControllerHand runs.
        /// </summary>
        public void SetControllerType(string type)
        {
            setType = type;
            controllerTypes.SetActive(false);
            controllerHands.SetActive(true);
        }

        /// <summary>
        /// Collapses both hands into one short label: the shared type when they match, the held
        /// hand's type when the other is "None", and "Mixed" otherwise.
        /// </summary>
        public string GetShortTypeString()
        {
            // Both reads controllerTypeR in the overload below, which equals controllerTypeL here.
            if (controllerTypeL == controllerTypeR) return GetShortTypeString(Handedness.Both);
            if (controllerTypeL == typeNone) return GetShortTypeString(Handedness.Right);
            if (controllerTypeR == typeNone) return GetShortTypeString(Handedness.Left);
            return "Mixed";
        }

        public string GetShortTypeString(Handedness hand)
        {
            // Any value other than Left, Both and None included, reads the right hand.
            string type = (hand == Handedness.Left) ? controllerTypeL : controllerTypeR;
            return ConvertControllerTypeString(type);
        }

        /// <summary>
        /// Maps a raw type string to its display label. "None" and "All" pass through unchanged,
        /// and anything else unrecognized, null included, becomes "Other".
        /// </summary>
        public string ConvertControllerTypeString(string conType)
        {
            string shortType;
            switch (conType)
            {
                case "oculus_touch":
                    shortType = "Oculus";
                    break;
                case "vive_controller":
                    shortType = "Vive";
                    break;
                case "holographic_controller":
                    shortType = "WinMR(G1)";
                    break;
                case "knuckles":
                    shortType = "Index";
                    break;
                case "hpmotioncontroller":
                    shortType = "WinMR(G2)";
                    break;
                case typeNone:
                    shortType = typeNone;
                    break;
                case "All":
                    shortType = "All";
                    break;
                default:
                    shortType = "Other";
                    break;
            }
            return shortType;
        }

        /// <summary>
        /// True when exactly one hand is "None". L "None" with R "knuckles" gives true; both
        /// "None", or both set, gives false.
        /// </summary>
        public bool IsOneHandLayout => (controllerTypeL == typeNone) != (controllerTypeR == typeNone);

        /// <summary>
        /// Second step of the manual flow. handId is cast straight to Handedness, so it must match
        /// that enum's values. With "Auto", each chosen hand's type is fetched from DeviceManager
        /// by role and redrawn at once; otherwise setType is copied to the chosen hands. Either way
        /// UpdateControllerType(hand) then redraws, and the hand panel gives way to the inputs
        /// panel.
        /// </summary>
        public void SetControllerHand(int handId)
        {
            var hand = (Handedness)handId;
            if (setType == "Auto")
            {
                var dm = DeviceManager.Instance;
                switch (hand)
                {
                    // Each side is redrawn right after its own fetch, and the final
                    // UpdateControllerType below redraws both again.
                    case Handedness.Both:
                        controllerTypeL = dm.GetControllerTypeByRole(ETrackedControllerRole.LeftHand);
                        UpdateControllerType(Handedness.Left);
                        controllerTypeR = dm.GetControllerTypeByRole(ETrackedControllerRole.RightHand);
                        UpdateControllerType(Handedness.Right);
                        break;
                    case Handedness.Left:
                        controllerTypeL = dm.GetControllerTypeByRole(ETrackedControllerRole.LeftHand);
                        UpdateControllerType(Handedness.Left);
                        break;
                    case Handedness.Right:
                        controllerTypeR = dm.GetControllerTypeByRole(ETrackedControllerRole.RightHand);
                        UpdateControllerType(Handedness.Right);
                        break;
                }
            }
            else
            {
                switch (hand)
                {
                    case Handedness.Both:
                        controllerTypeL = controllerTypeR = setType;
                        break;
                    case Handedness.Left:
                        controllerTypeL = setType;
                        break;
                    case Handedness.Right:
                        controllerTypeR = setType;
                        break;
                }
            }
            UpdateControllerType(hand);
            controllerHands.SetActive(false);
            controllerInputs.SetActive(true);
        }
    }
}
