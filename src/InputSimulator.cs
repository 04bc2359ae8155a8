using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Nefarius.ViGEm.Client;
using Nefarius.ViGEm.Client.Targets;
using Nefarius.ViGEm.Client.Targets.Xbox360;
using Nefarius.ViGEm.Client.Targets.DualShock4;
using static Valve.VR.SteamVR_Input_Sources;
using Valve.VR;

using GregsStack.InputSimulatorStandard;
using GregsStack.InputSimulatorStandard.Native;

namespace VH
{
    /// <summary>
    /// Unity drives Update, LateUpdate, FixedUpdate, OnEnable and OnDisable, while the UI calls the
    /// public binding, toggle, connect and save methods. Bindings, pressed states, the active set
    /// and the selected slot all live in fields of this one instance.
    /// </summary>
    public class InputSimulator : MonoBehaviour
    {
#pragma warning disable IDE0044

        /// <summary>
        /// Deactivated at the end of Initialize, after the autosave has been loaded.
        /// </summary>
        [SerializeField] private GameObject handheld;
        /// <summary>
        /// Supplies the save path, the auto-connect and default pad settings and the bindings page,
        /// and receives per-button label text keyed by the legacy controller ids 1 to 4.
        /// </summary>
        [SerializeField] private HandheldSettings handheldSettings;
        public Text NowBindingText;
        public Text CurrentBindingText;
        public Text saveSuccessfulText;
        public GameObject KeybindConfirm;
        /// <summary>
        /// Told about every press, release, rebind and set switch, so the on-screen controller
        /// follows the input states and the active set.
        /// </summary>
        [SerializeField] private InputVisualizer buttonVisualiser;
        /// <summary>
        /// The four touch-mode toggles stand for left main, left alt, right main and right alt.
        /// ParseJson writes the modes through the setters and then sets these toggles without
        /// notification.
        /// </summary>
        [SerializeField] private Toggle leftTouchToggle;
        [SerializeField] private Toggle leftTouchAltToggle;
        [SerializeField] private Toggle rightTouchToggle;
        [SerializeField] private Toggle rightTouchAltToggle;
        /// <summary>
        /// Its current state is what SaveToJson stores as the auto-connect choice.
        /// </summary>
        [SerializeField] private Toggle autoConnectToggle;
        [SerializeField] private Toggle doStickJitterToggle;
        /// <summary>
        /// ResetBindings and ParseJson set it without notification and call SetAltSetSwapMode
        /// themselves.
        /// </summary>
        [SerializeField] private Toggle altSetSwapModeToggle;
        /// <summary>
        /// ParseJson turns on the one of these three whose number matches the saved gamepad type.
        /// ChangeGamepadType reads the toggle that matches its argument so that it can ignore a
        /// toggle being switched off.
        /// </summary>
        [SerializeField] private Toggle defaultLayoutToggle;
        [SerializeField] private Toggle xboxLayoutToggle;
        [SerializeField] private Toggle ds4LayoutToggle;
        /// <summary>
        /// ParseJson assigns the saved mouse speed, scroll speed, multiplier and scroll amount to
        /// these sliders.
        /// </summary>
        [SerializeField] private Slider baseMouseSpeedSlider;
        [SerializeField] private Slider baseScrollSpeedSlider;
        [SerializeField] private Slider modifierValueSlider;
        [SerializeField] private Slider scrollValueSlider;
        /// <summary>
        /// Its text flips between the connect and disconnect captions each time a virtual pad is
        /// connected or disconnected.
        /// </summary>
        [SerializeField] private Text connectGamepadLbl;
        /// <summary>
        /// Initialize shows one of these two labels, depending on whether the ViGEm client could be
        /// created.
        /// </summary>
        [SerializeField] private GameObject isDetectedLabel;
        [SerializeField] private GameObject notDetectedLabel;
        /// <summary>
        /// Text component of KeybindConfirm, fetched in Initialize. ShowRebindConfirmText writes
        /// its text and colour.
        /// </summary>
        private Text rebindConfirmText;
        /// <summary>
        /// Null until Initialize has fetched the SteamVR default action set. OnEnable checks it to
        /// skip work before setup.
        /// </summary>
        private SteamVR_Input_ActionSet_default inputActionSet;

        /// <summary>
        /// Sizes of the binding tables: two hands, a main and an alternate set, and sixteen inputs
        /// per hand. Loops throughout use these bounds.
        /// </summary>
        private const int numOfVRCons = 2;
        private const int numOfSets = 2;
        private const int inputsPerVRCon = 16;
        /// <summary>
        /// True until Initialize finishes. SyncButtonStates does nothing while it is set.
        /// </summary>
        private bool isNotReady = true;

        /// <summary>
        /// Indexed by the input byte taken from VRConInput, so entry n must name the input whose
        /// VRConInput value is n. SetButtonBeingBinded uses it for the caption of the slot being
        /// bound.
        /// </summary>
        private readonly string[] buttonNames = { "Primary", "Secondary", "Trigger", "Grip", "Stick Click", "Stick Up",
            "Stick Down", "Stick Left", "Stick Right", "Trackpad Up", "Trackpad Down", "Trackpad Left", "Trackpad Right",
            "Trackpad Press", "Menu Button", "Trackpad Center"};
        /// <summary>
        /// Index 0 is the left hand and 1 the right, matching svrInputSourceIndex and the numbering
        /// of controllerBeingBinded.
        /// </summary>
        private readonly VRController[] vrControllers = new VRController[] { new VRController(), new VRController() };

        /// <summary>
        /// Slots of the float array that UpdateAnalogAxes fills each frame. The member order fixes
        /// the indices that analogAxisNames encodes.
        /// </summary>
        public enum AnalogAxis
        {
            LeftTrigger, RightTrigger,
            LeftStickX, LeftStickY,
            RightStickX, RightStickY,
            MouseMoveX, MouseMoveY,
            MouseScrollX, MouseScrollY
        };
        /// <summary>
        /// Must equal the member count of AnalogAxis, because the per-frame axis array is sized
        /// from it.
        /// </summary>
        private const int numOfAnalogAxes = 10;
        /// <summary>
        /// Maps a binding name to a signed axis code. The magnitude is the AnalogAxis index, and a
        /// minus sign means the input pushes that axis negative. The triggers have only a positive
        /// entry, and LeftTrigger's code is 0, so GetAnalogAxes adds one before taking the sign.
        /// Example: LStickX- is -2, which gives axis 2 with sign -1.
        /// </summary>
        private readonly Dictionary<string, int> analogAxisNames = new Dictionary<string, int>
        {
            { "LTAxis", (int)(AnalogAxis.LeftTrigger) },
            { "RTAxis", (int)(AnalogAxis.RightTrigger) },
            { "LStickX+", (int)(AnalogAxis.LeftStickX) },
            { "LStickX-", - (int)(AnalogAxis.LeftStickX) },
            { "LStickY+", (int)(AnalogAxis.LeftStickY) },
            { "LStickY-", - (int)(AnalogAxis.LeftStickY) },
            { "RStickX+", (int)(AnalogAxis.RightStickX) },
            { "RStickX-", - (int)(AnalogAxis.RightStickX) },
            { "RStickY+", (int)(AnalogAxis.RightStickY) },
            { "RStickY-", - (int)(AnalogAxis.RightStickY) },
            { "MouseX+", (int)(AnalogAxis.MouseMoveX) },
            { "MouseX-", - (int)(AnalogAxis.MouseMoveX) },
            { "MouseY+", (int)(AnalogAxis.MouseMoveY) },
            { "MouseY-", - (int)(AnalogAxis.MouseMoveY) },
            { "ScrollX+", (int)(AnalogAxis.MouseScrollX) },
            { "ScrollX-", - (int)(AnalogAxis.MouseScrollX) },
            { "ScrollY+", (int)(AnalogAxis.MouseScrollY) },
            { "ScrollY-", - (int)(AnalogAxis.MouseScrollY) }
        };
        /// <summary>
        /// Also scales a -1..1 stick value onto the DS4 byte range in UpdateAnalogAxes: -1 gives 0,
        /// 0 gives 128, and 1 gives 256, which is clamped to 255.
        /// </summary>
        private const byte halfByte = 0x80;
        /// <summary>
        /// Keys are the gamepad subtypes that SetGamepadBinding stores; 6 and 7 have no entry. Keys
        /// 12 to 15 are the d-pad directions also used by SetDpadBinding, so on an Xbox pad a d-pad
        /// binding goes through HandleXboxButton like any other button.
        /// </summary>
        private readonly Dictionary<int, Xbox360Button> xboxInputs = new Dictionary<int, Xbox360Button>
        {
            { 0, Xbox360Button.A },
            { 1, Xbox360Button.B },
            { 2, Xbox360Button.X },
            { 3, Xbox360Button.Y },
            { 4, Xbox360Button.LeftShoulder },
            { 5, Xbox360Button.RightShoulder },
            { 8, Xbox360Button.Back },
            { 9, Xbox360Button.Start },
            { 10, Xbox360Button.LeftThumb },
            { 11, Xbox360Button.RightThumb },
            { 12, Xbox360Button.Up },
            { 13, Xbox360Button.Down },
            { 14, Xbox360Button.Left },
            { 15, Xbox360Button.Right },
            { 16, Xbox360Button.Guide }
        };
        /// <summary>
        /// Uses the same subtype keys as xboxInputs wherever a DS4 button exists. The d-pad
        /// subtypes 12 to 15 are absent because the DS4 d-pad is one direction value built from
        /// dpadDirections. Keys 16 and 17 map to the special PS and touchpad buttons.
        /// </summary>
        private readonly Dictionary<int, DualShock4Button> ds4Inputs = new Dictionary<int, DualShock4Button>
        {
            { 0, DualShock4Button.Cross },
            { 1, DualShock4Button.Circle },
            { 2, DualShock4Button.Square },
            { 3, DualShock4Button.Triangle },
            { 4, DualShock4Button.ShoulderLeft },
            { 5, DualShock4Button.ShoulderRight },
            { 8, DualShock4Button.Share },
            { 9, DualShock4Button.Options },
            { 10, DualShock4Button.ThumbLeft },
            { 11, DualShock4Button.ThumbRight },
            { 16, DualShock4SpecialButton.Ps },
            { 17, DualShock4SpecialButton.Touchpad }
        };

        /// <summary>
        /// Converts a SteamVR hand to its vrControllers index. Any other source is absent, so
        /// TryGetValue leaves the index at 0 and the left controller is used.
        /// </summary>
        private readonly Dictionary<SteamVR_Input_Sources, byte> svrInputSourceIndex = new Dictionary<SteamVR_Input_Sources, byte>
        {
            { LeftHand, 0 },
            { RightHand, 1 }
        };

        /// <summary>
        /// Sends the simulated keyboard and mouse events for every binding of those kinds.
        /// </summary>
        private readonly GregsStack.InputSimulatorStandard.InputSimulator isim = new GregsStack.InputSimulatorStandard.InputSimulator();
        /// <summary>
        /// Pixels moved per FixedUpdate at full axis deflection. SetBaseMouseSpeed truncates it to
        /// a whole number.
        /// </summary>
        private float baseMouseSpeed = 20;
        private float baseScrollSpeed = 5;
        /// <summary>
        /// Countdown budgets for repeated analog scrolling. Each FixedUpdate subtracts the absolute
        /// scroll axis value, and a scroll fires once the budget reaches zero.
        /// </summary>
        private float vScrollTimer = 10;
        private float hScrollTimer = 10;
        /// <summary>
        /// Written by UpdateAnalogAxes in Update and read in FixedUpdate by UpdateMouse. They hold
        /// the latest frame's values, so several fixed steps can reuse one frame's values, or a
        /// frame can pass with no fixed step at all.
        /// </summary>
        private float mouseVScroll;
        private float mouseHScroll;
        private float moveMouseX;
        private float moveMouseY;
        /// <summary>
        /// Null when the ViGEmBus driver was not found. The toggle methods log a warning and do
        /// nothing then.
        /// </summary>
        private ViGEmClient client;
        /// <summary>
        /// Each pad is created on its first connect and reused afterwards. Both stay non-null after
        /// Disconnect, so ConnectedGamepadType, not a null check, tells which pad is live.
        /// </summary>
        private IXbox360Controller xbox;
        private IDualShock4Controller ds4;
        /// <summary>
        /// Gamepad type chosen for the loaded bindings; NoneOrDefault means follow the handheld
        /// default. It is saved with the bindings and consulted by ToggleGamepad and
        /// DefaultGamepadTypeChanged.
        /// </summary>
        private SimGamepadType gamepadTypeBindings;
        /// <summary>
        /// Up, down, left and right flags for the DS4 d-pad. HandleDS4dpadButton sets them from
        /// subtypes 12 to 15, and DS4Dpad combines them into one direction each frame.
        /// </summary>
        private readonly bool[] dpadDirections = new bool[4];
        /// <summary>
        /// When set, HandleXboxButton drops both presses and releases of Guide.
        /// </summary>
        private bool disableGuideBtn;
        private bool doStickJitter = true;
        /// <summary>
        /// False means the alt-set input works while held. True means each press flips between the
        /// two sets.
        /// </summary>
        private bool altSetSwapMode;

        /// <summary>
        /// usingSet is the binding set (0 main, 1 alternate) from which every press and release
        /// reads its type. prevSet holds the other set. The switch handlers use prevSet to re-press
        /// held inputs under the set about to become active, and swap mode exchanges the two
        /// values.
        /// </summary>
        private byte usingSet;
        private byte prevSet = 1;
        /// <summary>
        /// Tracks whether the alternate set is on, for the visualiser and for the (Back)/(Swap)
        /// label suffix.
        /// </summary>
        private bool altSetActive;

        /// <summary>
        /// Static, so other components can read which virtual pad is live. Only
        /// SetConnectedGamepadType writes it.
        /// </summary>
        public static SimGamepadType ConnectedGamepadType { get; private set; }
        /// <summary>
        /// When true (the default), switching sets first moves held inputs to the new set through
        /// ResetStates. doResetAllStates changes that step so every held input is released and not
        /// pressed again.
        /// </summary>
        private bool doResetStates = true;
        private bool doResetAllStates;
        public string inputBeingBindedName = "none";
        /// <summary>
        /// 0xFF means no input is selected. Every binding method and UnbindButton checks for it and
        /// shows the select-input message instead of writing.
        /// </summary>
        private byte inputBeingBinded = 0xFF;
        /// <summary>
        /// Selected hand and set for the binding methods. An unknown name in SetButtonBeingBinded
        /// sets both to 0xFF. ParseJson also sets them directly to route loaded rows.
        /// </summary>
        public byte controllerBeingBinded = 0;
        public byte setBeingBinded = 0;
        /// <summary>
        /// Scales the VR joystick before GetAnalogAxes splits it into four directions. Values above
        /// 1 reach full deflection earlier.
        /// </summary>
        private float analogStickMultiplier = 1;
        /// <summary>
        /// Stops autosaves while a load rewrites the tables, and LateUpdate also clears it at the
        /// end of every frame. isResetting stops saves during ResetBindings.
        /// </summary>
        private bool isLoading;
        private bool isResetting;

        /// <summary>
        /// modifierValue is the multiplier the next analog binding receives, and scrollValue is the
        /// amount the next scroll button receives. LoadInputs also overwrites both with each loaded
        /// slot's value before replaying that slot.
        /// </summary>
        private float modifierValue = 1;
        private float scrollValue = 1;

        /// <summary>
        /// Writes analog output first, then the DS4 d-pad, then the button changes of the left and
        /// right hands. Because DS4Dpad runs before UpdateInputs, a d-pad change caused by a press
        /// in this frame reaches the pad in the next frame.
        /// </summary>
        private void Update()
        {
            UpdateAnalogAxes();

            if (ConnectedGamepadType == SimGamepadType.DualShock4 && ds4 != null)
            {
                DS4Dpad();
            }

            UpdateInputs(LeftHand);
            UpdateInputs(RightHand);
        }

        /// <summary>
        /// Clears isLoading at the end of every frame, so the flag lasts at most one frame even if
        /// a load path leaves it set.
        /// </summary>
        private void LateUpdate()
        {
            isLoading = false;
        }

        /// <summary>
        /// Mouse movement and scrolling run at the fixed physics rate, so their speed per second
        /// does not depend on the frame rate.
        /// </summary>
        private void FixedUpdate()
        {
            UpdateMouse();
        }

        /// <summary>
        /// Does nothing until Initialize has fetched the action set. After that, re-enabling may
        /// auto-connect a pad and re-presses any VR inputs that are already held.
        /// </summary>
        private void OnEnable()
        {
            if (inputActionSet == null)
            {
                return;
            }

            HandheldControlsReturned();
            ActionsManager.Instance.HandheldToggled(true);
        }

        /// <summary>
        /// Releases every input of both hands and centres the pad axes, so nothing stays held while
        /// the handheld is off.
        /// </summary>
        private void OnDisable()
        {
            ForceInputsUpAll();
            FullResetAnalog();
            ActionsManager.Instance.HandheldToggled(false);
        }

        /// <summary>
        /// Must run once before the per-frame work, because Update reads inputActionSet every
        /// frame. The client is created before AutoLoad so that a loaded auto-connect setting can
        /// create a pad. isNotReady is cleared last, so SyncButtonStates ignores calls made during
        /// setup.
        /// </summary>
        public void Initialize()
        {
            rebindConfirmText = KeybindConfirm.GetComponent<Text>();

            // A failure is only logged and leaves inputActionSet null.
            try
            {
                inputActionSet = SteamVR_Actions._default;
            }
            catch
            {
                DebugUtilities.Log("default action set not found!");
            }

            // Creating the client fails when the ViGEmBus driver is missing. client then stays
            // null and the detection labels show that.
            try
            {
                client = new ViGEmClient();
                isDetectedLabel.SetActive(true);
                notDetectedLabel.SetActive(false);
            }
            catch
            {
                DebugUtilities.LogWarning("ViGEmBus Driver not found!");
                isDetectedLabel.SetActive(false);
                notDetectedLabel.SetActive(true);
            }

            // Loads after the client exists, so ParseJson's auto-connect step can connect the
            // saved pad type.
            AutoLoad();
            handheld.SetActive(false);
            isNotReady = false;
        }

        /// <summary>
        /// A true state treats the controls as returned: it may auto-connect a pad and re-presses
        /// held inputs. A false state releases every input of both hands.
        /// </summary>
        public void DashboardStateChanged(bool state)
        {
            if (state)
            {
                HandheldControlsReturned();
            }
            else
            {
                ForceInputsUpAll();
            }
        }

        /// <summary>
        /// Auto-connects only when no pad is connected, the auto-connect setting is on, this object
        /// is active and some binding needs a gamepad. Afterwards, both hands' held inputs are
        /// applied again.
        /// </summary>
        private void HandheldControlsReturned()
        {
            if (ConnectedGamepadType == SimGamepadType.NoneOrDefault && handheldSettings.GetAutoConnectVG && gameObject.activeInHierarchy)
            {
                CheckForGamepadBinding();
            }

            SyncButtonStates(LeftHand);
            SyncButtonStates(RightHand);
        }

        /// <summary>
        /// Calls HandleInputDown for every action held right now, so inputs kept pressed across a
        /// pause take effect again. It never releases anything. HandleInputDown ignores inputs
        /// already marked pressed, so a second call sends no second press.
        /// </summary>
        private void SyncButtonStates(SteamVR_Input_Sources svrInputSource)
        {
            if (isNotReady)
            {
                return;
            }

            SyncVRInputBool(svrInputSource, inputActionSet.primary_button, VRConInput.Primary);
            SyncVRInputBool(svrInputSource, inputActionSet.secondary_button, VRConInput.Secondary);
            SyncVRInputBool(svrInputSource, inputActionSet.trigger_button, VRConInput.Trigger);
            SyncVRInputBool(svrInputSource, inputActionSet.grip_button, VRConInput.Grip);
            SyncVRInputBool(svrInputSource, inputActionSet.joystick_button, VRConInput.StickClick);
            SyncVRInputBool(svrInputSource, inputActionSet.joystick_up, VRConInput.StickUp);
            SyncVRInputBool(svrInputSource, inputActionSet.joystick_down, VRConInput.StickDown);
            SyncVRInputBool(svrInputSource, inputActionSet.joystick_left, VRConInput.StickLeft);
            SyncVRInputBool(svrInputSource, inputActionSet.joystick_right, VRConInput.StickRight);

            // if touch mode is enabled for this hand's binding set or clicky mode is enabled
            if (GetPadTouchMode(svrInputSource, usingSet) || inputActionSet.trackpad_button.GetState(svrInputSource))
            {
                // Directional and centre pad inputs count here only under the same gate that
                // CheckTrackpadInputs uses each frame.
                SyncVRInputBool(svrInputSource, inputActionSet.trackpad_up, VRConInput.PadUp);
                SyncVRInputBool(svrInputSource, inputActionSet.trackpad_down, VRConInput.PadDown);
                SyncVRInputBool(svrInputSource, inputActionSet.trackpad_left, VRConInput.PadLeft);
                SyncVRInputBool(svrInputSource, inputActionSet.trackpad_right, VRConInput.PadRight);
                SyncVRInputBool(svrInputSource, inputActionSet.trackpad_center, VRConInput.PadCenter);
            }

            SyncVRInputBool(svrInputSource, inputActionSet.trackpad_button, VRConInput.PadPress);
            SyncVRInputBool(svrInputSource, inputActionSet.menu_button, VRConInput.Menu);
        }
        
        /// <summary>
        /// Looks only at the current state. CheckVRInputBool instead reacts to the down and up
        /// changes.
        /// </summary>
        private void SyncVRInputBool(SteamVR_Input_Sources svrInputSource, SteamVR_Action_Boolean svrAction, VRConInput vrInput)
        {
            if (svrAction.GetState(svrInputSource))
            {
                HandleInputDown(svrInputSource, vrInput);
            }
        }

        /// <summary>
        /// inputSet selects the main or alternate mode. Callers pass usingSet, so touch mode
        /// follows the active set.
        /// </summary>
        private bool GetPadTouchMode(SteamVR_Input_Sources svrInputSource, byte inputSet)
        {
            svrInputSourceIndex.TryGetValue(svrInputSource, out byte vrControllerIndex);
            return vrControllers[vrControllerIndex].padTouchModes[inputSet];
        }

        /// <summary>
        /// Used on disable and when the dashboard state turns false.
        /// </summary>
        private void ForceInputsUpAll()
        {
            ForceInputsUp(LeftHand);
            ForceInputsUp(RightHand);
        }

        /// <summary>
        /// HandleInputUp acts only on inputs marked pressed, so this sends releases just for those,
        /// each resolved through the active set's binding. The visualiser is still refreshed for
        /// all sixteen inputs.
        /// </summary>
        private void ForceInputsUp(SteamVR_Input_Sources svrInputSorce)
        {
            for (byte input = 0; input < inputsPerVRCon; input++)
            {
                HandleInputUp(svrInputSorce, (VRConInput)input);
            }
        }

        /// <summary>
        /// Centres every axis of the connected pad. The Xbox centre is 0 and the DS4 centre is
        /// 0x80, because DS4 stick axes are unsigned bytes. Only the connected pad type is written.
        /// </summary>
        private void FullResetAnalog()
        {
            if (ConnectedGamepadType == SimGamepadType.NoneOrDefault)
            {
                return;
            }

            if (ConnectedGamepadType == SimGamepadType.Xbox360 && xbox != null)
            {
                xbox.SetSliderValue(Xbox360Slider.LeftTrigger, (byte)0);
                xbox.SetSliderValue(Xbox360Slider.RightTrigger, (byte)0);
                xbox.SetAxisValue(Xbox360Axis.LeftThumbX, (short)0);
                xbox.SetAxisValue(Xbox360Axis.LeftThumbY, (short)0);
                xbox.SetAxisValue(Xbox360Axis.RightThumbX, (short)0);
                xbox.SetAxisValue(Xbox360Axis.RightThumbY, (short)0);
            }
            else if (ConnectedGamepadType == SimGamepadType.DualShock4 && ds4 != null)
            {
                ds4.SetSliderValue(DualShock4Slider.LeftTrigger, (byte)0);
                ds4.SetSliderValue(DualShock4Slider.RightTrigger, (byte)0);
                ds4.SetAxisValue(DualShock4Axis.LeftThumbX, halfByte);
                ds4.SetAxisValue(DualShock4Axis.LeftThumbY, halfByte);
                ds4.SetAxisValue(DualShock4Axis.RightThumbX, halfByte);
                ds4.SetAxisValue(DualShock4Axis.RightThumbY, halfByte);
            }
        }

        /// <summary>
        /// Scans both hands and both sets for a slot whose type byte is 2. On the first match it
        /// calls ToggleGamepad once and stops. If no slot matches, no pad is connected.
        /// </summary>
        private void CheckForGamepadBinding()
        {
            for (byte vrConId = 0; vrConId < numOfVRCons; vrConId++)
            {
                for (byte set = 0; set < numOfSets; set++)
                {
                    for (byte input = 0; input < inputsPerVRCon; input++)
                    {
                        if (vrControllers[vrConId].inputTypes[set, input] == 2)
                        {
                            ToggleGamepad();
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when every type byte in both hands and both sets is 0; the first
        /// non-zero slot returns false. The loops walk the array bounds directly, so they follow
        /// numOfSets and inputsPerVRCon without naming them.
        /// </summary>
        public bool CheckForEmptyBindings()
        {
            foreach (var vrController in vrControllers)
            {
                var byteArray = vrController.inputTypes;
                var upperBounds1 = byteArray.GetUpperBound(0);
                var upperBounds2 = byteArray.GetUpperBound(1);
                for (var f = byteArray.GetLowerBound(0); f <= upperBounds1; f++)
                {
                    for (var a = byteArray.GetLowerBound(1); a <= upperBounds2; a++)
                    {
                        if (byteArray[f, a] != 0)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Polls one hand, once per frame from Update. Buttons and stick directions react only to
        /// their down and up changes, while the trackpad zones are checked by current state in
        /// CheckTrackpadInputs. HandleButtonResetState also calls it to catch a release that
        /// happened this frame.
        /// </summary>
        private void UpdateInputs(SteamVR_Input_Sources svrInputSource)
        {
            // Boolean inputs
            CheckVRInputBool(svrInputSource, inputActionSet.primary_button, VRConInput.Primary);
            CheckVRInputBool(svrInputSource, inputActionSet.secondary_button, VRConInput.Secondary);
            CheckVRInputBool(svrInputSource, inputActionSet.trigger_button, VRConInput.Trigger);
            CheckVRInputBool(svrInputSource, inputActionSet.grip_button, VRConInput.Grip);
            CheckVRInputBool(svrInputSource, inputActionSet.joystick_button, VRConInput.StickClick);
            CheckVRInputBool(svrInputSource, inputActionSet.joystick_up, VRConInput.StickUp);
            CheckVRInputBool(svrInputSource, inputActionSet.joystick_down, VRConInput.StickDown);
            CheckVRInputBool(svrInputSource, inputActionSet.joystick_left, VRConInput.StickLeft);
            CheckVRInputBool(svrInputSource, inputActionSet.joystick_right, VRConInput.StickRight);

            CheckTrackpadInputs(svrInputSource);

            CheckVRInputBool(svrInputSource, inputActionSet.trackpad_button, VRConInput.PadPress);
            CheckVRInputBool(svrInputSource, inputActionSet.menu_button, VRConInput.Menu);
        }

        /// <summary>
        /// Reacts only to changes: nothing happens while the state stays the same, so a held input
        /// produces one press and one release.
        /// </summary>
        private void CheckVRInputBool(SteamVR_Input_Sources svrInputSource, SteamVR_Action_Boolean svrAction, VRConInput vrInput)
        {
            if (svrAction.GetStateDown(svrInputSource))
            {
                HandleInputDown(svrInputSource, vrInput);
            }
            else if (svrAction.GetStateUp(svrInputSource))
            {
                HandleInputUp(svrInputSource, vrInput);
            }
        }

        /// <summary>
        /// When neither touch mode nor a click applies, all five pad inputs are released. Lifting
        /// the click therefore ends a pad direction even if the finger stays on the pad.
        /// </summary>
        private void CheckTrackpadInputs(SteamVR_Input_Sources svrInputSource)
        {
            // if touch mode is enabled for this hand's binding set or clicky mode is enabled
            if (GetPadTouchMode(svrInputSource, usingSet) || inputActionSet.trackpad_button.GetState(svrInputSource))
            {
                CheckTrackpadInputBool(svrInputSource, inputActionSet.trackpad_up, VRConInput.PadUp);
                CheckTrackpadInputBool(svrInputSource, inputActionSet.trackpad_down, VRConInput.PadDown);
                CheckTrackpadInputBool(svrInputSource, inputActionSet.trackpad_left, VRConInput.PadLeft);
                CheckTrackpadInputBool(svrInputSource, inputActionSet.trackpad_right, VRConInput.PadRight);
                CheckTrackpadInputBool(svrInputSource, inputActionSet.trackpad_center, VRConInput.PadCenter);
            }
            else
            {
                HandleInputUp(svrInputSource, VRConInput.PadUp);
                HandleInputUp(svrInputSource, VRConInput.PadDown);
                HandleInputUp(svrInputSource, VRConInput.PadLeft);
                HandleInputUp(svrInputSource, VRConInput.PadRight);
                HandleInputUp(svrInputSource, VRConInput.PadCenter);
            }
        }

        /// <summary>
        /// Uses the current state: as the finger slides between zones, each frame releases the zone
        /// it left and presses the one it entered. Repeating either state sends nothing, because
        /// HandleInputDown and HandleInputUp check inputStates first.
        /// </summary>
        private void CheckTrackpadInputBool(SteamVR_Input_Sources svrInputSource, SteamVR_Action_Boolean svrAction, VRConInput vrInput)
        {
            if (svrAction.GetState(svrInputSource))
            {
                HandleInputDown(svrInputSource, vrInput);
            }
            else
            {
                HandleInputUp(svrInputSource, vrInput);
            }
        }

        /// <summary>
        /// Gathers every analog binding of the active set from both hands into one array of
        /// AnalogAxis slots and hands the mouse and scroll slots to UpdateMouse. When a pad is
        /// connected, it also writes the triggers and sticks to that pad. A slot no binding touches
        /// stays 0, so an unbound stick is re-centred every frame.
        /// </summary>
        private void UpdateAnalogAxes()
        {
            var axes = new float[numOfAnalogAxes];

            // check if there are any analog axes bindings on this input sets
            for (byte vrConId = 0; vrConId < numOfVRCons; vrConId++)
            {
                // The left hand runs first, and GetAnalogAxes keeps the first non-zero value per
                // slot. When both hands drive the same axis at once, the left hand wins.
                GetAnalogAxes(vrConId, ref axes);
            }

            // set mouse movement values
            moveMouseX = axes[(int)AnalogAxis.MouseMoveX];
            moveMouseY = axes[(int)AnalogAxis.MouseMoveY];
            mouseHScroll = axes[(int)AnalogAxis.MouseScrollX];
            mouseVScroll = axes[(int)AnalogAxis.MouseScrollY];

            // if no gampad type is connected, return
            if (ConnectedGamepadType == SimGamepadType.NoneOrDefault)
            {
                return;
            }

            // jitter sticks if jitter is on and sticks are not zero (this is just so that games still detect a connected HID with axis values of zero)
            if (doStickJitter)
            {
                // Covers the four stick slots, LeftStickX to RightStickY; the triggers never get
                // jitter. On the Xbox path, ±0.001 becomes at most ±32 of 32767 after scaling. On
                // the DS4 path it gives 127.872 to 128.128, which the byte cast truncates to 127
                // or 128.
                for (byte i = (int)AnalogAxis.LeftStickX; i <= (int)AnalogAxis.RightStickY; i++)
                {
                    if (axes[i] == 0)
                    {
                        axes[i] = UnityEngine.Random.Range(-0.001f, 0.001f);
                    }
                }
            }

            // calculate unsigned byte values for triggers
            var b0 = (byte)(Mathf.Clamp(axes[(int)AnalogAxis.LeftTrigger], 0f, 1f) * 0xFF);
            // Triggers clamp to 0..1 and scale to 0..255, then truncate: 0.5 gives 127.5, which is
            // stored as 127.
            var b1 = (byte)(Mathf.Clamp(axes[(int)AnalogAxis.RightTrigger], 0f, 1f) * 0xFF);

            // apply values to the connected controller
            if(ConnectedGamepadType == SimGamepadType.Xbox360)
            {
                // Returns without writing anything when the Xbox pad object has not been created.
                if (xbox == null)
                    return;

                // set xbox controller analog axes
                // x axes are positive right, y axes are positive up
                xbox.SetSliderValue(Xbox360Slider.LeftTrigger, b0);
                xbox.SetSliderValue(Xbox360Slider.RightTrigger, b1);
                // Sticks clamp to -1..1 and scale by 32767, so full left is -32767 and full right
                // is 32767. The bottom of the short range, -32768, is never produced.
                xbox.SetAxisValue(Xbox360Axis.LeftThumbX, (short)(Mathf.Clamp((axes[(int)AnalogAxis.LeftStickX]), -1.00f, 1.00f) * 0x7FFF));
                xbox.SetAxisValue(Xbox360Axis.LeftThumbY, (short)(Mathf.Clamp((axes[(int)AnalogAxis.LeftStickY]), -1.00f, 1.00f) * 0x7FFF));
                xbox.SetAxisValue(Xbox360Axis.RightThumbX, (short)(Mathf.Clamp((axes[(int)AnalogAxis.RightStickX]), -1.00f, 1.00f) * 0x7FFF));
                xbox.SetAxisValue(Xbox360Axis.RightThumbY, (short)(Mathf.Clamp((axes[(int)AnalogAxis.RightStickY]), -1.00f, 1.00f) * 0x7FFF));
            }
            else if(ConnectedGamepadType == SimGamepadType.DualShock4)
            {
                if (ds4 == null)
                    return;

                // set ds4 controller analog axes
                // x axes are positive right, y axes are positive up
                ds4.SetSliderValue(DualShock4Slider.LeftTrigger, b0);
                ds4.SetSliderValue(DualShock4Slider.RightTrigger, b1);
                // The DS4 also gets its digital trigger buttons, pressed whenever the byte value
                // is above zero. Any analog value below 1/255 truncates to 0, so the button stays
                // up.
                ds4.SetButtonState(DualShock4Button.TriggerLeft, b0 > 0);
                ds4.SetButtonState(DualShock4Button.TriggerRight, b1 > 0);
                ds4.SetAxisValue(DualShock4Axis.LeftThumbX, (byte)Mathf.Clamp((axes[(int)AnalogAxis.LeftStickX] * halfByte + halfByte), 0, 0xFF));
                // Y is flipped for the DS4: up (+1) gives -128 + 128 = 0, down (-1) gives 256,
                // which is clamped to 255, and the centre is 128.
                ds4.SetAxisValue(DualShock4Axis.LeftThumbY, (byte)Mathf.Clamp((axes[(int)AnalogAxis.LeftStickY] * -halfByte + halfByte), 0, 0xFF));
                ds4.SetAxisValue(DualShock4Axis.RightThumbX, (byte)Mathf.Clamp((axes[(int)AnalogAxis.RightStickX] * halfByte + halfByte), 0, 0xFF));
                ds4.SetAxisValue(DualShock4Axis.RightThumbY, (byte)Mathf.Clamp((axes[(int)AnalogAxis.RightStickY] * -halfByte + halfByte), 0, 0xFF));
            }
        }

        /// <summary>
        /// Adds this hand's analog-bound inputs of the active set into values. The cast relies on
        /// LeftHand and RightHand being 1 and 2 in SteamVR's enum, so controller 0 reads the left
        /// hand and controller 1 the right.
        /// </summary>
        private void GetAnalogAxes(byte vrConId, ref float[] values)
        {
            var svrInputSource = (SteamVR_Input_Sources)(vrConId + 1);
            for (var input = 0; input < inputsPerVRCon; input++)
            {
                // Only slots whose type is the analog-axis type contribute here. Every other type
                // goes through the button path instead.
                if (vrControllers[vrConId].inputTypes[usingSet, input] != (byte)SimInputType.AnalogAxis) { continue; }

                float val = 0;
                switch ((VRConInput)input)
                {
                    case VRConInput.Primary:
                        val = inputActionSet.primary_button.GetState(svrInputSource) ? 1f : 0f;
                        break;
                    case VRConInput.Secondary:
                        val = inputActionSet.secondary_button.GetState(svrInputSource) ? 1f : 0f;
                        break;
                    case VRConInput.Trigger:
                        val = inputActionSet.trigger_analog.GetAxis(svrInputSource);
                        break;
                    case VRConInput.Grip:
                        // Uses the analog grip when that action has an active binding. Otherwise
                        // it falls back to the digital grip as 0 or 1.
                        val = inputActionSet.grip_analog.GetActiveBinding(svrInputSource) ? inputActionSet.grip_analog.GetAxis(svrInputSource) :
                            inputActionSet.grip_button.GetState(svrInputSource) ? 1f : 0f;
                        break;
                    case VRConInput.StickClick:
                        val = inputActionSet.joystick_button.GetState(svrInputSource) ? 1f : 0f;
                        break;
                    case VRConInput.StickUp:
                        // Each stick direction keeps one half of the signed axis. With y = -0.6
                        // and multiplier 1, StickUp gives 0 and StickDown gives 0.6. With
                        // multiplier 2 and y = 0.6, StickUp clamps 1.2 to 1.
                        val = Mathf.Clamp(inputActionSet.joystick.GetAxis(svrInputSource).y * analogStickMultiplier, 0f, 1f);
                        break;
                    case VRConInput.StickDown:
                        val = -Mathf.Clamp(inputActionSet.joystick.GetAxis(svrInputSource).y * analogStickMultiplier, -1f, 0f);
                        break;
                    case VRConInput.StickLeft:
                        val = -Mathf.Clamp(inputActionSet.joystick.GetAxis(svrInputSource).x * analogStickMultiplier, -1f, 0f);
                        break;
                    case VRConInput.StickRight:
                        val = Mathf.Clamp(inputActionSet.joystick.GetAxis(svrInputSource).x * analogStickMultiplier, 0f, 1f);
                        break;
                    case VRConInput.PadUp:
                        // Pad directions report a value only while touch mode is on for the active
                        // set or the pad is clicked, the same gate CheckTrackpadInputs uses;
                        // otherwise they stay 0. The pad is not scaled by analogStickMultiplier.
                        if (vrControllers[vrConId].padTouchModes[usingSet] || inputActionSet.trackpad_button.GetState(svrInputSource))
                            val = Mathf.Clamp(inputActionSet.trackpad.GetAxis(svrInputSource).y, 0f, 1f);
                        break;
                    case VRConInput.PadDown:
                        if (vrControllers[vrConId].padTouchModes[usingSet] || inputActionSet.trackpad_button.GetState(svrInputSource))
                            val = -Mathf.Clamp(inputActionSet.trackpad.GetAxis(svrInputSource).y, -1f, 0f);
                        break;
                    case VRConInput.PadLeft:
                        if (vrControllers[vrConId].padTouchModes[usingSet] || inputActionSet.trackpad_button.GetState(svrInputSource))
                            val = -Mathf.Clamp(inputActionSet.trackpad.GetAxis(svrInputSource).x, -1f, 0f);
                        break;
                    case VRConInput.PadRight:
                        if (vrControllers[vrConId].padTouchModes[usingSet] || inputActionSet.trackpad_button.GetState(svrInputSource))
                            val = Mathf.Clamp(inputActionSet.trackpad.GetAxis(svrInputSource).x, 0f, 1f);
                        break;
                    case VRConInput.PadPress:
                        // Uses the trackpad force when it is bound. Otherwise it uses the click as
                        // 0 or 1.
                        val = inputActionSet.trackpad_force.activeBinding ? inputActionSet.trackpad_force.GetAxis(svrInputSource) :
                            inputActionSet.trackpad_button.GetState(svrInputSource) ? 1f : 0f;
                        break;
                    case VRConInput.Menu:
                        val = inputActionSet.menu_button.GetState(svrInputSource) ? 1f : 0f;
                        break;
                    case VRConInput.PadCenter:
                        if (vrControllers[vrConId].padTouchModes[usingSet] || inputActionSet.trackpad_button.GetState(svrInputSource))
                            val = inputActionSet.trackpad_center.GetState(svrInputSource) ? 1f : 0f;
                        break;
                }

                // Add analog input
                var axisIndex = Math.Abs(vrControllers[vrConId].inputSubtypes[usingSet, input]);
                // A slot is written only while it is still 0. The first input with a non-zero
                // value wins, and later bindings on the same slot are ignored for this frame. An
                // input that reads 0 leaves the slot open for the next one.
                if (values[axisIndex] == 0)
                    values[axisIndex] = Math.Sign(vrControllers[vrConId].inputSubtypes[usingSet, input] + 1) * val * vrControllers[vrConId].inputModifiers[usingSet, input];
            }
        }

        /// <summary>
        /// Moves the cursor by whole pixels each fixed step: with baseMouseSpeed 20 and X = 0.5,
        /// that is 10 pixels right. Y is negated because screen coordinates grow downward while a
        /// positive axis means up. Fractions are truncated, so an axis below 1/baseMouseSpeed (0.05
        /// at speed 20) moves nothing.
        /// </summary>
        private void UpdateMouse()
        {
            if (moveMouseX != 0 || moveMouseY != 0)
            {
                isim.Mouse.MoveMouseBy((int)(moveMouseX * baseMouseSpeed), (int)(moveMouseY * -baseMouseSpeed));
            }

            if (mouseVScroll != 0)
            {
                // A larger deflection drains the 10-unit budget faster: 0.5 fires every 20 fixed
                // steps, and 1.0 every 10.
                vScrollTimer -= Mathf.Abs(mouseVScroll);
                if (vScrollTimer <= 0)
                {
                    // The overshoot is carried over instead of discarded, which keeps the average
                    // rate exact. From 0.3 left, a 0.5 step goes to -0.2 and the timer restarts at
                    // 9.8.
                    vScrollTimer = 10 + vScrollTimer;
                    // Each firing scrolls baseScrollSpeed times the axis, pushed 0.1 away from
                    // zero and then truncated. Speed 5 and axis 0.5 give 2.6, sent as 2; axis 0.1
                    // gives 0.6, sent as 0.
                    isim.Mouse.VerticalScroll((int)(baseScrollSpeed * mouseVScroll + Mathf.Sign(mouseVScroll) * 0.1f));
                }
            }

            if (mouseHScroll != 0)
            {
                hScrollTimer -= Mathf.Abs(mouseHScroll);
                if (hScrollTimer <= 0f)
                {
                    hScrollTimer = 10 + hScrollTimer;
                    // Follows the same budget and amount rules as vertical scrolling, using the
                    // horizontal slot.
                    isim.Mouse.HorizontalScroll((int)(baseScrollSpeed * mouseHScroll + Mathf.Sign(mouseHScroll) * 0.1f));
                }
            }
        }

        /// <summary>
        /// Combines the four stored flags into the single DS4 direction. Only the none,
        /// single-direction and adjacent-pair cases match. Any other mix, such as up with down or
        /// three directions, matches no branch and leaves the last direction sent in place.
        /// </summary>
        private void DS4Dpad()
        {
            // if none of the dpad direction are pressed in
            if (!dpadDirections[0] && !dpadDirections[1] && !dpadDirections[2] && !dpadDirections[3])
            {
                ds4.SetDPadDirection(DualShock4DPadDirection.None);
            }
            // if dpad up is pressed only
            else if (dpadDirections[0] && !dpadDirections[1] && !dpadDirections[2] && !dpadDirections[3])
            {
                ds4.SetDPadDirection(DualShock4DPadDirection.North);
            }
            // if dpad up and right are pressed
            else if (dpadDirections[0] && !dpadDirections[1] && !dpadDirections[2] && dpadDirections[3])
            {
                ds4.SetDPadDirection(DualShock4DPadDirection.Northeast);
            }
            // if dpad right is pressed only
            else if (!dpadDirections[0] && !dpadDirections[1] && !dpadDirections[2] && dpadDirections[3])
            {
                ds4.SetDPadDirection(DualShock4DPadDirection.East);
            }
            // if dpad down and right are pressed
            else if (!dpadDirections[0] && dpadDirections[1] && !dpadDirections[2] && dpadDirections[3])
            {
                ds4.SetDPadDirection(DualShock4DPadDirection.Southeast);
            }
            // if dpad down is pressed only
            else if (!dpadDirections[0] && dpadDirections[1] && !dpadDirections[2] && !dpadDirections[3])
            {
                ds4.SetDPadDirection(DualShock4DPadDirection.South);
            }
            // if dpad down and left are pressed
            else if (!dpadDirections[0] && dpadDirections[1] && dpadDirections[2] && !dpadDirections[3])
            {
                ds4.SetDPadDirection(DualShock4DPadDirection.Southwest);
            }
            // if dpad left is pressed only
            else if (!dpadDirections[0] && !dpadDirections[1] && dpadDirections[2] && !dpadDirections[3])
            {
                ds4.SetDPadDirection(DualShock4DPadDirection.West);
            }
            // if dpad up and left are pressed
            else if (dpadDirections[0] && !dpadDirections[1] && dpadDirections[2] && !dpadDirections[3])
            {
                ds4.SetDPadDirection(DualShock4DPadDirection.Northwest);
            }
        }

        /// <summary>
        /// Selects the slot the binding methods will write. The name picks the input, its
        /// left/right prefix picks the hand (0 left, 1 right), and an Alt suffix picks the
        /// alternate set. An unknown name sets all three to 0xFF, so later binding calls report
        /// that no input is selected.
        /// </summary>
        public void SetButtonBeingBinded(string button)
        {
            inputBeingBindedName = button;
            switch (button)
            {
                case "leftPrimary":
                    inputBeingBinded = (byte)VRConInput.Primary;
                    controllerBeingBinded = 0;
                    setBeingBinded = 0;
                    break;
                case "leftSecondary":
                    inputBeingBinded = (byte)VRConInput.Secondary;
                    controllerBeingBinded = 0;
                    setBeingBinded = 0;
                    break;
                case "leftTrigger":
                    inputBeingBinded = (byte)VRConInput.Trigger;
                    controllerBeingBinded = 0;
                    setBeingBinded = 0;
                    break;
                case "leftGrip":
                    inputBeingBinded = (byte)VRConInput.Grip;
                    controllerBeingBinded = 0;
                    setBeingBinded = 0;
                    break;
                case "leftStickClick":
                    inputBeingBinded = (byte)VRConInput.StickClick;
                    controllerBeingBinded = 0;
                    setBeingBinded = 0;
                    break;
                case "leftStickUp":
                    inputBeingBinded = (byte)VRConInput.StickUp;
                    controllerBeingBinded = 0;
                    setBeingBinded = 0;
                    break;
                case "leftStickDown":
                    inputBeingBinded = (byte)VRConInput.StickDown;
                    controllerBeingBinded = 0;
                    setBeingBinded = 0;
                    break;
                case "leftStickLeft":
                    inputBeingBinded = (byte)VRConInput.StickLeft;
                    controllerBeingBinded = 0;
                    setBeingBinded = 0;
                    break;
                case "leftStickRight":
                    inputBeingBinded = (byte)VRConInput.StickRight;
                    controllerBeingBinded = 0;
                    setBeingBinded = 0;
                    break;
                case "leftTrackpadUp":
                    inputBeingBinded = (byte)VRConInput.PadUp;
                    controllerBeingBinded = 0;
                    setBeingBinded = 0;
                    break;
                case "leftTrackpadDown":
                    inputBeingBinded = (byte)VRConInput.PadDown;
                    controllerBeingBinded = 0;
                    setBeingBinded = 0;
                    break;
                case "leftTrackpadLeft":
                    inputBeingBinded = (byte)VRConInput.PadLeft;
                    controllerBeingBinded = 0;
                    setBeingBinded = 0;
                    break;
                case "leftTrackpadRight":
                    inputBeingBinded = (byte)VRConInput.PadRight;
                    controllerBeingBinded = 0;
                    setBeingBinded = 0;
                    break;
                case "leftTrackpadClick":
                    inputBeingBinded = (byte)VRConInput.PadPress;
                    controllerBeingBinded = 0;
                    setBeingBinded = 0;
                    break;
                case "leftMenuButton":
                    inputBeingBinded = (byte)VRConInput.Menu;
                    controllerBeingBinded = 0;
                    setBeingBinded = 0;
                    break;
                case "leftTrackpadCent":
                    inputBeingBinded = (byte)VRConInput.PadCenter;
                    controllerBeingBinded = 0;
                    setBeingBinded = 0;
                    break;
                case "leftPrimaryAlt":
                    inputBeingBinded = (byte)VRConInput.Primary;
                    controllerBeingBinded = 0;
                    setBeingBinded = 1;
                    break;
                case "leftSecondaryAlt":
                    inputBeingBinded = (byte)VRConInput.Secondary;
                    controllerBeingBinded = 0;
                    setBeingBinded = 1;
                    break;
                case "leftTriggerAlt":
                    inputBeingBinded = (byte)VRConInput.Trigger;
                    controllerBeingBinded = 0;
                    setBeingBinded = 1;
                    break;
                case "leftGripAlt":
                    inputBeingBinded = (byte)VRConInput.Grip;
                    controllerBeingBinded = 0;
                    setBeingBinded = 1;
                    break;
                case "leftStickClickAlt":
                    inputBeingBinded = (byte)VRConInput.StickClick;
                    controllerBeingBinded = 0;
                    setBeingBinded = 1;
                    break;
                case "leftStickUpAlt":
                    inputBeingBinded = (byte)VRConInput.StickUp;
                    controllerBeingBinded = 0;
                    setBeingBinded = 1;
                    break;
                case "leftStickDownAlt":
                    inputBeingBinded = (byte)VRConInput.StickDown;
                    controllerBeingBinded = 0;
                    setBeingBinded = 1;
                    break;
                case "leftStickLeftAlt":
                    inputBeingBinded = (byte)VRConInput.StickLeft;
                    controllerBeingBinded = 0;
                    setBeingBinded = 1;
                    break;
                case "leftStickRightAlt":
                    inputBeingBinded = (byte)VRConInput.StickRight;
                    controllerBeingBinded = 0;
                    setBeingBinded = 1;
                    break;
                case "leftTrackpadUpAlt":
                    inputBeingBinded = (byte)VRConInput.PadUp;
                    controllerBeingBinded = 0;
                    setBeingBinded = 1;
                    break;
                case "leftTrackpadDownAlt":
                    inputBeingBinded = (byte)VRConInput.PadDown;
                    controllerBeingBinded = 0;
                    setBeingBinded = 1;
                    break;
                case "leftTrackpadLeftAlt":
                    inputBeingBinded = (byte)VRConInput.PadLeft;
                    controllerBeingBinded = 0;
                    setBeingBinded = 1;
                    break;
                case "leftTrackpadRightAlt":
                    inputBeingBinded = (byte)VRConInput.PadRight;
                    controllerBeingBinded = 0;
                    setBeingBinded = 1;
                    break;
                case "leftTrackpadClickAlt":
                    inputBeingBinded = (byte)VRConInput.PadPress;
                    controllerBeingBinded = 0;
                    setBeingBinded = 1;
                    break;
                case "leftMenuButtonAlt":
                    inputBeingBinded = (byte)VRConInput.Menu;
                    controllerBeingBinded = 0;
                    setBeingBinded = 1;
                    break;
                case "leftTrackpadCentAlt":
                    inputBeingBinded = (byte)VRConInput.PadCenter;
                    controllerBeingBinded = 0;
                    setBeingBinded = 1;
                    break;
                case "rightPrimary":
                    inputBeingBinded = (byte)VRConInput.Primary;
                    controllerBeingBinded = 1;
                    setBeingBinded = 0;
                    break;
                case "rightSecondary":
                    inputBeingBinded = (byte)VRConInput.Secondary;
                    controllerBeingBinded = 1;
                    setBeingBinded = 0;
                    break;
                case "rightTrigger":
                    inputBeingBinded = (byte)VRConInput.Trigger;
                    controllerBeingBinded = 1;
                    setBeingBinded = 0;
                    break;
                case "rightGrip":
                    inputBeingBinded = (byte)VRConInput.Grip;
                    controllerBeingBinded = 1;
                    setBeingBinded = 0;
                    break;
                case "rightStickClick":
                    inputBeingBinded = (byte)VRConInput.StickClick;
                    controllerBeingBinded = 1;
                    setBeingBinded = 0;
                    break;
                case "rightStickUp":
                    inputBeingBinded = (byte)VRConInput.StickUp;
                    controllerBeingBinded = 1;
                    setBeingBinded = 0;
                    break;
                case "rightStickDown":
                    inputBeingBinded = (byte)VRConInput.StickDown;
                    controllerBeingBinded = 1;
                    setBeingBinded = 0;
                    break;
                case "rightStickLeft":
                    inputBeingBinded = (byte)VRConInput.StickLeft;
                    controllerBeingBinded = 1;
                    setBeingBinded = 0;
                    break;
                case "rightStickRight":
                    inputBeingBinded = (byte)VRConInput.StickRight;
                    controllerBeingBinded = 1;
                    setBeingBinded = 0;
                    break;
                case "rightTrackpadUp":
                    inputBeingBinded = (byte)VRConInput.PadUp;
                    controllerBeingBinded = 1;
                    setBeingBinded = 0;
                    break;
                case "rightTrackpadDown":
                    inputBeingBinded = (byte)VRConInput.PadDown;
                    controllerBeingBinded = 1;
                    setBeingBinded = 0;
                    break;
                case "rightTrackpadLeft":
                    inputBeingBinded = (byte)VRConInput.PadLeft;
                    controllerBeingBinded = 1;
                    setBeingBinded = 0;
                    break;
                case "rightTrackpadRight":
                    inputBeingBinded = (byte)VRConInput.PadRight;
                    controllerBeingBinded = 1;
                    setBeingBinded = 0;
                    break;
                case "rightTrackpadClick":
                    inputBeingBinded = (byte)VRConInput.PadPress;
                    controllerBeingBinded = 1;
                    setBeingBinded = 0;
                    break;
                case "rightMenuButton":
                    inputBeingBinded = (byte)VRConInput.Menu;
                    controllerBeingBinded = 1;
                    setBeingBinded = 0;
                    break;
                case "rightTrackpadCent":
                    inputBeingBinded = (byte)VRConInput.PadCenter;
                    controllerBeingBinded = 1;
                    setBeingBinded = 0;
                    break;
                case "rightPrimaryAlt":
                    inputBeingBinded = (byte)VRConInput.Primary;
                    controllerBeingBinded = 1;
                    setBeingBinded = 1;
                    break;
                case "rightSecondaryAlt":
                    inputBeingBinded = (byte)VRConInput.Secondary;
                    controllerBeingBinded = 1;
                    setBeingBinded = 1;
                    break;
                case "rightTriggerAlt":
                    inputBeingBinded = (byte)VRConInput.Trigger;
                    controllerBeingBinded = 1;
                    setBeingBinded = 1;
                    break;
                case "rightGripAlt":
                    inputBeingBinded = (byte)VRConInput.Grip;
                    controllerBeingBinded = 1;
                    setBeingBinded = 1;
                    break;
                case "rightStickClickAlt":
                    inputBeingBinded = (byte)VRConInput.StickClick;
                    controllerBeingBinded = 1;
                    setBeingBinded = 1;
                    break;
                case "rightStickUpAlt":
                    inputBeingBinded = (byte)VRConInput.StickUp;
                    controllerBeingBinded = 1;
                    setBeingBinded = 1;
                    break;
                case "rightStickDownAlt":
                    inputBeingBinded = (byte)VRConInput.StickDown;
                    controllerBeingBinded = 1;
                    setBeingBinded = 1;
                    break;
                case "rightStickLeftAlt":
                    inputBeingBinded = (byte)VRConInput.StickLeft;
                    controllerBeingBinded = 1;
                    setBeingBinded = 1;
                    break;
                case "rightStickRightAlt":
                    inputBeingBinded = (byte)VRConInput.StickRight;
                    controllerBeingBinded = 1;
                    setBeingBinded = 1;
                    break;
                case "rightTrackpadUpAlt":
                    inputBeingBinded = (byte)VRConInput.PadUp;
                    controllerBeingBinded = 1;
                    setBeingBinded = 1;
                    break;
                case "rightTrackpadDownAlt":
                    inputBeingBinded = (byte)VRConInput.PadDown;
                    controllerBeingBinded = 1;
                    setBeingBinded = 1;
                    break;
                case "rightTrackpadLeftAlt":
                    inputBeingBinded = (byte)VRConInput.PadLeft;
                    controllerBeingBinded = 1;
                    setBeingBinded = 1;
                    break;
                case "rightTrackpadRightAlt":
                    inputBeingBinded = (byte)VRConInput.PadRight;
                    controllerBeingBinded = 1;
                    setBeingBinded = 1;
                    break;
                case "rightTrackpadClickAlt":
                    inputBeingBinded = (byte)VRConInput.PadPress;
                    controllerBeingBinded = 1;
                    setBeingBinded = 1;
                    break;
                case "rightMenuButtonAlt":
                    inputBeingBinded = (byte)VRConInput.Menu;
                    controllerBeingBinded = 1;
                    setBeingBinded = 1;
                    break;
                case "rightTrackpadCentAlt":
                    inputBeingBinded = (byte)VRConInput.PadCenter;
                    controllerBeingBinded = 1;
                    setBeingBinded = 1;
                    break;
                // With the controller at 0xFF, the caption switch below takes its error branch, so
                // buttonNames is never indexed with 0xFF.
                default:
                    inputBeingBinded = 0xFF;
                    controllerBeingBinded = 0xFF;
                    setBeingBinded = 0xFF;
                    break;
            }

            // update binding text
            switch (controllerBeingBinded)
            {
                case 0:
                    NowBindingText.text = "Left " + buttonNames[inputBeingBinded] + (setBeingBinded == 1 ? " Alt" : "");
                    break;
                case 1:
                    NowBindingText.text = "Right " + buttonNames[inputBeingBinded] + (setBeingBinded == 1 ? " Alt" : "");
                    break;
                default:
                    NowBindingText.text = "Error: Invalid controller!";
                    break;
            }

            // Hides the previous confirmation and shows what is currently bound.
            // SetCurrentBindingText returns early after an unknown name.
            ShowRebindConfirmText(RebindConfirmMsg.Hide);
            SetCurrentBindingText();
        }

        /// <summary>
        /// Shows the selected slot's binding as text, pushes the label to the handheld button
        /// icons, updates the visualiser and autosaves. Every binding method ends here, which is
        /// why loads hold isLoading: otherwise each restored slot would write an autosave.
        /// </summary>
        private void SetCurrentBindingText()
        {
            if (inputBeingBinded == 0xFF) { return; }

            // update current binding text
            var it = vrControllers[controllerBeingBinded].inputTypes[setBeingBinded, inputBeingBinded];
            switch (it)
            {
                case (byte)SimInputType.Unbound:
                    CurrentBindingText.text = "Unbinded";
                    break;
                case (byte)SimInputType.Keyboard:
                case (byte)SimInputType.MouseButton4:
                case (byte)SimInputType.MouseButton5:
                    CurrentBindingText.text = vrControllers[controllerBeingBinded].bindedInputNames[setBeingBinded, inputBeingBinded];
                    break;
                case (byte)SimInputType.Gamepad:
                    // Both lookups run because the label names the button on both pad types. A
                    // subtype missing from a table leaves that out value at its default.
                    xboxInputs.TryGetValue(vrControllers[controllerBeingBinded].inputSubtypes[setBeingBinded, inputBeingBinded], out Xbox360Button xbtn);
                    ds4Inputs.TryGetValue(vrControllers[controllerBeingBinded].inputSubtypes[setBeingBinded, inputBeingBinded], out DualShock4Button ds4btn);
                    // Subtype 17 is the only key mapped to the touchpad, and it exists only in the
                    // DS4 table, so this label leaves out the Xbox half.
                    if (ds4btn == DualShock4SpecialButton.Touchpad)
                    {
                        CurrentBindingText.text = "DS4: Touchpad";
                    }
                    else
                    {
                        CurrentBindingText.text = string.Format("Xbox: {0}\nDS4: {1}", xbtn, ds4btn);
                    }
                    break;
                case (byte)SimInputType.MouseLeftClick:
                    CurrentBindingText.text = "Left Click";
                    break;
                case (byte)SimInputType.MouseRightClick:
                    CurrentBindingText.text = "Right Click";
                    break;
                case (byte)SimInputType.MouseMiddleClick:
                    CurrentBindingText.text = "Middle Click";
                    break;
                case (byte)SimInputType.MouseScrollUp:
                    // Scroll labels show the stored amount as a whole number; an amount of 3 shows
                    // as Scroll Up [3].
                    CurrentBindingText.text = string.Format("Scroll Up [{0:N0}]", ModifierValue(controllerBeingBinded, setBeingBinded, inputBeingBinded));
                    break;
                case (byte)SimInputType.MouseScrollDown:
                    CurrentBindingText.text = string.Format("Scroll Down [{0:N0}]", ModifierValue(controllerBeingBinded, setBeingBinded, inputBeingBinded));
                    break;
                case (byte)SimInputType.GamepadDPadDirection:
                    // Subtypes 12 to 15 are the shared d-pad codes written by SetDpadBinding, so
                    // each label names both pads' form of the direction.
                    switch (vrControllers[controllerBeingBinded].inputSubtypes[setBeingBinded, inputBeingBinded])
                    {
                        case 12:
                            CurrentBindingText.text = "Xbox: Up\nDS4: North";
                            break;
                        case 13:
                            CurrentBindingText.text = "Xbox: Down\nDS4: South";
                            break;
                        case 14:
                            CurrentBindingText.text = "Xbox: Left\nDS4: West";
                            break;
                        case 15:
                            CurrentBindingText.text = "Xbox: Right\nDS4: East";
                            break;
                        default:
                            CurrentBindingText.text = "Invalid DPad direction";
                            break;
                    }
                    break;
                case (byte)SimInputType.MouseScrollLeft:
                    CurrentBindingText.text = string.Format("Scroll Left [{0:N0}]", ModifierValue(controllerBeingBinded, setBeingBinded, inputBeingBinded));
                    break;
                case (byte)SimInputType.MouseScrollRight:
                    CurrentBindingText.text = string.Format("Scroll Right [{0:N0}]", ModifierValue(controllerBeingBinded, setBeingBinded, inputBeingBinded));
                    break;
                case (byte)SimInputType.UseAltBindings:
                    CurrentBindingText.text = "AltSet";
                    break;
                case (byte)SimInputType.AnalogAxis:
                    // Analog labels show the stored name and the multiplier to two decimals, for
                    // example LStickX- (0.80).
                    CurrentBindingText.text = string.Format("{0} ({1:N2})", vrControllers[controllerBeingBinded].bindedInputNames[setBeingBinded, inputBeingBinded],
                        vrControllers[controllerBeingBinded].inputModifiers[setBeingBinded, inputBeingBinded]);
                    break;
                default:
                    CurrentBindingText.text = "Error2";
                    break;
            }

            // set icon texts
            byte legacyControllerId;
            // Converts hand and set to the 1..4 id used by the handheld settings: right main 1,
            // left main 2, right alt 3, left alt 4. LegacyControllerId computes the same mapping.
            if (controllerBeingBinded == 0)
            {
                legacyControllerId = setBeingBinded == 0 ? (byte)2 : (byte)4;
            }
            else
            {
                legacyControllerId = setBeingBinded == 0 ? (byte)1 : (byte)3;
            }
            // Passes withModifier as true, so the icon text gets the short axis name and the
            // multiplier or scroll amount.
            handheldSettings.UpdateControllerButtonTexts(GetBindedButtonName(inputBeingBinded, legacyControllerId, true), inputBeingBinded, legacyControllerId);

            // update UI
            buttonVisualiser.UpdateButtonState(inputBeingBinded);
            // Clears any earlier save or load status before the autosave, which writes a new
            // status if it fails.
            saveSuccessfulText.text = "";
            AutoSave();
        }

        /// <summary>
        /// Hide only deactivates the message. The other cases set text and colour before showing
        /// it: green for a change and yellow for a missing selection.
        /// </summary>
        private void ShowRebindConfirmText(RebindConfirmMsg confirmation)
        {
            switch (confirmation)
            {
                case RebindConfirmMsg.Hide:
                    KeybindConfirm.SetActive(false);
                    return;
                case RebindConfirmMsg.Rebound:
                    rebindConfirmText.text = "Input Rebound!";
                    rebindConfirmText.color = Color.green;
                    KeybindConfirm.SetActive(true);
                    return;
                case RebindConfirmMsg.Unbound:
                    rebindConfirmText.text = "Input Unbound!";
                    rebindConfirmText.color = Color.green;
                    KeybindConfirm.SetActive(true);
                    return;
                case RebindConfirmMsg.Wrong:
                    rebindConfirmText.text = "Please Select VR Input First!";
                    rebindConfirmText.color = Color.yellow;
                    KeybindConfirm.SetActive(true);
                    return;
                default:
                    break;
            }
        }

        //Keyboard Bindings
        public void SetKeyBinding(string key)
        {
            // Without a selected input, nothing is written and the yellow message asks for a
            // selection.
            if (inputBeingBinded == 0xFF)
            {
                ShowRebindConfirmText(RebindConfirmMsg.Wrong);
                return;
            }

            // Names not listed below keep this initial code, NONCONVERT, which is then stored like
            // any other key.
            var vk = VirtualKeyCode.NONCONVERT;
            switch (key)
            {
                case "F13":
                    vk = VirtualKeyCode.F13;
                    break;
                case "F14":
                    vk = VirtualKeyCode.F14;
                    break;
                case "F15":
                    vk = VirtualKeyCode.F15;
                    break;
                case "F16":
                    vk = VirtualKeyCode.F16;
                    break;
                case "F17":
                    vk = VirtualKeyCode.F17;
                    break;
                case "F18":
                    vk = VirtualKeyCode.F18;
                    break;
                case "F19":
                    vk = VirtualKeyCode.F19;
                    break;
                case "F20":
                    vk = VirtualKeyCode.F20;
                    break;
                case "F21":
                    vk = VirtualKeyCode.F21;
                    break;
                case "F22":
                    vk = VirtualKeyCode.F22;
                    break;
                case "F23":
                    vk = VirtualKeyCode.F23;
                    break;
                case "F24":
                    vk = VirtualKeyCode.F24;
                    break;
                case "VolMute":
                    vk = VirtualKeyCode.VOLUME_MUTE;
                    break;
                case "VolDown":
                    vk = VirtualKeyCode.VOLUME_DOWN;
                    break;
                case "VolUp":
                    vk = VirtualKeyCode.VOLUME_UP;
                    break;
                case "MNext":
                    vk = VirtualKeyCode.MEDIA_NEXT_TRACK;
                    break;
                case "MPrev":
                    vk = VirtualKeyCode.MEDIA_PREV_TRACK;
                    break;
                case "MStop":
                    vk = VirtualKeyCode.MEDIA_STOP;
                    break;
                case "MPlay":
                    vk = VirtualKeyCode.MEDIA_PLAY_PAUSE;
                    break;
                case "LMail":
                    vk = VirtualKeyCode.LAUNCH_MAIL;
                    break;
                case "LMSel":
                    vk = VirtualKeyCode.LAUNCH_MEDIA_SELECT;
                    break;
                case "LApp1":
                    vk = VirtualKeyCode.LAUNCH_APP1;
                    break;
                case "LApp2":
                    vk = VirtualKeyCode.LAUNCH_APP2;
                    break;
                case "BBack":
                    vk = VirtualKeyCode.BROWSER_BACK;
                    break;
                case "BFwd":
                    vk = VirtualKeyCode.BROWSER_FORWARD;
                    break;
                case "BRef":
                    vk = VirtualKeyCode.BROWSER_REFRESH;
                    break;
                case "BStop":
                    vk = VirtualKeyCode.BROWSER_STOP;
                    break;
                case "BSrc":
                    vk = VirtualKeyCode.BROWSER_SEARCH;
                    break;
                case "BFav":
                    vk = VirtualKeyCode.BROWSER_FAVORITES;
                    break;
                case "BHome":
                    vk = VirtualKeyCode.BROWSER_HOME;
                    break;
                case "Esc":
                    vk = VirtualKeyCode.ESCAPE;
                    break;
                case "F1":
                    vk = VirtualKeyCode.F1;
                    break;
                case "F2":
                    vk = VirtualKeyCode.F2;
                    break;
                case "F3":
                    vk = VirtualKeyCode.F3;
                    break;
                case "F4":
                    vk = VirtualKeyCode.F4;
                    break;
                case "F5":
                    vk = VirtualKeyCode.F5;
                    break;
                case "F6":
                    vk = VirtualKeyCode.F6;
                    break;
                case "F7":
                    vk = VirtualKeyCode.F7;
                    break;
                case "F8":
                    vk = VirtualKeyCode.F8;
                    break;
                case "F9":
                    vk = VirtualKeyCode.F9;
                    break;
                case "F10":
                    vk = VirtualKeyCode.F10;
                    break;
                case "F11":
                    vk = VirtualKeyCode.F11;
                    break;
                case "F12":
                    vk = VirtualKeyCode.F12;
                    break;
                case "PrtScr":
                    vk = VirtualKeyCode.PRINT;
                    break;
                case "ScrollLock":
                    vk = VirtualKeyCode.SCROLL;
                    break;
                case "Pause":
                    vk = VirtualKeyCode.PAUSE;
                    break;
                case "`":
                    vk = VirtualKeyCode.OEM_3;
                    break;
                case "1":
                    vk = VirtualKeyCode.VK_1;
                    break;
                case "2":
                    vk = VirtualKeyCode.VK_2;
                    break;
                case "3":
                    vk = VirtualKeyCode.VK_3;
                    break;
                case "4":
                    vk = VirtualKeyCode.VK_4;
                    break;
                case "5":
                    vk = VirtualKeyCode.VK_5;
                    break;
                case "6":
                    vk = VirtualKeyCode.VK_6;
                    break;
                case "7":
                    vk = VirtualKeyCode.VK_7;
                    break;
                case "8":
                    vk = VirtualKeyCode.VK_8;
                    break;
                case "9":
                    vk = VirtualKeyCode.VK_9;
                    break;
                case "0":
                    vk = VirtualKeyCode.VK_0;
                    break;
                case "-":
                    vk = VirtualKeyCode.OEM_MINUS;
                    break;
                case "=":
                    vk = VirtualKeyCode.OEM_PLUS;
                    break;
                case "Bksp":
                    vk = VirtualKeyCode.BACK;
                    break;
                case "Insert" :
                    vk = VirtualKeyCode.INSERT;
                    break;
                case "Home":
                    vk = VirtualKeyCode.HOME;
                    break;
                case "PageUp":
                    vk = VirtualKeyCode.PRIOR;
                    break;
                case "Tab":
                    vk = VirtualKeyCode.TAB;
                    break;
                case "Q":
                    vk = VirtualKeyCode.VK_Q;
                    break;
                case "W":
                    vk = VirtualKeyCode.VK_W;
                    break;
                case "E":
                    vk = VirtualKeyCode.VK_E;
                    break;
                case "R":
                    vk = VirtualKeyCode.VK_R;
                    break;
                case "T":
                    vk = VirtualKeyCode.VK_T;
                    break;
                case "Y":
                    vk = VirtualKeyCode.VK_Y;
                    break;
                case "U":
                    vk = VirtualKeyCode.VK_U;
                    break;
                case "I":
                    vk = VirtualKeyCode.VK_I;
                    break;
                case "O":
                    vk = VirtualKeyCode.VK_O;
                    break;
                case "P":
                    vk = VirtualKeyCode.VK_P;
                    break;
                case "[":
                    vk = VirtualKeyCode.OEM_4;
                    break;
                case "]":
                    vk = VirtualKeyCode.OEM_6;
                    break;
                case "Backslash":
                    vk = VirtualKeyCode.OEM_5;
                    break;
                case "Delete":
                    vk = VirtualKeyCode.DELETE;
                    break;
                case "End":
                    vk = VirtualKeyCode.END;
                    break;
                case "PageDown":
                    vk = VirtualKeyCode.NEXT;
                    break;
                case "Caps":
                    vk = VirtualKeyCode.CAPITAL;
                    break;
                case "A":
                    vk = VirtualKeyCode.VK_A;
                    break;
                case "S":
                    vk = VirtualKeyCode.VK_S;
                    break;
                case "D":
                    vk = VirtualKeyCode.VK_D;
                    break;
                case "F":
                    vk = VirtualKeyCode.VK_F;
                    break;
                case "G":
                    vk = VirtualKeyCode.VK_G;
                    break;
                case "H":
                    vk = VirtualKeyCode.VK_H;
                    break;
                case "J":
                    vk = VirtualKeyCode.VK_J;
                    break;
                case "K":
                    vk = VirtualKeyCode.VK_K;
                    break;
                case "L":
                    vk = VirtualKeyCode.VK_L;
                    break;
                case ";":
                    vk = VirtualKeyCode.OEM_1;
                    break;
                case "'":
                    vk = VirtualKeyCode.OEM_7;
                    break;
                case "Enter":
                    vk = VirtualKeyCode.RETURN;
                    break;
                case "LShift":
                    vk = VirtualKeyCode.LSHIFT;
                    break;
                case "Z":
                    vk = VirtualKeyCode.VK_Z;
                    break;
                case "X":
                    vk = VirtualKeyCode.VK_X;
                    break;
                case "C":
                    vk = VirtualKeyCode.VK_C;
                    break;
                case "V":
                    vk = VirtualKeyCode.VK_V;
                    break;
                case "B":
                    vk = VirtualKeyCode.VK_B;
                    break;
                case "N":
                    vk = VirtualKeyCode.VK_N;
                    break;
                case "M":
                    vk = VirtualKeyCode.VK_M;
                    break;
                case ",":
                    vk = VirtualKeyCode.OEM_COMMA;
                    break;
                case ".":
                    vk = VirtualKeyCode.OEM_PERIOD;
                    break;
                case "/":
                    vk = VirtualKeyCode.OEM_2;
                    break;
                case "RShift":
                    vk = VirtualKeyCode.RSHIFT;
                    break;
                case "LCtrl":
                    vk = VirtualKeyCode.LCONTROL;
                    break;
                case "LWin":
                    vk = VirtualKeyCode.LWIN;
                    break;
                case "LAlt":
                    vk = VirtualKeyCode.LMENU;
                    break;
                case "Space":
                    vk = VirtualKeyCode.SPACE;
                    break;
                case "RAlt":
                    vk = VirtualKeyCode.RMENU;
                    break;
                case "RWin":
                    vk = VirtualKeyCode.RWIN;
                    break;
                case "menu_button":
                    vk = VirtualKeyCode.APPS;
                    break;
                case "RCtrl":
                    vk = VirtualKeyCode.RCONTROL;
                    break;
                case "Up":
                    vk = VirtualKeyCode.UP;
                    break;
                case "Down":
                    vk = VirtualKeyCode.DOWN;
                    break;
                case "Left":
                    vk = VirtualKeyCode.LEFT;
                    break;
                case "Right":
                    vk = VirtualKeyCode.RIGHT;
                    break;
                case "NumLock":
                    vk = VirtualKeyCode.NUMLOCK;
                    break;
                case "Divide":
                    vk = VirtualKeyCode.DIVIDE;
                    break;
                case "Multiply":
                    vk = VirtualKeyCode.MULTIPLY;
                    break;
                case "Subtract":
                    vk = VirtualKeyCode.SUBTRACT;
                    break;
                case "Add":
                    vk = VirtualKeyCode.ADD;
                    break;
                case "NumEnter":
                    vk = (VirtualKeyCode)((int)VirtualKeyCode.RETURN | 0x40000000);
                    break;
                case "Decimal":
                    vk = VirtualKeyCode.DECIMAL;
                    break;
                case "Num0":
                    vk = VirtualKeyCode.NUMPAD0;
                    break;
                case "Num1":
                    vk = VirtualKeyCode.NUMPAD1;
                    break;
                case "Num2":
                    vk = VirtualKeyCode.NUMPAD2;
                    break;
                case "Num3":
                    vk = VirtualKeyCode.NUMPAD3;
                    break;
                case "Num4":
                    vk = VirtualKeyCode.NUMPAD4;
                    break;
                case "Num5":
                    vk = VirtualKeyCode.NUMPAD5;
                    break;
                case "Num6":
                    vk = VirtualKeyCode.NUMPAD6;
                    break;
                case "Num7":
                    vk = VirtualKeyCode.NUMPAD7;
                    break;
                case "Num8":
                    vk = VirtualKeyCode.NUMPAD8;
                    break;
                case "Num9":
                    vk = VirtualKeyCode.NUMPAD9;
                    break;
            }

            // Stores the key name with the virtual-key code as its subtype. ButtonDownSwitch and
            // ButtonUpSwitch cast that subtype back to VirtualKeyCode. Only names are saved, so
            // LoadInputs calls this method with the saved name to rebuild the code.
            vrControllers[controllerBeingBinded].SetBinding(setBeingBinded, inputBeingBinded, key, (byte)SimInputType.Keyboard, (int)vk, 0);
            ShowRebindConfirmText(RebindConfirmMsg.Rebound);
            SetCurrentBindingText();
        }

        /// <summary>
        /// The subtype numbers are the keys of xboxInputs and ds4Inputs. Touchpad (17) has no Xbox
        /// entry, and the directions 12 to 15 have no DS4 entry. An unknown name gives -1, which is
        /// in neither table, so pressing such a binding sends nothing on that pad.
        /// </summary>
        public void SetGamepadBinding(string button)
        {
            if (inputBeingBinded == 0xFF)
            {
                ShowRebindConfirmText(RebindConfirmMsg.Wrong);
                return;
            }
            
            var subtype = button switch
            {
                "A" => 0,
                "B" => 1,
                "X" => 2,
                "Y" => 3,
                "LShoulder" => 4,
                "RShoulder" => 5,
                "Back" => 8,
                "Start" => 9,
                "LStick" => 10,
                "RStick" => 11,
                "Up" => 12,
                "Down" => 13,
                "Left" => 14,
                "Right" => 15,
                "Guide" => 16,
                "Touchpad" => 17, // dual shock 4 only
                _ => -1
            };

            vrControllers[controllerBeingBinded].SetBinding(setBeingBinded, inputBeingBinded, button, (byte)SimInputType.Gamepad, subtype, 0);
            ShowRebindConfirmText(RebindConfirmMsg.Rebound);
            SetCurrentBindingText();
        }

        /// <summary>
        /// Stores the compass name with the shared d-pad subtypes 12 to 15. HandleXboxButton sends
        /// them as Xbox d-pad buttons, and HandleDS4dpadButton turns them into dpadDirections
        /// flags. Any other name keeps subtype 0.
        /// </summary>
        public void SetDpadBinding(string button)
        {
            if (inputBeingBinded == 0xFF)
            {
                ShowRebindConfirmText(RebindConfirmMsg.Wrong);
                return;
            }
            int subtype = 0;
            switch (button)
            {
                case "North":
                    subtype = 12;
                    break;
                case "South":
                    subtype = 13;
                    break;
                case "West":
                    subtype = 14;
                    break;
                case "East":
                    subtype = 15;
                    break;
            }

            vrControllers[controllerBeingBinded].SetBinding(setBeingBinded, inputBeingBinded, button, (byte)SimInputType.GamepadDPadDirection, subtype, 0);
            ShowRebindConfirmText(RebindConfirmMsg.Rebound);
            SetCurrentBindingText();
        }

        /// <summary>
        /// Clicks and the extra buttons store modifier 0. The four scroll types store the current
        /// scrollValue, which ButtonDownSwitch later sends as a single scroll of that amount. An
        /// unknown name leaves type 0 and modifier 0.
        /// </summary>
        public void SetMouseButton(string button)
        {
            if (inputBeingBinded == 0xFF)
            {
                ShowRebindConfirmText(RebindConfirmMsg.Wrong);
                return;
            }
            byte inputType = 0;
            float modifier = 0;

            switch (button)
            {
                case "LClick":
                    inputType = (byte)SimInputType.MouseLeftClick;
                    break;
                case "RClick":
                    inputType = (byte)SimInputType.MouseRightClick;
                    break;
                case "MClick":
                    inputType = (byte)SimInputType.MouseMiddleClick;
                    break;
                case "MB4":
                    inputType = (byte)SimInputType.MouseButton4;
                    break;
                case "MB5":
                    inputType = (byte)SimInputType.MouseButton5;
                    break;
                case "ScrUp":
                    inputType = (byte)SimInputType.MouseScrollUp;
                    modifier = scrollValue;
                    break;
                case "ScrDwn":
                    inputType = (byte)SimInputType.MouseScrollDown;
                    modifier = scrollValue;
                    break;
                case "ScrLft":
                    inputType = (byte)SimInputType.MouseScrollLeft;
                    modifier = scrollValue;
                    break;
                case "ScrRgt":
                    inputType = (byte)SimInputType.MouseScrollRight;
                    modifier = scrollValue;
                    break;
            }

            vrControllers[controllerBeingBinded].SetBinding(setBeingBinded, inputBeingBinded, button, inputType, 0, modifier);
            ShowRebindConfirmText(RebindConfirmMsg.Rebound);
            SetCurrentBindingText();
        }

        /// <summary>
        /// Only useAlternateHold writes anything. Any other action still shows the Rebound message
        /// and refreshes the text for the unchanged slot.
        /// </summary>
        public void SetAction(string action)
        {
            if (inputBeingBinded == 0xFF)
            {
                ShowRebindConfirmText(RebindConfirmMsg.Wrong);
                return;
            }
            byte inputType = 0;
            if (action == "useAlternateHold")
            {
                inputType = (byte)SimInputType.UseAltBindings;

                // since altset uses the "hold" interaction by default, both controller binding sets will always have the same value
                // if user wants "swap" interaction, the behavior will be handled in actual button press/release event handling code
                string subtype = "AltSet";
                // Writing the action into both sets is required. HandleInputUp reads the type from
                // usingSet at release time, so after the press has switched sets, the release must
                // still find the alt-set action there in order to switch back.
                vrControllers[controllerBeingBinded].SetBinding(0, inputBeingBinded, subtype, inputType, 0, 0);
                vrControllers[controllerBeingBinded].SetBinding(1, inputBeingBinded, subtype, inputType, 0, 0);
                // Both sets' icon labels for this input get the AltSet text.
                handheldSettings.UpdateControllerButtonTexts(subtype, inputBeingBinded, LegacyControllerId(controllerBeingBinded, 0));
                handheldSettings.UpdateControllerButtonTexts(subtype, inputBeingBinded, LegacyControllerId(controllerBeingBinded, 1));
            }

            ShowRebindConfirmText(RebindConfirmMsg.Rebound);
            SetCurrentBindingText();
        }

        /// <summary>
        /// The name is looked up in analogAxisNames for the signed axis code. The current
        /// modifierValue becomes the multiplier that GetAnalogAxes applies.
        /// </summary>
        public void SetAnalogBinding(string name)
        {
            if (inputBeingBinded == 0xFF)
            {
                ShowRebindConfirmText(RebindConfirmMsg.Wrong);
                return;
            }

            analogAxisNames.TryGetValue(name, out var subtype);

            vrControllers[controllerBeingBinded].SetBinding(setBeingBinded, inputBeingBinded, name, (byte)SimInputType.AnalogAxis, subtype, modifierValue);
            ShowRebindConfirmText(RebindConfirmMsg.Rebound);
            SetCurrentBindingText();
        }

        /// <summary>
        /// Stores the AnalogScroll type with subtype 0 and the current modifierValue as its amount.
        /// </summary>
        public void SetScrollBinding(string name)
        {
            if (inputBeingBinded == 0xFF)
            {
                ShowRebindConfirmText(RebindConfirmMsg.Wrong);
                return;
            }

            vrControllers[controllerBeingBinded].SetBinding(setBeingBinded, inputBeingBinded, name, (byte)SimInputType.AnalogScroll, 0, modifierValue);
            ShowRebindConfirmText(RebindConfirmMsg.Rebound);
            SetCurrentBindingText();
        }

        public void SetAnalogStickMultiplier(float value)
        {
            analogStickMultiplier = value;
        }

        public void SetModifierValue(float value)
        {
            modifierValue = value;
        }

        /// <summary>
        /// The cast drops fractions, so a slider at 12.7 gives speed 12, even though the field is a
        /// float.
        /// </summary>
        public void SetBaseMouseSpeed(float value)
        {
            baseMouseSpeed = (int)value;
        }

        /// <summary>
        /// Truncated to a whole number like the mouse speed, then used as the per-firing scroll
        /// scale in UpdateMouse.
        /// </summary>
        public void SetBaseScrollSpeed(float value)
        {
            baseScrollSpeed = (int)value;
        }

        public void SetScrollValue(float value)
        {
            scrollValue = value;
        }

        /// <summary>
        /// Returns the raw multiplier or scroll amount of one slot. Here controller is the 0/1 hand
        /// index, not the 1..4 legacy id.
        /// </summary>
        private float ModifierValue(byte controller, byte set, byte input)
        {
            return vrControllers[controller].inputModifiers[set, input];
        }

        /// <summary>
        /// Any controllerId other than 1 reads the left hand. Pressed states are kept per input,
        /// not per set.
        /// </summary>
        public bool GetButtonDown(byte buttonId, byte controllerId)
        {
            return controllerId == 1 ? vrControllers[1].inputStates[buttonId] : vrControllers[0].inputStates[buttonId];
        }

        /// <summary>
        /// Takes the 1..4 legacy id. It returns 0xFE when the input is the unselected marker 0xFF,
        /// and 0xFF for an unknown id.
        /// </summary>
        public byte GetButtonType(byte buttonId, byte controllerId)
        {
            if (buttonId == 0xFF) { return 0xFE; }
            switch (controllerId)
            {
                case 1:
                    return vrControllers[1].inputTypes[0, buttonId];
                case 2:
                    return vrControllers[0].inputTypes[0, buttonId];
                case 3:
                    return vrControllers[1].inputTypes[1, buttonId];
                case 4:
                    return vrControllers[0].inputTypes[1, buttonId];
                default:
                    return 0xFF;
            }
        }

        /// <summary>
        /// Builds the label for one slot, addressed by input and legacy id (1 right main, 2 left
        /// main, 3 right alt, 4 left alt). With withModifier, analog bindings get short axis names
        /// plus their multiplier, and scroll buttons get their amount. Without it, only the alt-set
        /// action gets a suffix showing its mode.
        /// </summary>
        public string GetBindedButtonName(byte input, byte controller, bool withModifier)
        {
            byte set;
            switch (controller)
            {
                case 1:
                    // The parameter is reused: from here on it holds the 0/1 hand index.
                    controller = 1;
                    set = 0;
                    break;
                case 2:
                    controller = 0;
                    set = 0;
                    break;
                case 3:
                    controller = 1;
                    set = 1;
                    break;
                case 4:
                    controller = 0;
                    set = 1;
                    break;
                default:
                    return "Error";
            }

            var modifierText = string.Empty;
            var type = vrControllers[controller].inputTypes[set, input];
            var name = vrControllers[controller].bindedInputNames[set, input];

            if (withModifier)
            {
                var isScrollBinding = false;
                if (vrControllers[controller].bindedInputNames[set, input] != null)
                {
                    // Scroll buttons are recognised by stored names starting with Scr, such as
                    // ScrUp. The type check keeps analog names such as ScrollY+, which also start
                    // with Scr, out of this case.
                    isScrollBinding = vrControllers[controller].bindedInputNames[set, input].StartsWith("Scr")
                        && vrControllers[controller].inputTypes[set, input] != (byte)SimInputType.AnalogAxis;
                }
                var modifier = ModifierValue(controller, set, input);
                // A multiplier of exactly 1 or 0 is left out of the label. Example: LStickX- at
                // 0.5 becomes LS X- and (0.50) on a new line, followed by an asterisk; at 1 it
                // becomes just LS X- with the asterisk.
                if (modifier != 1 && type == (byte)SimInputType.AnalogAxis && vrControllers[controller].inputModifiers[set, input] != 0)
                {
                    modifierText = string.Format("({0:N2})", modifier);
                }
                else if (isScrollBinding && vrControllers[controller].inputModifiers[set, input] != 0)
                {
                    // Scroll amounts show as a whole number in brackets on a new line, for example
                    // [3].
                    modifierText = string.Format("\n[{0:N0}]", modifier);
                }

                if (type == (byte)SimInputType.AnalogAxis)
                {
                    ConvertAxisName(ref name, ref modifierText);
                }            
            }
            else if (type == (byte)SimInputType.UseAltBindings)
            {
                // In hold mode the suffix is always (Hold). In swap mode it shows (Back) while the
                // alternate set is on and (Swap) otherwise.
                modifierText = altSetSwapMode ? (altSetActive ? " (Back)" : " (Swap)") : " (Hold)";
            }

            return name + modifierText;
        }

        /// <summary>
        /// Clears the name, type, subtype and modifier of the selected slot in the selected set
        /// only; the other set keeps its binding. Unlike the binding methods, it sets the labels
        /// itself instead of going through SetCurrentBindingText.
        /// </summary>
        public void UnbindButton()
        {
            // Remove input binding
            if (inputBeingBinded == 0xFF)
            {
                ShowRebindConfirmText(RebindConfirmMsg.Wrong);
                return;
            }
            vrControllers[controllerBeingBinded].SetBinding(setBeingBinded, inputBeingBinded, "", 0, 0, 0);

            var legacyControllerId = LegacyControllerId(controllerBeingBinded, setBeingBinded);
            handheldSettings.UpdateControllerButtonTexts("", inputBeingBinded, legacyControllerId);

            CurrentBindingText.text = "Unbinded";
            buttonVisualiser.UnbindButton(inputBeingBinded);
            ShowRebindConfirmText(RebindConfirmMsg.Unbound);
        }

        /// <summary>
        /// Clears every slot of both hands and both sets, blanks all 64 icon labels, and turns
        /// touch modes and swap mode off. While isResetting is set, SaveToJson returns early, so
        /// the AutoSave inside SetAltSetSwapMode and any save reached through the toggles write
        /// nothing.
        /// </summary>
        public void ResetBindings()
        {
            isResetting = true;
            handheldSettings.ResetBindingsSliders();

            for (byte input = 0; input < inputsPerVRCon; input++)
            {
                for (byte vrConId = 0; vrConId < numOfVRCons; vrConId++)
                {
                    for (byte set = 0; set < numOfSets; set++)
                    {
                        vrControllers[vrConId].SetBinding(set, input, "", 0, 0, 0);
                    }
                }
                handheldSettings.UpdateControllerButtonTexts("", input, 1);
                handheldSettings.UpdateControllerButtonTexts("", input, 2);
                handheldSettings.UpdateControllerButtonTexts("", input, 3);
                handheldSettings.UpdateControllerButtonTexts("", input, 4);
            }

            buttonVisualiser.UnbindAllButtons();
            ShowRebindConfirmText(RebindConfirmMsg.Hide);
            CurrentBindingText.text = "Unbinded";
            // Assigning isOn, unlike SetIsOnWithoutNotify, raises each toggle's change event, so
            // any handler attached to these toggles runs here as well.
            leftTouchToggle.isOn = rightTouchToggle.isOn = leftTouchAltToggle.isOn = rightTouchAltToggle.isOn = false;
            altSetSwapModeToggle.SetIsOnWithoutNotify(false);
            SetAltSetSwapMode(false);
            isResetting = false;
            DebugUtilities.Log("All buttons unbinded!");
        }

        /// <summary>
        /// Marks the input pressed and dispatches the active set's binding, but only on the first
        /// down; a repeat while the input is already pressed sends nothing. The type is read from
        /// usingSet at press time.
        /// </summary>
        private void HandleInputDown(SteamVR_Input_Sources svrInputSource, VRConInput vrConInput)
        {
            var input = (byte)vrConInput;
            // Sources outside the dictionary resolve to index 0, the left hand.
            svrInputSourceIndex.TryGetValue(svrInputSource, out var vrConId);

            if (!vrControllers[vrConId].inputStates[input])
            {
                var inputType = vrControllers[vrConId].inputTypes[usingSet, input];
                vrControllers[vrConId].inputStates[input] = true;
                ButtonDownSwitch(vrConId, usingSet, input, inputType);
            }

            buttonVisualiser.UpdateButtonState(input);
        }

        /// <summary>
        /// Mirrors HandleInputDown: it acts only if the input is marked pressed and reads the type
        /// from usingSet at release time. If the set changed while the input was held, that is the
        /// new set's binding, which is why switching sets first runs ResetStates.
        /// </summary>
        private void HandleInputUp(SteamVR_Input_Sources svrInputSource, VRConInput vrConInput)
        {
            var input = (byte)vrConInput;
            svrInputSourceIndex.TryGetValue(svrInputSource, out var vrConId);

            if (vrControllers[vrConId].inputStates[input])
            {
                vrControllers[vrConId].inputStates[input] = false;
                var inputType = vrControllers[vrConId].inputTypes[usingSet, input];
                ButtonUpSwitch(vrConId, usingSet, input, inputType);
            }

            buttonVisualiser.UpdateButtonState(input);
        }

        /// <summary>
        /// Moves one held input over to the set about to become active. It releases the old set's
        /// action when the two sets bind different names, or always when doResetAllStates is on.
        /// Then, unless doResetAllStates is on, it marks the input pressed and presses prevSet's
        /// binding. Callers run it before usingSet and prevSet change, so usingSet is still the old
        /// set and prevSet the new one.
        /// </summary>
        private void HandleButtonResetState(byte input, byte vrConId, SteamVR_Input_Sources svrInputSource)
        {
            var isPressed = vrControllers[vrConId].inputStates[input];
            var diffBindingForSameKey = vrControllers[vrConId].bindedInputNames[0, input] !=
                vrControllers[vrConId].bindedInputNames[1, input];

            // Parsed as (isPressed && diffBindingForSameKey) || doResetAllStates. When both sets
            // bind the same name, the release is skipped but the press step below still runs.
            if (isPressed && diffBindingForSameKey || doResetAllStates)
            {
                // reset button up
                var inputType = vrControllers[vrConId].inputTypes[usingSet, input];

                // EDGE Case: check if the button has been already released by the user
                // this edge case occurs when the user changes an altset binding then releases the button
                // like so if the binding does not get updated while the button is down
                // we need to update the inputs in order to check if the button is already
                // up, kinda dependent on the poll rate in the FixedUpdate
                UpdateInputs(svrInputSource);

                // Releases with usingSet's type, the set the input was pressed under.
                ButtonUpSwitch(vrConId, usingSet, input, inputType);
            }

            if (!doResetAllStates)
            {
                // reset button down
                var inputType = vrControllers[vrConId].inputTypes[prevSet, input];
                // Marked pressed before the poll, so HandleInputUp can act on this input if the
                // poll reports its release.
                vrControllers[vrConId].inputStates[input] = true;

                UpdateInputs(svrInputSource);
                // Presses the binding from prevSet, the set about to become active.
                ButtonDownSwitch(vrConId, prevSet, input, inputType);
            }

            buttonVisualiser.UpdateButtonState(input);
        }

        /// <summary>
        /// Releases whatever a press of this type started. Scroll types have no case here because
        /// their press is a single scroll. A gamepad button with no pad connected releases nothing.
        /// Releasing the alt-set action switches back in hold mode and does nothing in swap mode.
        /// </summary>
        private void ButtonUpSwitch(byte controller, byte set, byte input, byte type)
        {
            switch (type)
            {
                case (byte)SimInputType.Keyboard:
                    isim.Keyboard.KeyUp((VirtualKeyCode)vrControllers[controller].inputSubtypes[set, input]);
                    break;
                case (byte)SimInputType.Gamepad:
                    switch (ConnectedGamepadType)
                    {
                        case SimGamepadType.Xbox360:
                            HandleXboxButton(controller, set, input, false);
                            break;
                        case SimGamepadType.DualShock4:
                            HandleDS4Button(controller, set, input, false);
                            break;
                    }
                    break;
                case (byte)SimInputType.MouseLeftClick:
                    isim.Mouse.LeftButtonUp();
                    break;
                case (byte)SimInputType.MouseRightClick:
                    isim.Mouse.RightButtonUp();
                    break;
                case (byte)SimInputType.MouseMiddleClick:
                    isim.Mouse.MiddleButtonUp();
                    break;
                case (byte)SimInputType.GamepadDPadDirection:
                    switch (ConnectedGamepadType)
                    {
                        case SimGamepadType.Xbox360:
                            HandleXboxButton(controller, set, input, false);
                            break;
                        case SimGamepadType.DualShock4:
                            HandleDS4dpadButton(controller, set, input, false);
                            break;
                    }
                    break;
                case (byte)SimInputType.MouseButton4:
                    isim.Mouse.XButtonUp(1);
                    break;
                case (byte)SimInputType.MouseButton5:
                    isim.Mouse.XButtonUp(2);
                    break;
                case (byte)SimInputType.UseAltBindings:
                    HandleUseAltBindings(false);
                    break;
            }
        }

        /// <summary>
        /// Sends the press for one binding. Scroll types scroll once by the stored amount truncated
        /// to an int; up and right are positive, down and left negative, so amount 3 on scroll down
        /// sends -3.
        /// </summary>
        private void ButtonDownSwitch(byte controller, byte set, byte input, byte type)
        {
            switch (type)
            {
                case (byte)SimInputType.Keyboard:
                    isim.Keyboard.KeyDown((VirtualKeyCode)vrControllers[controller].inputSubtypes[set, input]);
                    break;
                case (byte)SimInputType.Gamepad:
                    switch (ConnectedGamepadType)
                    {
                        case SimGamepadType.Xbox360:
                            HandleXboxButton(controller, set, input, true);
                            break;
                        case SimGamepadType.DualShock4:
                            HandleDS4Button(controller, set, input, true);
                            break;
                        default:
                            if (!handheldSettings.GetAutoConnectVG) //Prevent endless loops
                            {
                                return;
                            }
                            // This press only connects the pad and does not send the button, so
                            // the next press is the first one that reaches the pad.
                            ToggleGamepad();
                            break;
                    }
                    break;
                case (byte)SimInputType.MouseLeftClick:
                    isim.Mouse.LeftButtonDown();
                    break;
                case (byte)SimInputType.MouseRightClick:
                    isim.Mouse.RightButtonDown();
                    break;
                case (byte)SimInputType.MouseMiddleClick:
                    isim.Mouse.MiddleButtonDown();
                    break;
                case (byte)SimInputType.MouseScrollUp:
                    isim.Mouse.VerticalScroll((int)vrControllers[controller].inputModifiers[set, input]);
                    break;
                case (byte)SimInputType.MouseScrollDown:
                    isim.Mouse.VerticalScroll(-(int)vrControllers[controller].inputModifiers[set, input]);
                    break;
                case (byte)SimInputType.GamepadDPadDirection:
                    switch (ConnectedGamepadType)
                    {
                        case SimGamepadType.Xbox360:
                            HandleXboxButton(controller, set, input, true);
                            break;
                        case SimGamepadType.DualShock4:
                            HandleDS4dpadButton(controller, set, input, true);
                            break;
                    }
                    break;
                case (byte)SimInputType.MouseButton4:
                    isim.Mouse.XButtonDown(1);
                    break;
                case (byte)SimInputType.MouseButton5:
                    isim.Mouse.XButtonDown(2);
                    break;
                case (byte)SimInputType.MouseScrollLeft:
                    isim.Mouse.HorizontalScroll(-(int)vrControllers[controller].inputModifiers[set, input]);
                    break;
                case (byte)SimInputType.MouseScrollRight:
                    isim.Mouse.HorizontalScroll((int)vrControllers[controller].inputModifiers[set, input]);
                    break;
                case (byte)SimInputType.UseAltBindings:
                    HandleUseAltBindings(true);
                    break;
            }
        }

        /// <summary>
        /// Chooses which pad to toggle: the connected one if any (which disconnects it), otherwise
        /// the type stored with the bindings, otherwise the handheld default. Example: with nothing
        /// connected, bindings type NoneOrDefault and default Xbox360, an Xbox pad connects;
        /// calling again sees Xbox360 connected and disconnects it. Types matching no case do
        /// nothing.
        /// </summary>
        public void ToggleGamepad()
        {
            if (ConnectedGamepadType == SimGamepadType.NoneOrDefault &&
                gamepadTypeBindings == SimGamepadType.NoneOrDefault)
            {
                // Follow default setting
                switch ((SimGamepadType)handheldSettings.GetDefaultGamepad)
                {
                    case SimGamepadType.Xbox360:
                        ToggleXboxController();
                        break;
                    case SimGamepadType.DualShock4:
                        ToggleDS4Controller();
                        break;
                }
            }
            else
            {
                // Follow bindings setting
                switch (ConnectedGamepadType == SimGamepadType.NoneOrDefault ?
                    gamepadTypeBindings : ConnectedGamepadType)
                {
                    case SimGamepadType.Xbox360:
                        ToggleXboxController();
                        break;
                    case SimGamepadType.DualShock4:
                        ToggleDS4Controller();
                        break;
                }
            }
        }

        /// <summary>
        /// Connects or disconnects the virtual Xbox pad. The pad object is created once and reused,
        /// and connecting first calls Disconnect on any existing DS4 object.
        /// </summary>
        public void ToggleXboxController()
        {
            if (client == null)
            {
                DebugUtilities.LogWarning("Tried to toggle Xbox 360 controller, but the ViGEm client is null");
                return;
            }

            // If already connected, disconnect the use of virtual gamepad
            if (ConnectedGamepadType == SimGamepadType.Xbox360)
            {
                if (xbox == null) { return; }
                xbox.Disconnect();
                connectGamepadLbl.text = "Connect Virtual Gamepad";
                SetConnectedGamepadType(SimGamepadType.NoneOrDefault);
            }
            else
            {
                // Initialize and connect the X360 controller
                if (xbox == null) { xbox = client.CreateXbox360Controller(); }
                if (ds4 != null) { ds4.Disconnect(); }
                xbox.Connect();
                connectGamepadLbl.text = "Disconnect Virtual Gamepad";
                SetConnectedGamepadType(SimGamepadType.Xbox360);
            }
        }

        /// <summary>
        /// Works the same way as ToggleXboxController with the roles of the two pads swapped.
        /// </summary>
        public void ToggleDS4Controller()
        {
            if (client == null)
            {
                DebugUtilities.LogWarning("Tried to toggle PS4 controller, but the ViGEm client is null");
                return;
            }

            // If already connected, disconnect the use of virtual gamepad
            if (ConnectedGamepadType == SimGamepadType.DualShock4)
            {
                if (ds4 == null) { return; }
                ds4.Disconnect();
                connectGamepadLbl.text = "Connect Virtual Gamepad";
                SetConnectedGamepadType(SimGamepadType.NoneOrDefault);
            }
            else
            {
                // Initialize and connect PS4 controller
                if (ds4 == null) { ds4 = client.CreateDualShock4Controller(); }
                if (xbox != null) { xbox.Disconnect(); }
                ds4.Connect();
                connectGamepadLbl.text = "Disconnect Virtual Gamepad";
                SetConnectedGamepadType(SimGamepadType.DualShock4);
            }
        }

        /// <summary>
        /// The only place that changes ConnectedGamepadType. It also forwards the type as an int
        /// through VhOscAviParams.
        /// </summary>
        private void SetConnectedGamepadType(SimGamepadType gamepadType)
        {
            ConnectedGamepadType = gamepadType;
            VhOscAviParams.SetInt(VhOscAviParam.Gamepad_Type, (int)gamepadType);
        }

        /// <summary>
        /// Disconnects whichever pad objects exist, but leaves ConnectedGamepadType and the connect
        /// label unchanged.
        /// </summary>
        public void KillControllers()
        {
            if (xbox != null)
            {
                    xbox.Disconnect();
            }
            if (ds4 != null)
            {
                    ds4.Disconnect();
            }
        }

        /// <summary>
        /// Returns unless the toggle matching this type is on, so a toggle being switched off is
        /// ignored. If a pad is connected and auto-connect is on, ToggleGamepad disconnects it
        /// first. The bindings' type is then stored, pushed to the handheld settings and autosaved.
        /// Example: with Xbox connected and DS4 chosen, the Xbox pad disconnects and
        /// gamepadTypeBindings becomes DualShock4.
        /// </summary>
        public void ChangeGamepadType(int type)
        {
            bool isOn;
            switch (type)
            {
                case (int)SimGamepadType.Xbox360:
                    isOn = xboxLayoutToggle.isOn;
                    break;
                case (int)SimGamepadType.DualShock4:
                    isOn = ds4LayoutToggle.isOn;
                    break;
                default:
                    isOn = defaultLayoutToggle.isOn;
                    break;
            }

            if (!isOn)
            {
                return;
            }

            if (ConnectedGamepadType != SimGamepadType.NoneOrDefault && handheldSettings.GetAutoConnectVG)
            {
                ToggleGamepad();
            }

            gamepadTypeBindings = (SimGamepadType)type;
            handheldSettings.SetGamepadLayout(type); // Setting SimGamepadType to match toggles
            AutoSave();
        }

        /// <summary>
        /// The handheld default matters only while the bindings carry no gamepad type. In that
        /// case, a different default disconnects a connected pad when autoConnect is set, and the
        /// layout is updated.
        /// </summary>
        public void DefaultGamepadTypeChanged(int type, bool autoConnect)
        {
            if (type != (int)ConnectedGamepadType && gamepadTypeBindings == SimGamepadType.NoneOrDefault)
            {
                if (autoConnect && ConnectedGamepadType != SimGamepadType.NoneOrDefault)
                {
                    ToggleGamepad();
                }
                handheldSettings.SetGamepadLayout(type);
            }
        }

        /// <summary>
        /// Looks up the Xbox button for the slot's subtype. Unmapped subtypes are dropped, and
        /// Guide is dropped when disabled.
        /// </summary>
        private void HandleXboxButton(byte controller, byte set, byte input, bool state)
        {
            if (xbox == null) { return; }
            xboxInputs.TryGetValue(vrControllers[controller].inputSubtypes[set, input], out var button);
            if (button == null)
            {
                return;
            }

            if (disableGuideBtn && button == Xbox360Button.Guide)
            {
                return;
            }

            xbox.SetButtonState(button, state);
        }

        /// <summary>
        /// Subtypes without a DS4 entry, including the d-pad numbers 12 to 15, are dropped.
        /// </summary>
        private void HandleDS4Button(byte controller, byte set, byte input, bool state)
        {
            ds4Inputs.TryGetValue(vrControllers[controller].inputSubtypes[set, input], out var button);

            if (button == null)
            {
                return;
            }

            ds4.SetButtonState(button, state);
        }

        /// <summary>
        /// Only records the direction. DS4Dpad sends the combined direction during the next Update.
        /// </summary>
        private void HandleDS4dpadButton(byte controller, byte set, byte input, bool state)
        {
            var subtype = vrControllers[controller].inputSubtypes[set, input];

            switch (subtype)
            {
                case 12:
                    dpadDirections[0] = state;
                    break;
                case 13:
                    dpadDirections[1] = state;
                    break;
                case 14:
                    dpadDirections[2] = state;
                    break;
                case 15:
                    dpadDirections[3] = state;
                    break;
            }
        }

        /// <summary>
        /// Dispatches the alt-set action according to altSetSwapMode. The hold handler receives
        /// both press and release, while the swap handler acts on presses only.
        /// </summary>
        private void HandleUseAltBindings(bool state)
        {
            if (altSetSwapMode)
            {
                HandleUseAltBindingsSwap(state);
            }
            else
            {
                HandleUseAltBindingsHold(state);
            }
        }

        /// <summary>
        /// Runs ResetStates before changing the set, so held inputs are moved while usingSet is
        /// still the old set. A press selects set 1 and a release selects set 0. Tracing from 0 and
        /// 1: a press leaves usingSet 1 and prevSet 0, and the release restores 0 and 1.
        /// </summary>
        private void HandleUseAltBindingsHold(bool state)
        {
            if (doResetStates)
            {
                ResetStates();
            }

            altSetActive = state;
            prevSet = usingSet;
            usingSet = state ? (byte)1 : (byte)0;
            buttonVisualiser.UseAlternateBindings(state);
        }

        /// <summary>
        /// Only presses act. Each press runs ResetStates, flips altSetActive and exchanges usingSet
        /// and prevSet. Starting from 0 and 1, the first press makes set 1 active with prevSet 0,
        /// and the second press goes back.
        /// </summary>
        private void HandleUseAltBindingsSwap(bool state)
        {
            if (!state) { return; }
            if (doResetStates)
            {
                ResetStates();
            }

            altSetActive = !altSetActive;

            // Swap usingSet and prevSet
            var temp = usingSet;
            usingSet = prevSet;
            prevSet = temp;

            buttonVisualiser.UseAlternateBindings(altSetActive);
        }

        /// <summary>
        /// Walks both hands' inputs and moves each held one to the incoming set. It skips inputs
        /// whose main-set type is the alt-set action, so the button doing the switching is not
        /// pressed again. SetAction writes that action into both sets, so checking set 0 covers the
        /// alt-set button in either set.
        /// </summary>
        public void ResetStates()
        {
            for (byte input = 0; input < inputsPerVRCon; input++)
            {
                if (vrControllers[0].inputStates[input] && vrControllers[0].inputTypes[0, input] != (byte)SimInputType.UseAltBindings)
                {
                    HandleButtonResetState(input, 0, LeftHand);
                }
            }

            for (byte input = 0; input < inputsPerVRCon; input++)
            {
                if (vrControllers[1].inputStates[input] && vrControllers[1].inputTypes[0, input] != (byte)SimInputType.UseAltBindings)
                {
                    HandleButtonResetState(input, 1, RightHand);
                }
            }
        }

        /// <summary>
        /// Returns to the main set with prevSet 1, the pairing both switch handlers expect.
        /// altSetActive is left unchanged.
        /// </summary>
        private void ResetUsingSet()
        {
            usingSet = 0;
            prevSet = 1;
            buttonVisualiser.UseAlternateBindings(false);
        }

        /// <summary>
        /// Left main is 2, left alt 4, right main 1 and right alt 3. GetBindedButtonName and
        /// GetButtonType reverse this mapping.
        /// </summary>
        private byte LegacyControllerId(byte controller, byte set)
        {
            return controller == 0 ? (set == 0 ? (byte)2 : (byte)4) : (set == 0 ? (byte)1 : (byte)3);
        }

        /// <summary>
        /// Shortens analog binding names for the icons. Trigger names follow the handheld gamepad
        /// type: 1 gives LT and RT, and anything else L2 and R2. A trailing asterisk marks analog
        /// bindings, with any multiplier text on its own line before it. Unknown names pass through
        /// unchanged.
        /// </summary>
        private void ConvertAxisName(ref string inputName, ref string modifierText)
        {
            inputName = inputName switch
            {
                "LTAxis" => handheldSettings.GetGamepadType() == 1 ? "LT" : "L2",
                "RTAxis" => handheldSettings.GetGamepadType() == 1 ? "RT" : "R2",
                "LStickX+" => "LS X+",
                "LStickX-" => "LS X-",
                "LStickY+" => "LS Y+",
                "LStickY-" => "LS Y-",
                "RStickX+" => "RS X+",
                "RStickX-" => "RS X-",
                "RStickY+" => "RS Y+",
                "RStickY-" => "RS Y-",
                "MouseX+" => "MouX+",
                "MouseX-" => "MouX-",
                "MouseY+" => "MouY+",
                "MouseY-" => "MouY-",
                "ScrollX+" => "ScrX+",
                "ScrollX-" => "ScrX-",
                "ScrollY+" => "ScrY+",
                "ScrollY-" => "ScrY-",
                _ => inputName
            };

            modifierText = string.IsNullOrEmpty(modifierText) ? "*" : "\n" + modifierText + "*";
        }

        /// <summary>
        /// Writes one hand's touch mode for one set and autosaves. The save is skipped while
        /// isLoading or isResetting is set.
        /// </summary>
        private void SetPadTouchMode(byte controller, byte set, bool mode)
        {
            vrControllers[controller].padTouchModes[set] = mode;
            AutoSave();
        }

        /// <summary>
        /// The four public entry points map to left main, right main, left alt and right alt, in
        /// that order of declaration.
        /// </summary>
        public void SetPadTouchModeL(bool mode)
        {
            SetPadTouchMode(0, 0, mode);
        }

        public void SetPadTouchModeR(bool mode)
        {
            SetPadTouchMode(1, 0, mode);
        }

        public void SetPadTouchModeLAlt(bool mode)
        {
            SetPadTouchMode(0, 1, mode);
        }

        public void SetPadTouchModeRAlt(bool mode)
        {
            SetPadTouchMode(1, 1, mode);
        }

        public void SetDisableGuideBtn(bool setting)
        {
            disableGuideBtn = setting;
        }

        public void SetDoStickJitter(bool setting)
        {
            doStickJitter = setting;
            AutoSave();
        }

        /// <summary>
        /// Changing the mode always returns to the main set, so a swap-mode state left on set 1
        /// does not carry over into hold mode.
        /// </summary>
        public void SetAltSetSwapMode(bool mode)
        {
            DebugUtilities.Log(string.Format("Setting AltSet Swap Mode to: {0}", mode));
            altSetSwapMode = mode;

            // reset it just to be safe
            ResetUsingSet();

            AutoSave();
        }

        // Bindings Tab
        public void ToggleDoResetStates()
        {
            doResetStates = !doResetStates;
        }

        public void ToggleDoResetAllStates()
        {
            doResetAllStates = !doResetAllStates;
        }

        /// <summary>
        /// Writes the names, types and modifiers of all four hand/set rows, plus the settings, as
        /// JSON. Subtypes are not saved; LoadInputs rebuilds them from the names. num picks the
        /// profile file and is ignored for autosaves.
        /// </summary>
        public void SaveToJson(byte num, bool auto)
        {
            // Only stop saving for autosave, not for profile saves.
            if (!auto)
            {
                // A manual save clears isLoading first, so it still writes even in a frame in
                // which a load ran. isResetting still blocks it.
                isLoading = false;
            }

            if (isLoading || isResetting)
            {
                return;
            }

            var bd = new BindingsData();

            SaveInputs(0, 0, ref bd.BindedButtonNamesL, ref bd.ButtonTypesL, ref bd.AnalogModifiersL);
            SaveInputs(0, 1, ref bd.BindedButtonNamesLAlt, ref bd.ButtonTypesLAlt, ref bd.AnalogModifiersLAlt);
            SaveInputs(1, 0, ref bd.BindedButtonNamesR, ref bd.ButtonTypesR, ref bd.AnalogModifiersR);
            SaveInputs(1, 1, ref bd.BindedButtonNamesRAlt, ref bd.ButtonTypesRAlt, ref bd.AnalogModifiersRAlt);

            bd.altSetSwapMode = altSetSwapMode;
            bd.padTouchModeL = vrControllers[0].padTouchModes[0];
            bd.padTouchModeR = vrControllers[1].padTouchModes[0];
            bd.padTouchModeLAlt = vrControllers[0].padTouchModes[1];
            bd.padTouchModeRAlt = vrControllers[1].padTouchModes[1];
            bd.baseMouseSpeed = baseMouseSpeed;
            bd.baseScrollSpeed = baseScrollSpeed;
            bd.modifierValue = modifierValue;
            bd.scrollValue = scrollValue;
            bd.autoConnectGamepad = autoConnectToggle.isOn;
            bd.doStickJitter = doStickJitter;
            bd.gamepadType = (byte)gamepadTypeBindings;
            bd.bindingsPage = handheldSettings.GetBindingsPage;
            bd.keyboardTab = handheldSettings.GetKeyboardTab;

            // Make data readable and convert to JSON
            var jsonData = JsonUtility.ToJson(bd, true);
            var path = handheldSettings.GetSavePath() + "/Bindings/";

            // Attempt to save the file.
            try
            {
                // If the data file directory doesn't exist, create it.
                if (!System.IO.Directory.Exists(path))
                {
                    DebugUtilities.Log("Bindings directory does not exist. Creating it...");
                    System.IO.Directory.CreateDirectory(path);
                }

                // write data
                if (auto)
                {
                    // Autosaves always go to one file. Profiles go to BindingsProfile followed by
                    // num, so num 3 gives BindingsProfile3.uwu.
                    FileSystem.WriteAllText(path + "/BindingsAutoSave.uwu", jsonData);
                    DebugUtilities.Log("Bindings auto-saved successfully!");
                }
                else
                {
                    FileSystem.WriteAllText(path + string.Format("/BindingsProfile{0}.uwu", num), jsonData);
                    DebugUtilities.Log(string.Format("Bindings profile {0} saved successfully!", num));

                    // Update the part where it says "Save Successful".
                    saveSuccessfulText.text = "Save Successful!";
                    saveSuccessfulText.color = Color.green;
                }
            }
            catch (Exception e)
            {
                // Any exception, from the directory check through the write, is reported in
                // saveSuccessfulText and logged, and nothing is rethrown.
                if (auto)
                {
                    saveSuccessfulText.text = "Auto-Save Failed!";
                    saveSuccessfulText.color = Color.red;
                    DebugUtilities.Log("Auto-save failed: " + e.Message);
                }
                else
                {
                    saveSuccessfulText.text = "Save Failed!";
                    saveSuccessfulText.color = Color.red;
                    DebugUtilities.Log("Manual save failed: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Called after binding and setting changes. It writes nothing while isLoading or
        /// isResetting is set.
        /// </summary>
        public void AutoSave()
        {
            SaveToJson(0, true);
        }

        /// <summary>
        /// Allocates fresh 16-entry arrays into the BindingsData fields passed by ref, then copies
        /// one hand/set row into them.
        /// </summary>
        private void SaveInputs(byte controller, byte set, ref string[] bindedButtonNames, ref byte[] buttonTypes, ref float[] analogModifiers)
        {
            bindedButtonNames = new string[inputsPerVRCon];
            buttonTypes = new byte[inputsPerVRCon];
            analogModifiers = new float[inputsPerVRCon];
            for (byte input = 0; input < inputsPerVRCon; input++)
            {
                bindedButtonNames[input] = vrControllers[controller].bindedInputNames[set, input];
                buttonTypes[input] = vrControllers[controller].inputTypes[set, input];
                analogModifiers[input] = vrControllers[controller].inputModifiers[set, input];
            }
        }

        // Load most recent auto-save
        private void AutoLoad()
        {
            // isLoading stays set for the whole load, so the many autosaves triggered while
            // ParseJson rebuilds bindings are suppressed. Every exit path clears it again.
            DebugUtilities.Log("Auto-loading auto-saved bindings...");
            isLoading = true;

            // Attempt to load the data file
            try
            {
                // If the data file directory doesn't exist, create it.
                var path = handheldSettings.GetSavePath() + "/Bindings/";
                // Without a Bindings folder, the folder is created, old profile files are
                // migrated, and loading stops there with the visual editor page selected.
                if (!System.IO.Directory.Exists(path))
                {
                    DebugUtilities.Log("Bindings directory does not exist. Creating it and checking legacy directory...");
                    System.IO.Directory.CreateDirectory(path);

                    // Check if legacy directory exists
                    CheckForLegacy();

                    // Update the status text
                    saveSuccessfulText.text = "Folder Created!";
                    saveSuccessfulText.color = Color.green;

                    // Don't skip loading like if an autosave doesn't exist,
                    // otherwise it'll leave a few parts of the UI blank.
                    isLoading = false;

                    // Set Bindings page to Visual editor,
                    // users without bindings probably shouldn't be changing things via Advanced editor.
                    handheldSettings.SetBindingsPage(0);
                    ShowRebindConfirmText(RebindConfirmMsg.Hide);
                    return;
                }

                // Check if file exists
                path += "/BindingsAutoSave.uwu";
                // A missing autosave is not an error: loading stops with the current bindings and
                // the visual editor page.
                if (!FileSystem.Exists(path))
                {
                    DebugUtilities.Log("Cannot load bindings auto-save as it does not exist.");
                    isLoading = false;

                    // Set Bindings page to Visual editor,
                    // users without bindings probably shouldn't be changing things via Advanced editor.
                    handheldSettings.SetBindingsPage(0);
                    ShowRebindConfirmText(RebindConfirmMsg.Hide);
                    return;
                }

                // Parse data
                var bd = JsonUtility.FromJson<BindingsData>(FileSystem.ReadAllText(path));
                ParseJson(bd);

                // Update the part where it says "Load Successful".
                saveSuccessfulText.text = "Auto-Load Successful!";
                saveSuccessfulText.color = Color.green;
                DebugUtilities.Log("Bindings auto-save loaded successfully!");
            }
            catch (Exception e)
            {
                // Any read or parse failure only sets the status text, logs the error and selects
                // the visual editor page. The bindings as they stood before the load remain.
                saveSuccessfulText.text = "Auto-Load Failed!";
                saveSuccessfulText.color = Color.red;
                DebugUtilities.Log("Bindings auto-save failed to load: " + e.Message);

                // Set Bindings page to Visual editor,
                // users without bindings probably shouldn't be changing things via Advanced editor.
                handheldSettings.SetBindingsPage(0);
            }

            // Resume saving changes
            isLoading = false;
            ShowRebindConfirmText(RebindConfirmMsg.Hide);
            return;
        }

        // Bindings profile save thing
        public void LoadFromJson(byte num)
        {
            // Follows the same sequence as AutoLoad for profile num. A missing profile reports
            // that the binding was not found and leaves the bindings page unchanged.
            isLoading = true;

            // Attempt to load the data file
            try
            {
                // If the data file directory doesn't exist, create it.
                var path = handheldSettings.GetSavePath() + "/Bindings/";
                if (!System.IO.Directory.Exists(path))
                {
                    DebugUtilities.Log("Bindings directory does not exist. Creating it and checking legacy directory...");
                    System.IO.Directory.CreateDirectory(path);

                    // Check if legacy directory exists
                    CheckForLegacy();

                    // Update the status text
                    saveSuccessfulText.text = "Folder Created!";
                    saveSuccessfulText.color = Color.green;

                    // Don't skip loading like if an autosave doesn't exist,
                    // otherwise it'll leave a few parts of the UI blank.
                    isLoading = false;
                    return;
                }

                // Check if file exists
                path += string.Format("/BindingsProfile{0}.uwu", num);
                if (!FileSystem.Exists(path))
                {
                    DebugUtilities.Log(string.Format("Cannot load bindings profile {0} as it does not exist.", num));
                    saveSuccessfulText.text = "Binding not found!";
                    saveSuccessfulText.color = Color.red;
                    isLoading = false;
                    return;
                }

                // Parse data
                var bd = JsonUtility.FromJson<BindingsData>(FileSystem.ReadAllText(path));
                ParseJson(bd);

                // Update the part where it says "Load Successful".
                DebugUtilities.Log(string.Format("Bindings profile {0} loaded successfully!", num));
                saveSuccessfulText.text = "Load Successful!";
                saveSuccessfulText.color = Color.green;
            }
            catch (Exception e)
            {
                saveSuccessfulText.text = "Load Failed!";
                saveSuccessfulText.color = Color.red;
                DebugUtilities.Log(string.Format("Bindings profile {0} failed to load: {1}", num, e.Message));
            }

            // Resume saving changes
            isLoading = false;
        }

        /// <summary>
        /// Copies old BindingsDataFile{i}.json files, for i from 0 to 255, from
        /// Application.dataPath into the Bindings folder as BindingsProfile{i}.uwu. The number is
        /// kept and the originals are left in place. Only the text is copied; a later load parses
        /// it as BindingsData.
        /// </summary>
        private void CheckForLegacy()
        {
            var dataPath = handheldSettings.GetSavePath() + "/Bindings/";
            int counter = 0;

            for (int i = 0; i < 256; i++)
            {
                if (FileSystem.Exists(string.Format("{0}/BindingsDataFile{1}.json", Application.dataPath, i)))
                {
                    var file = FileSystem.ReadAllText(string.Format("{0}/BindingsDataFile{1}.json", Application.dataPath, i));
                    FileSystem.WriteAllText(string.Format("{0}/BindingsProfile{1}.uwu", dataPath, i), file);
                    counter++;
                }
            }

            DebugUtilities.Log(string.Format("{0} Bindings profiles were found and migrated", counter));
        }

        /// <summary>
        /// Loads a named preset from StreamingAssets/BindingPresets in the same way. A missing or
        /// unreadable file ends in the failure message through the catch.
        /// </summary>
        public void LoadPreset(string name)
        {
            isLoading = true;

            // Attempt to load the data file
            try
            {
                // Parse data
                var bd = JsonUtility.FromJson<BindingsData>(FileSystem.ReadAllText(Application.dataPath + "/StreamingAssets/BindingPresets/" + name + ".uwu"));
                ParseJson(bd);

                // Update the part where it says "Load Successful".
                saveSuccessfulText.text = "Preset Loaded!";
                saveSuccessfulText.color = Color.green;
                DebugUtilities.Log("Preset loaded successfully!");
            }
            catch (Exception e)
            {
                saveSuccessfulText.text = "Preset Load Failed!";
                saveSuccessfulText.color = Color.red;
                DebugUtilities.Log("Something went wrong when loading the preset: " + e.Message);
            }

            // Resume saving changes
            isLoading = false;
        }

        /// <summary>
        /// Replaces all bindings and settings from data. It starts with ResetBindings, so slots
        /// missing from the file end up unbound. Each hand/set row is then routed through
        /// LoadInputs after controllerBeingBinded and setBeingBinded are set, because LoadInputs
        /// reuses the public binding methods that write to the current selection.
        /// </summary>
        private void ParseJson(BindingsData data)
        {
            if (data == null) { return; }

            // reset all binds and uncheck toggle buttons
            ResetBindings();

            // Swap mode is restored through the method so the set resets to main.
            // SetIsOnWithoutNotify then keeps the toggle's handler from running it a second time.
            SetAltSetSwapMode(data.altSetSwapMode);
            altSetSwapModeToggle.SetIsOnWithoutNotify(data.altSetSwapMode);

            controllerBeingBinded = 0; setBeingBinded = 0; LoadInputs(data.BindedButtonNamesL, data.ButtonTypesL, data.AnalogModifiersL);
            controllerBeingBinded = 0; setBeingBinded = 1; LoadInputs(data.BindedButtonNamesLAlt, data.ButtonTypesLAlt, data.AnalogModifiersLAlt);
            controllerBeingBinded = 1; setBeingBinded = 0; LoadInputs(data.BindedButtonNamesR, data.ButtonTypesR, data.AnalogModifiersR);
            controllerBeingBinded = 1; setBeingBinded = 1; LoadInputs(data.BindedButtonNamesRAlt, data.ButtonTypesRAlt, data.AnalogModifiersRAlt);
            // Touch modes go through the setters; the matching toggles are then set without
            // notification.
            SetPadTouchModeL(data.padTouchModeL);
            SetPadTouchModeLAlt(data.padTouchModeLAlt);
            SetPadTouchModeR(data.padTouchModeR);
            SetPadTouchModeRAlt(data.padTouchModeRAlt);
            leftTouchToggle.SetIsOnWithoutNotify(data.padTouchModeL);
            leftTouchAltToggle.SetIsOnWithoutNotify(data.padTouchModeLAlt);
            rightTouchToggle.SetIsOnWithoutNotify(data.padTouchModeR);
            rightTouchAltToggle.SetIsOnWithoutNotify(data.padTouchModeRAlt);
            // LoadInputs has left modifierValue and scrollValue at the last loaded slot's values.
            // These assignments put the saved slider positions back into the UI.
            baseMouseSpeedSlider.value = data.baseMouseSpeed;
            baseScrollSpeedSlider.value = data.baseScrollSpeed;
            modifierValueSlider.value = data.modifierValue;
            scrollValueSlider.value = data.scrollValue;
            autoConnectToggle.isOn = data.autoConnectGamepad;
            doStickJitterToggle.isOn = data.doStickJitter;
            defaultLayoutToggle.isOn = data.gamepadType == 0;
            xboxLayoutToggle.isOn = data.gamepadType == 1;
            ds4LayoutToggle.isOn = data.gamepadType == 2;

            // A saved type of NoneOrDefault falls back to the handheld default. Example: saved
            // NoneOrDefault with default Xbox360 gives Xbox360. If auto-connect was saved on and
            // no Xbox pad is connected, one is connected, and an existing DS4 object is
            // disconnected first.
            var AutoConGam = (SimGamepadType)(data.gamepadType == (byte)SimGamepadType.NoneOrDefault ? handheldSettings.GetDefaultGamepad : data.gamepadType);

            // Connects only when the target type differs from the connected one, so a matching pad
            // is not toggled off.
            if (data.autoConnectGamepad && ConnectedGamepadType != AutoConGam)
            {
                switch (AutoConGam)
                {
                    case SimGamepadType.Xbox360:
                        ToggleXboxController();
                        break;
                    case SimGamepadType.DualShock4:
                        ToggleDS4Controller();
                        break;
                }
            }

            handheldSettings.SetBindingsPage(data.bindingsPage);
            handheldSettings.SetKeyboardTab(data.keyboardTab);

            // Clears the selection that the loading loop left behind, so the next binding call
            // asks for an input first.
            inputBeingBinded = 0xFF;
            inputBeingBindedName = "none";
            controllerBeingBinded = 0;
            CurrentBindingText.text = "";
            NowBindingText.text = "";
            ShowRebindConfirmText(RebindConfirmMsg.Hide);
        }

        /// <summary>
        /// Replays one saved row into vrControllers[controllerBeingBinded] for setBeingBinded. Each
        /// slot's type is written first and inputBeingBinded is set to that slot. The matching
        /// public binding method is then called with the saved name, which recomputes subtype and
        /// modifier. The old trigger types become analog trigger axes with multiplier 1.
        /// </summary>
        private void LoadInputs(string[] bindedButtonNames, byte[] inputTypes, float[] inputModifers)
        {
            // A missing types array leaves this row as ResetBindings left it, unbound.
            if (inputTypes == null) { return; }
            for (byte input = 0; input < inputTypes.Length; input++)
            {
                vrControllers[controllerBeingBinded].inputTypes[setBeingBinded, input] = inputTypes[input];
                inputBeingBinded = input;
                switch (vrControllers[controllerBeingBinded].inputTypes[setBeingBinded, input])
                {
                    case (byte)SimInputType.Unbound:
                        continue;
                    case (byte)SimInputType.Keyboard:
                        SetKeyBinding(bindedButtonNames[input]);
                        continue;
                    case (byte)SimInputType.Gamepad:
                        SetGamepadBinding(bindedButtonNames[input]);
                        continue;
                    case (byte)SimInputType.MouseLeftClick:
                        SetMouseButton("LClick");
                        continue;
                    case (byte)SimInputType.MouseRightClick:
                        SetMouseButton("RClick");
                        continue;
                    case (byte)SimInputType.MouseMiddleClick:
                        SetMouseButton("MClick");
                        continue;
                    case (byte)SimInputType.MouseScrollUp:
                        // scrollValue has to hold the saved amount before SetMouseButton runs,
                        // because that method copies it into the slot.
                        scrollValue = inputModifers[input];
                        SetMouseButton("ScrUp");
                        continue;
                    case (byte)SimInputType.MouseScrollDown:
                        scrollValue = inputModifers[input];
                        SetMouseButton("ScrDwn");
                        continue;
                    case (byte)SimInputType.GamepadDPadDirection:
                        SetDpadBinding(bindedButtonNames[input]);
                        continue;
                    case (byte)SimInputType.GamepadRTDepreciated:
                        modifierValue = 1;
                        SetAnalogBinding("RTAxis");
                        continue;
                    case (byte)SimInputType.GamepadLTDepreciated:
                        modifierValue = 1;
                        SetAnalogBinding("LTAxis");
                        continue;
                    case (byte)SimInputType.MouseButton4:
                        SetMouseButton("MB4");
                        continue;
                    case (byte)SimInputType.MouseButton5:
                        SetMouseButton("MB5");
                        continue;
                    case (byte)SimInputType.MouseScrollLeft:
                        scrollValue = inputModifers[input];
                        SetMouseButton("ScrLft");
                        continue;
                    case (byte)SimInputType.MouseScrollRight:
                        scrollValue = inputModifers[input];
                        SetMouseButton("ScrRgt");
                        continue;
                    case (byte)SimInputType.UseAltBindings:
                        // Writes the alt-set action into both sets of this hand, whichever set is
                        // being loaded.
                        SetAction("useAlternateHold");
                        continue;
                    case (byte)SimInputType.AnalogAxis:
                        // modifierValue has to hold the saved multiplier before SetAnalogBinding
                        // reads it.
                        modifierValue = inputModifers[input];
                        SetAnalogBinding(bindedButtonNames[input]);
                        continue;
                    default:
                        continue;
                }
            }
        }

        /// <summary>
        /// Binding table for one hand. The 2D arrays are indexed [set, input] and change together
        /// through SetBinding. inputStates is per input only, so a held input stays held across a
        /// set switch, while padTouchModes holds one flag per set.
        /// </summary>
        private class VRController
        {
            internal string[,] bindedInputNames = new string[numOfSets, inputsPerVRCon];
            internal byte[,] inputTypes = new byte[numOfSets, inputsPerVRCon];
            /// <summary>
            /// Meaning depends on the type: a virtual-key code for keyboard, a table key for
            /// gamepad and d-pad, and a signed axis code for analog bindings.
            /// </summary>
            internal int[,] inputSubtypes = new int[numOfSets, inputsPerVRCon];
            /// <summary>
            /// Holds the analog multiplier or the scroll amount; 0 for the other types.
            /// </summary>
            internal float[,] inputModifiers = new float[numOfSets, inputsPerVRCon];
            internal bool[] inputStates = new bool[inputsPerVRCon];
            internal bool[] padTouchModes = new bool[numOfSets];

            /// <summary>
            /// Input 0xFF, the unselected marker, is ignored. Any other input outside 0..15, or a
            /// set other than 0 or 1, throws IndexOutOfRangeException.
            /// </summary>
            internal void SetBinding(byte set, byte input, string name, byte type, int subtype, float modifier)
            {
                if (input == 0xFF)
                {
                    return;
                }

                bindedInputNames[set, input] = name;
                inputTypes[set, input] = type;
                inputSubtypes[set, input] = subtype;
                inputModifiers[set, input] = modifier;
            }
        }
#pragma warning restore IDE0044
    }
}
