/*
 * Draws a live overlay of VR controller input and the gamepad bindings it simulates. Initialize
 * caches each button's label and glyph image, then UpdateButtonState paints each of the sixteen
 * buttons per side from the InputSimulator's press state, binding names and button types, with
 * SetButtonShapes and FaceButtonColor picking labels, glyph sprites and colors for the
 * SimGamepadType.Xbox360 or DualShock4 layout or for mouse bindings. While virtual input mode is
 * active, Update moves the stick, trackpad, trigger and grip markers to the SteamVR analog values
 * every frame. UpdateButtonVisability shows only elements whose SteamVR actions are bound on that
 * hand, and a coroutine started in OnEnable refreshes a status line every 0.2 seconds. Some public
 * setters repaint all buttons at once; others only store a value for the next refresh.
 */
using UnityEngine;
using Valve.VR;
using UnityEngine.UI;
using ZanyCat.InputVisualizer.Visuals;

namespace VH
{
    /// <summary>
    /// Button updates do nothing until Initialize has run, because the cached Text entries are
    /// still null and UpdateButtonState returns early on them.
    /// </summary>
    public class InputVisualizer : MonoBehaviour
    {
        /// <summary>
        /// Source of press state, binding names and button types; controller indices 1 and 2 hold
        /// the normal bindings, 3 and 4 the alternate ones.
        /// </summary>
        [SerializeField] private InputSimulator inputSimulator;
        [SerializeField] private SkinsController skinsController;

        /// <summary>
        /// Needs at least 16 entries, in the order SetButtonImagesActive assumes (0 primary, 1
        /// secondary, 2 trigger, 3 grip, 4 stick click, 5 to 8 stick, 9 to 12 and 15 trackpad, 13
        /// trackpad click, 14 menu); each entry needs a Text child and at least one child Image.
        /// </summary>
        [SerializeField] private Image[] buttonImagesL;
        [SerializeField] private Image[] buttonImagesR;
        /// <summary>
        /// Indices 0 to 7 are read; index 0 is also the placeholder glyph in SetButtonShapes for
        /// every gamepad type, so this array must never be empty.
        /// </summary>
        [SerializeField] private Sprite[] ps4ButtonSprites;
        /// <summary>
        /// Five entries per stick: 0 stick click, 1 Y+, 2 Y-, 3 X-, 4 X+.
        /// </summary>
        [SerializeField] private Sprite[] LStickSprites;
        [SerializeField] private Sprite[] RStickSprites;
        /// <summary>
        /// Four entries in the order North, South, West, East.
        /// </summary>
        [SerializeField] private Sprite[] DPadSprites;
        /// <summary>
        /// Eight entries: 0 to 3 for MouseY+, MouseY-, MouseX-, MouseX+, and 4 to 7 for the same
        /// four directions of scroll.
        /// </summary>
        [SerializeField] private Sprite[] mouseSprites;
        /// <summary>
        /// Filled by Initialize from each button image's children; until then every entry is null.
        /// </summary>
        private Text[] buttonTextL = new Text[(int)amountOfButtons];
        private Text[] buttonTextR = new Text[(int)amountOfButtons];
        /// <summary>
        /// Holds the second Image returned by GetComponentsInChildren, which in Unity lists the
        /// button's own Image first, so this is the first Image below it.
        /// </summary>
        private Image[] buttonSymbolsL = new Image[(int)amountOfButtons];
        private Image[] buttonSymbolsR = new Image[(int)amountOfButtons];

        [SerializeField] private RectTransform leftJoystick;
        [SerializeField] private RectTransform rightJoystick;
        [SerializeField] private RectTransform leftTrigger;
        [SerializeField] private RectTransform rightTrigger;
        [SerializeField] private RectTransform leftGrip;
        [SerializeField] private RectTransform rightGrip;
        [SerializeField] private RectTransform leftTrackpad;
        [SerializeField] private RectTransform rightTrackpad;
        /// <summary>
        /// Scaled by trackpad force in UpdateAnalogInputGraphics rather than moved.
        /// </summary>
        [SerializeField] private RectTransform leftPadPress;
        [SerializeField] private RectTransform rightPadPress;

        /// <summary>
        /// UISprite is the background for bindings SetButtonShapes does not handle; knobSprite
        /// replaces it for handled gamepad bindings.
        /// </summary>
        [SerializeField] private Sprite UISprite;
        [SerializeField] private Sprite knobSprite;

        [SerializeField] private Text messageText;

        /// <summary>
        /// These six rects and the message text are resized only by ScaleScreen.
        /// </summary>
        [SerializeField] private RectTransform topBorderCanvasRec;
        [SerializeField] private RectTransform topBackdropRec;
        [SerializeField] private RectTransform topNoSourceRec;
        [SerializeField] private RectTransform mainBorderCanvasRec;
        [SerializeField] private RectTransform mainBackdropRec;
        [SerializeField] private RectTransform mainNoSourceRec;

        [SerializeField] private Camera inputVisCam;

        [SerializeField] AllGamepadStyles allGamepadStyles;

        /// <summary>
        /// Chooses which binding set is displayed: false reads controllers 1 and 2, true reads 3
        /// and 4.
        /// </summary>
        private bool useAlt = false;

        /// <summary>
        /// Replaced by SetButtonColors; new values appear only when buttons are next repainted.
        /// </summary>
        private Color buttonUpColor = new Color(0.1f, 0.1f, 0.1f);
        private Color buttonDownColor = Color.white;
        private Color buttonUpTextColor = Color.white;
        private Color buttonDownTextColor = Color.black;

        /// <summary>
        /// Static, so it is set before the instance array initializers above read it.
        /// </summary>
        private static readonly byte amountOfButtons = 16;

        /// <summary>
        /// Queried again on every read, so each Default message shows the title current at that
        /// moment.
        /// </summary>
        private string ForegroundWindowTitle => WindowTitles.GetForegroundWinTitle();

        /// <summary>
        /// Latched by the InputIssue message; while set, SetInputMessage ignores everything except
        /// InputIssuesFixed.
        /// </summary>
        private bool inputIssues = false;

        /// <summary>
        /// Compared against SimGamepadType values in SetButtonShapes; a value matching neither case
        /// leaves only the mouse mappings active.
        /// </summary>
        private int gamepadType = (int)SimGamepadType.Xbox360;

        private int faceButtonColorMode = (int)FaceButtonColorMode.OnGlyphs;

        private bool dispTopWinTitle = true;

        /// <summary>
        /// When false, UpdateButtonVisability hides every input element and the virtual message
        /// becomes InputSimOff.
        /// </summary>
        private bool doInputSimIsOn = true;

        /// <summary>
        /// Lets SwitchMessage skip rewriting a non-Default message that is already shown.
        /// </summary>
        private InputMessages currentMsg = InputMessages.Default;

        /// <summary>
        /// Kept so StartMessageLoop can stop the running loop before starting another one.
        /// </summary>
        private Coroutine messageLoopCoroutine;

        #region Unity Functions
        private void OnEnable()
        {
            // Runs on every enable, so visibility and message reflect bindings or settings changed
            // while disabled.
            UpdateButtonVisability();
            UpdateInputMessage();
            // Starts the polling loop that keeps the message current from here on.
            StartMessageLoop();
        }

        private void Update()
        {
            // Analog markers are only driven in virtual input mode; in other modes they keep their
            // last positions.
            if (InputModeHandler.ActiveInputMode != InputMode.Virtual) return;
            UpdateAnalogInputGraphics();
        }
        #endregion

        #region Initialize
        public void Initialize()
        {
            // Caches and clears every button slot on both sides before any repaint; a missing Text
            // child or a button with no Image below it throws here.
            for (byte x = 0; x < amountOfButtons; x++) {
                buttonTextL[x] = buttonImagesL[x].GetComponentInChildren<Text>();
                buttonTextR[x] = buttonImagesR[x].GetComponentInChildren<Text>();

                buttonTextL[x].text = "";
                buttonTextR[x].text = "";

                // Index 0 of this array is the button's own Image, so the glyph is taken from
                // index 1.
                Image[] glyphImages = buttonImagesL[x].GetComponentsInChildren<Image>();
                buttonSymbolsL[x] = glyphImages[1];
                glyphImages = buttonImagesR[x].GetComponentsInChildren<Image>();
                buttonSymbolsR[x] = glyphImages[1];

                // Glyphs stay hidden until SetButtonShapes decides a binding needs one.
                buttonSymbolsL[x].enabled = false;
                buttonSymbolsR[x].enabled = false;
            }

            // Skins load before the first repaint so the repaint below uses them.
            skinsController.AutoLoad();

            // First full repaint; earlier calls returned early because the Text caches were empty.
            UpdateAllButtons();

            DebugUtilities.Log("Input Visualizer initialized");
        }
        #endregion

        #region Update Analog Input Graphics
        /// <summary>
        /// Joystick and trackpad axes are used directly as anchored offsets, triggers move down by
        /// their value and grips move sideways, the right one mirrored.
        /// </summary>
        private void UpdateAnalogInputGraphics()
        {
            // Each axis is read once per component; the left stick at (0.5, -1) places its marker
            // at (0.5, -1) relative to its anchor.
            leftJoystick.anchoredPosition = new Vector3(SteamVR_Actions._default.joystick.GetAxis(SteamVR_Input_Sources.LeftHand).x, SteamVR_Actions._default.joystick.GetAxis(SteamVR_Input_Sources.LeftHand).y, 0);
            rightJoystick.anchoredPosition = new Vector3(SteamVR_Actions._default.joystick.GetAxis(SteamVR_Input_Sources.RightHand).x, SteamVR_Actions._default.joystick.GetAxis(SteamVR_Input_Sources.RightHand).y, 0);
            // Negated so a fully pulled trigger (1) sits one unit below its rest position.
            leftTrigger.anchoredPosition = new Vector3(0, SteamVR_Actions._default.trigger_analog.GetAxis(SteamVR_Input_Sources.LeftHand) * -1, 0);
            rightTrigger.anchoredPosition = new Vector3(0, SteamVR_Actions._default.trigger_analog.GetAxis(SteamVR_Input_Sources.RightHand) * -1, 0);
            leftGrip.anchoredPosition = new Vector3(SteamVR_Actions._default.grip_analog.GetAxis(SteamVR_Input_Sources.LeftHand), 0, 0);
            // Negated so the right grip moves in the opposite direction from the left one.
            rightGrip.anchoredPosition = new Vector3(-SteamVR_Actions._default.grip_analog.GetAxis(SteamVR_Input_Sources.RightHand), 0, 0);

            // Shrinks the press marker as force rises: force 0 gives 0.06, force 1 gives 0.06 ×
            // 0.75 = 0.045.
            var temp = 0.06f * (1 - SteamVR_Actions._default.trackpad_force.GetAxis(SteamVR_Input_Sources.LeftHand) / 4.0f);
            leftPadPress.localScale = new Vector3(temp, temp, 1);
            temp = 0.06f * (1 - SteamVR_Actions._default.trackpad_force.GetAxis(SteamVR_Input_Sources.RightHand) / 4.0f);
            rightPadPress.localScale = new Vector3(temp, temp, 1);

            leftTrackpad.anchoredPosition = new Vector3(SteamVR_Actions._default.trackpad.GetAxis(SteamVR_Input_Sources.LeftHand).x, SteamVR_Actions._default.trackpad.GetAxis(SteamVR_Input_Sources.LeftHand).y, 0);
            rightTrackpad.anchoredPosition = new Vector3(SteamVR_Actions._default.trackpad.GetAxis(SteamVR_Input_Sources.RightHand).x, SteamVR_Actions._default.trackpad.GetAxis(SteamVR_Input_Sources.RightHand).y, 0);
        }
        #endregion

        #region Update Button Colors And Names 
        /// <summary>
        /// Call this function to update the colors of a specific button depending on the buttonstate, as also to update the name it is bound to
        /// </summary>
        /// <param name="button"></param>
        public void UpdateButtonState(byte button)
        {
            // Rejects indices of 16 or more and any call before Initialize, while the Text cache
            // is still null.
            if (button >= amountOfButtons || !buttonTextL[button]) return;

            // set colors for each button on each controller
            if (inputSimulator.GetButtonDown(button, 2))
            {
                buttonImagesL[button].color = buttonDownColor;
                buttonTextL[button].color = buttonDownTextColor;
            }
            else
            {
                buttonImagesL[button].color = buttonUpColor;
                buttonTextL[button].color = buttonUpTextColor;
            }
            if (inputSimulator.GetButtonDown(button, 1))
            {
                buttonImagesR[button].color = buttonDownColor;
                buttonTextR[button].color = buttonDownTextColor;
            }
            else
            {
                buttonImagesR[button].color = buttonUpColor;
                buttonTextR[button].color = buttonUpTextColor;
            }

            // fill in button text
            if (useAlt)
            {
                // left controller
                if (inputSimulator.GetBindedButtonName(button, 3, false) != null )
                    buttonTextR[button].text = inputSimulator.GetBindedButtonName(button, 3, false);
                else
                    buttonTextR[button].text = "";

                // right controller
                if (inputSimulator.GetBindedButtonName(button, 4, false) != null )
                    buttonTextL[button].text = inputSimulator.GetBindedButtonName(button, 4, false);
                else
                    buttonTextL[button].text = "";

                // fill in button images based on input type
                if (inputSimulator.GetButtonType(button, 4) == 2 || 
                    inputSimulator.GetButtonType(button, 4) == 8) 
                {
                    // Runs after the press colors above, so for face buttons FaceButtonColor can
                    // override them.
                    SetButtonShapes(inputSimulator.GetBindedButtonName(button, 4, false), button, true);
                }
                else if (inputSimulator.GetButtonType(button, 4) == 30) 
                {
                    SetButtonShapes(inputSimulator.GetBindedButtonName(button, 4, false), button, true);
                }
                else
                {
                    buttonImagesL[button].sprite = UISprite;
                    buttonSymbolsL[button].enabled = false;
                }

                // Same choice for the R side, using controller 3's type and name.
                if (inputSimulator.GetButtonType(button, 3) == 2 || 
                    inputSimulator.GetButtonType(button, 3) == 8) 
                {
                    SetButtonShapes(inputSimulator.GetBindedButtonName(button, 3, false), button, false);
                }
                else if (inputSimulator.GetButtonType(button, 3) == 30) 
                {
                    SetButtonShapes(inputSimulator.GetBindedButtonName(button, 3, false), button, false);
                }
                else
                {
                    buttonImagesR[button].sprite = UISprite;
                    buttonSymbolsR[button].enabled = false;
                }
                // Visibility is refreshed on every single button update, so UpdateAllButtons runs
                // it sixteen times.
                UpdateButtonVisability();
            }
            else // not using alt binds
            {
                // left controller
                if (inputSimulator.GetBindedButtonName(button, 1, false) != null )
                    buttonTextR[button].text = inputSimulator.GetBindedButtonName(button, 1, false);
                else
                    buttonTextR[button].text = "";

                // right controller
                if (inputSimulator.GetBindedButtonName(button, 2, false) != null )
                    buttonTextL[button].text = inputSimulator.GetBindedButtonName(button, 2, false);
                else
                    buttonTextL[button].text = "";

                // set images based on input type
                if (inputSimulator.GetButtonType(button, 2) == 2 || 
                    inputSimulator.GetButtonType(button, 2) == 8) 
                {
                    SetButtonShapes(inputSimulator.GetBindedButtonName(button, 2, false), button, true);
                }
                else if(inputSimulator.GetButtonType(button, 2) == 30)
                {
                    SetButtonShapes(inputSimulator.GetBindedButtonName(button, 2, false), button, true);
                }
                else
                {
                    buttonImagesL[button].sprite = UISprite;
                    buttonSymbolsL[button].enabled = false;
                }

                // Controller 1 drives the R side in normal mode.
                if (inputSimulator.GetButtonType(button, 1) == 2 || 
                    inputSimulator.GetButtonType(button, 1) == 8) 
                {
                    SetButtonShapes(inputSimulator.GetBindedButtonName(button, 1, false), button, false);
                }
                else if(inputSimulator.GetButtonType(button, 1) == 30)
                {
                    SetButtonShapes(inputSimulator.GetBindedButtonName(button, 1, false), button, false);
                }
                else
                {
                    buttonImagesR[button].sprite = UISprite;
                    buttonSymbolsR[button].enabled = false;
                }
                UpdateButtonVisability();
            }
        }

        /// <summary>
        /// Builds label, glyph sprite and color from the binding name in two passes: a gamepad-type
        /// switch, then a mouse switch that applies for any gamepad type and wins if a name matches
        /// both. Names matched by no case keep their raw name as the label with no glyph; for
        /// example LShoulder on Xbox360 becomes "LB" over knobSprite with the glyph hidden.
        /// </summary>
        private void SetButtonShapes(string buttonName, byte button, bool isLeft)
        {
            // Defaults: label is the raw name, glyph hidden and white, background switched to
            // knobSprite.
            string buttonText = buttonName;
            Color buttonColor = Color.white;
            Sprite buttonSprite = ps4ButtonSprites[0];
            bool useSprite = false;
            bool useDefaultImage = true;
            bool isFaceButton = false;

            // useSprite means the sprite is on the button
            // useDefaultImage means the sprite is in the sprite slot on the correct button image (handled in gamepad skins script)
            // isFaceButton should nto be used for anything other than face buttons

            if (isLeft)
            {
                // Hidden first so a glyph from an earlier binding does not linger when the new one
                // uses none.
                buttonSymbolsL[button].enabled = false;
            }
            else
            {
                buttonSymbolsR[button].enabled = false;
            }

            switch (gamepadType)
            {
                // Face buttons keep their letter as text and only take their color from the Xbox
                // style data.
                case (int)SimGamepadType.Xbox360:
                    FourButtonStyleData xboxStyleData = allGamepadStyles.Xbox.FaceButtons;
                    switch (buttonName)
                    {
                        case "A":
                            buttonColor = xboxStyleData.South.Color;
                            isFaceButton = true;
                            break;
                        case "B":
                            buttonColor = xboxStyleData.East.Color;
                            isFaceButton = true;
                            break;
                        case "X":
                            buttonColor = xboxStyleData.West.Color;
                            isFaceButton = true;
                            break;
                        case "Y":
                            buttonColor = xboxStyleData.North.Color;
                            isFaceButton = true;
                            break;
                        // D-pad and stick directions swap their text for a glyph sprite.
                        case "North":
                            buttonText = "";
                            buttonSprite = DPadSprites[0];
                            useSprite = true;
                            break;
                        case "South":
                            buttonText = "";
                            buttonSprite = DPadSprites[1];
                            useSprite = true;
                            break;
                        case "West":
                            buttonText = "";
                            buttonSprite = DPadSprites[2];
                            useSprite = true;
                            break;
                        case "East":
                            buttonText = "";
                            buttonSprite = DPadSprites[3];
                            useSprite = true;
                            break;
                        case "LStick":
                            buttonText = "";
                            buttonSprite = LStickSprites[0];
                            useSprite = true;
                            break;
                        case "LStickY+":
                            buttonText = "";
                            buttonSprite = LStickSprites[1];
                            useSprite = true;
                            break;
                        case "LStickY-":
                            buttonText = "";
                            buttonSprite = LStickSprites[2];
                            useSprite = true;
                            break;
                        case "LStickX-":
                            buttonText = "";
                            buttonSprite = LStickSprites[3];
                            useSprite = true;
                            break;
                        case "LStickX+":
                            buttonText = "";
                            buttonSprite = LStickSprites[4];
                            useSprite = true;
                            break;
                        case "RStick":
                            buttonText = "";
                            buttonSprite = RStickSprites[0];
                            useSprite = true;
                            break;
                        case "RStickY+":
                            buttonText = "";
                            buttonSprite = RStickSprites[1];
                            useSprite = true;
                            break;
                        case "RStickY-":
                            buttonText = "";
                            buttonSprite = RStickSprites[2];
                            useSprite = true;
                            break;
                        case "RStickX-":
                            buttonText = "";
                            buttonSprite = RStickSprites[3];
                            useSprite = true;
                            break;
                        case "RStickX+":
                            buttonText = "";
                            buttonSprite = RStickSprites[4];
                            useSprite = true;
                            break;
                        case "LShoulder":
                            buttonText = "LB";
                            break;
                        case "RShoulder":
                            buttonText = "RB";
                            break;
                        case "LTAxis":
                            buttonText = "LT";
                            break;
                        case "RTAxis":
                            buttonText = "RT";
                            break;
                        case "Touchpad":
                            buttonText = "Tpad";
                            break;

                    }
                    break;
                // Face buttons here become sprites: A uses ps4ButtonSprites[3], B [1], X [0], Y
                // [2], each tinted from the PlayStation style's matching direction.
                case (int)SimGamepadType.DualShock4:
                    FourButtonStyleData psStyleData = allGamepadStyles.PlayStation.FaceButtons;
                    switch (buttonName)
                    {
                        case "A":
                            buttonText = "";
                            buttonSprite = ps4ButtonSprites[3];
                            buttonColor = psStyleData.South.Color;
                            useSprite = true;
                            isFaceButton = true;
                            break;
                        case "B":
                            buttonText = "";
                            buttonSprite = ps4ButtonSprites[1];
                            buttonColor = psStyleData.East.Color;
                            useSprite = true;
                            isFaceButton = true;
                            break;
                        case "X":
                            buttonText = "";
                            buttonSprite = ps4ButtonSprites[0];
                            buttonColor = psStyleData.West.Color;
                            useSprite = true;
                            isFaceButton = true;
                            break;
                        case "Y":
                            buttonText = "";
                            buttonSprite = ps4ButtonSprites[2];
                            buttonColor = psStyleData.North.Color;
                            useSprite = true;
                            isFaceButton = true;
                            break;
                        // Start, Back and Guide get relabelled; Start and Back have no case under
                        // Xbox360 and show their raw names there.
                        case "Start":
                            buttonText = "Options";
                            break;
                        case "Back":
                            buttonText = "Share";
                            break;
                        case "Touchpad":
                            buttonText = "Tpad";
                            break;
                        case "North":
                            buttonText = "";
                            buttonSprite = ps4ButtonSprites[4];
                            useSprite = true;
                            break;
                        case "South":
                            buttonText = "";
                            buttonSprite = ps4ButtonSprites[5];
                            useSprite = true;
                            break;
                        case "West":
                            buttonText = "";
                            buttonSprite = ps4ButtonSprites[6];
                            useSprite = true;
                            break;
                        case "East":
                            buttonText = "";
                            buttonSprite = ps4ButtonSprites[7];
                            useSprite = true;
                            break;
                        case "LStick":
                            buttonText = "";
                            buttonSprite = LStickSprites[0];
                            useSprite = true;
                            break;
                        case "LStickY+":
                            buttonText = "";
                            buttonSprite = LStickSprites[1];
                            useSprite = true;
                            break;
                        case "LStickY-":
                            buttonText = "";
                            buttonSprite = LStickSprites[2];
                            useSprite = true;
                            break;
                        case "LStickX-":
                            buttonText = "";
                            buttonSprite = LStickSprites[3];
                            useSprite = true;
                            break;
                        case "LStickX+":
                            buttonText = "";
                            buttonSprite = LStickSprites[4];
                            useSprite = true;
                            break;
                        case "RStick":
                            buttonText = "";
                            buttonSprite = RStickSprites[0];
                            useSprite = true;
                            break;
                        case "RStickY+":
                            buttonText = "";
                            buttonSprite = RStickSprites[1];
                            useSprite = true;
                            break;
                        case "RStickY-":
                            buttonText = "";
                            buttonSprite = RStickSprites[2];
                            useSprite = true;
                            break;
                        case "RStickX-":
                            buttonText = "";
                            buttonSprite = RStickSprites[3];
                            useSprite = true;
                            break;
                        case "RStickX+":
                            buttonText = "";
                            buttonSprite = RStickSprites[4];
                            useSprite = true;
                            break;
                        case "Guide":
                            buttonText = "PS";
                            break;
                        case "LShoulder":
                            buttonText = "L1";
                            break;
                        case "RShoulder":
                            buttonText = "R1";
                            break;
                        case "LTAxis":
                            buttonText = "L2";
                            break;
                        case "RTAxis":
                            buttonText = "R2";
                            break;
                    }
                    break;
            }

            // Mouse and scroll names also set useDefaultImage to false, so the background sprite
            // is left as it was instead of being replaced by knobSprite.
            switch (buttonName)
            {
                case "MouseY+":
                    buttonText = "";
                    buttonSprite = mouseSprites[0];
                    useSprite = true;
                    useDefaultImage = false;
                    break;
                case "MouseY-":
                    buttonText = "";
                    buttonSprite = mouseSprites[1];
                    useSprite = true;
                    useDefaultImage = false;
                    break;
                case "MouseX-":
                    buttonText = "";
                    buttonSprite = mouseSprites[2];
                    useSprite = true;
                    useDefaultImage = false;
                    break;
                case "MouseX+":
                    buttonText = "";
                    buttonSprite = mouseSprites[3];
                    useSprite = true;
                    useDefaultImage = false;
                    break;
                case "ScrollY+":
                    buttonText = "";
                    buttonSprite = mouseSprites[4];
                    useSprite = true;
                    useDefaultImage = false;
                    break;
                case "ScrollY-":
                    buttonText = "";
                    buttonSprite = mouseSprites[5];
                    useSprite = true;
                    useDefaultImage = false;
                    break;
                case "ScrollX-":
                    buttonText = "";
                    buttonSprite = mouseSprites[6];
                    useSprite = true;
                    useDefaultImage = false;
                    break;
                case "ScrollX+":
                    buttonText = "";
                    buttonSprite = mouseSprites[7];
                    useSprite = true;
                    useDefaultImage = false;
                    break;
            }

            // Only face buttons defer to the color mode; every other glyph gets buttonColor, which
            // stays white because only face button cases change it.
            if (isFaceButton)
            {
                FaceButtonColor(button, buttonColor, isLeft);
            }
            else if (isLeft)
            {
                buttonSymbolsL[button].color = buttonColor;
            }
            else
            {
                buttonSymbolsR[button].color = buttonColor;
            }

            if (isLeft)
            {
                // When useDefaultImage is false the background keeps whatever sprite it already
                // had.
                if (useDefaultImage)
                {
                    buttonImagesL[button].sprite = knobSprite;
                }

                buttonTextL[button].text = buttonText;
                // The sprite is assigned even when useSprite is false; it simply stays hidden.
                buttonSymbolsL[button].sprite = buttonSprite;
                buttonSymbolsL[button].enabled = useSprite;
            }
            else
            {
                if (useDefaultImage)
                {
                    buttonImagesR[button].sprite = knobSprite;
                }

                buttonTextR[button].text = buttonText;
                buttonSymbolsR[button].sprite = buttonSprite;
                buttonSymbolsR[button].enabled = useSprite;
            }
        }

        /// <summary>
        /// Applies the face button color mode on top of the press colors UpdateButtonState already
        /// set, so it must run after them.
        /// </summary>
        private void FaceButtonColor(byte button, Color newColor, bool isLeft)
        {
            // Queries controller 0 for the L side and 1 for the R side to decide the pressed look.
            byte controller = (byte)(isLeft ? 0 : 1);
            bool buttonIsDown = inputSimulator.GetButtonDown(button, controller);
            switch (faceButtonColorMode)
            {
                // Label and glyph always take the style color; the background keeps the press
                // color set earlier.
                case (int)FaceButtonColorMode.OnGlyphs:
                    if (isLeft)
                    {
                        // this one doesnt have a seperate buttonDown text color so just change the color
                        buttonTextL[button].color = newColor;
                        buttonSymbolsL[button].color = newColor;
                    }
                    else
                    {
                        // this one doesnt have a seperate buttonDown text color so just change the color
                        buttonTextR[button].color = newColor;
                        buttonSymbolsR[button].color = newColor;
                    }
                    break;
                // Swaps roles on press: when released the background shows the style color with up
                // text colors on top, when pressed the background turns buttonDownColor and label
                // and glyph take the style color.
                case (int)FaceButtonColorMode.BehindGlyphs:
                    if (isLeft)
                    {
                        buttonImagesL[button].color = buttonIsDown ? buttonDownColor : newColor;
                        buttonTextL[button].color = buttonIsDown ? newColor : buttonUpTextColor;
                        buttonSymbolsL[button].color = buttonIsDown ? newColor : buttonUpTextColor;
                    }
                    else
                    {
                        buttonImagesR[button].color = buttonIsDown ? buttonDownColor : newColor;
                        buttonTextR[button].color = buttonIsDown ? newColor : buttonUpTextColor;
                        buttonSymbolsR[button].color = buttonIsDown ? newColor : buttonUpTextColor;
                    }
                    break;
                // Any other mode ignores the style color; the glyph follows the up or down text
                // color and the label keeps what UpdateButtonState gave it.
                default:
                    if (isLeft)
                    {
                        buttonSymbolsL[button].color = buttonIsDown ? buttonDownTextColor : buttonUpTextColor;
                    }
                    else
                    {
                        buttonSymbolsR[button].color = buttonIsDown ? buttonDownTextColor : buttonUpTextColor;
                    }
                    break;
            }
        }

        /// <summary>
        /// Call this function to unbind a given binding on a given controller
        /// </summary>
        /// <param name="button"></param>
        public void UnbindButton(byte button)
        {
            // Only clears the label on the side being bound (1 maps to the R arrays, anything else
            // to L); colors and glyphs stay until the next repaint, and there is no null check
            // before Initialize.
            if (button >= amountOfButtons) return;

            if (inputSimulator.controllerBeingBinded == 1)
            {
                buttonTextR[button].text = "";
            }
            else
            {
                buttonTextL[button].text = "";
            }
        }

        /// <summary>
        /// Call this function to unbind all bindings on both controllers
        /// </summary>
        public void UnbindAllButtons()
        {
            // Repaints from whatever the simulator now reports, so cleared bindings show as empty
            // labels.
            UpdateAllButtons();
        }

        /// <summary>
        /// Call this function to switch the UI between showing the normal bindings and the alternate bindings
        /// </summary>
        /// <param name="state"></param>
        public void UseAlternateBindings(bool state)
        {
            // Repaints at once, since every label, glyph and type lookup depends on which binding
            // set is read.
            useAlt = state;
            UpdateAllButtons();
        }

        /// <summary>
        /// Call this function to update the colors and text of all buttons on both controllers
        /// </summary>
        public void UpdateAllButtons()
        {
            // Each call also refreshes visibility, so one full repaint runs UpdateButtonVisability
            // sixteen times.
            for (byte button = 0; button < amountOfButtons; button++) UpdateButtonState(button);
        }
        #endregion

        /// <summary>
        /// Call this function to enable and disable input UI elements based on their bindings
        /// </summary>
        public void UpdateButtonVisability()
        {
            // With the simulator off every element is hidden whatever SteamVR reports.
            if (!doInputSimIsOn)
            {
                HideAllInputs();
                return;
            }

            // Each element is shown only if its SteamVR action has an active binding on that hand;
            // triggers, grips and pad press markers are never hidden here.
            SteamVR_Input_ActionSet_default actions = SteamVR_Actions._default;

            // left controller
            // ------------------------

            // buttons
            SetButtonImagesActive(buttonImagesR, SteamVR_Input_Sources.RightHand);

            rightJoystick.gameObject.SetActive(actions.joystick.GetActiveBinding(SteamVR_Input_Sources.RightHand));

            // trackpad or dpad
            rightTrackpad.gameObject.SetActive(actions.trackpad.GetActiveBinding(SteamVR_Input_Sources.RightHand));

            // right controller
            // ------------------------

            // buttons
            SetButtonImagesActive(buttonImagesL, SteamVR_Input_Sources.LeftHand);

            leftJoystick.gameObject.SetActive(actions.joystick.GetActiveBinding(SteamVR_Input_Sources.LeftHand));

            // trackpad or dpad
            leftTrackpad.gameObject.SetActive(actions.trackpad.GetActiveBinding(SteamVR_Input_Sources.LeftHand));
        }

        /// <summary>
        /// Index positions are fixed to actions, so reordering the serialized button images
        /// requires changing this mapping; the array needs at least 16 entries.
        /// </summary>
        private void SetButtonImagesActive(Image[] buttonImages, SteamVR_Input_Sources inputSource)
        {
            SteamVR_Input_ActionSet_default actions = SteamVR_Actions._default;

            buttonImages[0].gameObject.SetActive(actions.primary_button.GetActiveBinding(inputSource));
            buttonImages[1].gameObject.SetActive(actions.secondary_button.GetActiveBinding(inputSource));
            buttonImages[2].gameObject.SetActive(actions.trigger_button.GetActiveBinding(inputSource));
            buttonImages[3].gameObject.SetActive(actions.grip_button.GetActiveBinding(inputSource));
            buttonImages[4].gameObject.SetActive(actions.joystick_button.GetActiveBinding(inputSource));
            // Entries 5 to 8 all follow the joystick binding, one per stick direction slot.
            buttonImages[5].gameObject.SetActive(actions.joystick.GetActiveBinding(inputSource));
            buttonImages[6].gameObject.SetActive(actions.joystick.GetActiveBinding(inputSource));
            buttonImages[7].gameObject.SetActive(actions.joystick.GetActiveBinding(inputSource));
            buttonImages[8].gameObject.SetActive(actions.joystick.GetActiveBinding(inputSource));
            // Entries 9 to 12 and 15 all follow the trackpad binding.
            buttonImages[9].gameObject.SetActive(actions.trackpad.GetActiveBinding(inputSource));
            buttonImages[10].gameObject.SetActive(actions.trackpad.GetActiveBinding(inputSource));
            buttonImages[11].gameObject.SetActive(actions.trackpad.GetActiveBinding(inputSource));
            buttonImages[12].gameObject.SetActive(actions.trackpad.GetActiveBinding(inputSource));
            buttonImages[13].gameObject.SetActive(actions.trackpad_button.GetActiveBinding(inputSource));
            buttonImages[14].gameObject.SetActive(actions.menu_button.GetActiveBinding(inputSource));
            buttonImages[15].gameObject.SetActive(actions.trackpad.GetActiveBinding(inputSource));
        }

        /// <summary>
        /// Hides both button arrays and both stick and trackpad markers; trigger, grip and pad
        /// press markers are left as they are.
        /// </summary>
        private void HideAllInputs()
        {
            HideButtonImages(buttonImagesL);
            leftJoystick.gameObject.SetActive(false);
            leftTrackpad.gameObject.SetActive(false);
            HideButtonImages(buttonImagesR);
            rightJoystick.gameObject.SetActive(false);
            rightTrackpad.gameObject.SetActive(false);
        }

        private void HideButtonImages(Image[] buttonImages)
        {
            // Walks every entry in the array, including any beyond the first 16.
            foreach (var x in buttonImages) x.gameObject.SetActive(false);
        }

        /// <summary>
        /// type 1 = Xbox, 2 = PS
        /// </summary>
        /// <param name="type"></param>
        public void SetGamepadType(int type)
        {
            // Stored as given and repainted at once; SetButtonShapes matches it against
            // (int)SimGamepadType values.
            gamepadType = type;
            UpdateAllButtons();
        }
        #region Button Colors
        /// <summary>
        /// Only stores the colors; nothing is repainted until UpdateButtonState next runs for each
        /// button.
        /// </summary>
        public void SetButtonColors(Color upColor, Color downColor, Color upTextColor, Color downTextColor)
        {
            buttonUpColor = upColor;
            buttonDownColor = downColor;
            buttonUpTextColor = upTextColor;
            buttonDownTextColor = downTextColor;
        }

        public void SetFaceButtonColorMode(int mode)
        {
            // Repaints at once because the mode only takes effect inside SetButtonShapes.
            faceButtonColorMode = mode;
            UpdateAllButtons();
        }
        #endregion

        #region Message Text
        private void UpdateInputMessage()
        {
            // Outside virtual mode the message is always Default, which shows the window title.
            InputMessages message = InputModeHandler.ActiveInputMode == InputMode.Virtual ? GetVirtualInputMessage() : InputMessages.Default;
            SetInputMessage(message);
        }

        private InputMessages GetVirtualInputMessage()
        {
            // Checks in priority order: simulator off, then empty bindings, then no active binding
            // for trigger_analog, else Default.
            SteamVR_Input_ActionSet_default actions = SteamVR_Actions._default;
            if (!doInputSimIsOn)
                return InputMessages.InputSimOff;
            else if (inputSimulator.CheckForEmptyBindings())
                return InputMessages.BindingsEmpty;
            else if (!actions.trigger_analog.activeBinding)
                return InputMessages.InputsDisabled;
            else
                return InputMessages.Default;
        }

        /// <summary>
        /// Call this function to set the virtual input message
        /// Default empties the message text
        /// </summary>
        public void SetInputMessage(InputMessages message = InputMessages.Default)
        {
            // Once an input issue is shown it stays until InputIssuesFixed arrives; the 0.2 second
            // loop cannot overwrite it.
            if (inputIssues)
            {
                // InputIssuesFixed clears the latch and then falls to SwitchMessage's default
                // branch, so the window title line returns.
                if (message == InputMessages.InputIssuesFixed)
                    inputIssues = false;
                else
                    return;
            }

            SwitchMessage(message);
        }

        private void SwitchMessage(InputMessages message)
        {
            // Default is always rewritten so the window title refreshes on each loop tick; any
            // other repeated message is skipped.
            if (message == currentMsg && message != InputMessages.Default) return;
            // Reset first because only the default branch sets italic, and a later message must
            // not inherit it.
            messageText.fontStyle = FontStyle.Normal;
            switch (message)
            {
                case InputMessages.InputIssue:
                    messageText.text = "Go to Virtual Handheld Settings in SteamVR Dashboard to resolve the input issue(s)!";
                    messageText.color = Color.yellow;
                    // Sets the latch that SetInputMessage checks.
                    inputIssues = true;
                    break;
                case InputMessages.InputsDisabled:
                    messageText.text = "Inputs disabled while dashboard is open or SteamVR binding is incomplete";
                    messageText.color = Color.white;
                    break;
                case InputMessages.BindingsEmpty:
                    messageText.text = "Go to Virtual Handheld Settings in the SteamVR Dashboard to set your bindings!";
                    messageText.color = Color.white;
                    break;
                case InputMessages.InputSimOff:
                    messageText.text = "Input Simulator is turned off";
                    messageText.color = Color.white;
                    break;
                default:
                    // With dispTopWinTitle on, a window titled Game shows Playing "Game"; with it
                    // off the line is empty.
                    messageText.text = dispTopWinTitle ? "Playing \"" + ForegroundWindowTitle + "\"" : "";
                    messageText.fontStyle = FontStyle.Italic;
                    messageText.color = Color.white;
                    break;
            }
            // Recorded even for messages with no case, such as InputIssuesFixed.
            currentMsg = message;
        }

        private void StartMessageLoop()
        {
            // Starting a coroutine on an inactive object fails in Unity, so the call is skipped
            // then.
            if (!isActiveAndEnabled) return;
            // Stops the previous loop so repeated enables do not leave two loops polling.
            if(messageLoopCoroutine != null) StopCoroutine(messageLoopCoroutine);
            messageLoopCoroutine = StartCoroutine(MessageLoop());
        }

        /// <summary>
        /// Polls forever; WaitForSeconds uses scaled time, so a time scale of 0 pauses the polling.
        /// </summary>
        private System.Collections.IEnumerator MessageLoop()
        {
            var waitTime = 0.2f;
            while (true)
            {
                UpdateInputMessage();
                yield return new WaitForSeconds(waitTime);
            }
        }

        public void SetDispTopWinTitle(bool isOn)
        {
            // Not redrawn here; the next Default refresh from the loop picks it up within about
            // 0.2 seconds.
            dispTopWinTitle = isOn;
        }
        #endregion

        public void DoInputSimToggled(bool isOn)
        {
            // The message updates immediately, but element visibility changes only at the next
            // UpdateButtonVisability call, such as the next button repaint or enable.
            doInputSimIsOn = isOn;
            UpdateInputMessage();
        }

        public void ScaleScreen(Screens screen, Vector2 newScale)
        {
            // Border scale stays 0.01 up to a width of 16, then falls as 0.16 / width, so a width
            // of 32 gives 0.005.
            float newScaleDown = newScale.x > 16 ? 0.16f / newScale.x : 0.01f;
            // Scaled by 10 after newScaleDown is computed, so the threshold above applies to the
            // raw width.
            newScale *= 10f;
            switch (screen)
            {
                case Screens.Main:
                    // For newScale (32, 18): backdrop 320 × 180, border 360 × 190, no-source rect
                    // 3200 × 1800, message width 3080.
                    mainBackdropRec.sizeDelta = newScale;
                    var tempScale = new Vector2(40, 10);
                    mainBorderCanvasRec.sizeDelta = newScale + tempScale;
                    // Above width 16 the border's scaled width is (10x + 40) × 0.16 / x = 1.6 +
                    // 6.4 / x, so it stays near 1.6 to 2 units; 32 gives 1.8.
                    mainBorderCanvasRec.localScale = new Vector2(newScaleDown, newScaleDown);
                    mainNoSourceRec.sizeDelta = newScale * 10;
                    // Message width follows the screen with 120 units less, while its height stays
                    // fixed at 40.
                    messageText.rectTransform.sizeDelta = new Vector2((newScale.x * 10) - 120, 40);
                    break;
                case Screens.Top:
                    topBackdropRec.sizeDelta = newScale;
                    var borderSize = new Vector2(10, 10);
                    // The top border pads by 10 each way instead of the main screen's 40 by 10;
                    // other Screens values change nothing.
                    topBorderCanvasRec.sizeDelta = newScale + borderSize;
                    topBorderCanvasRec.localScale = new Vector2(newScaleDown, newScaleDown);
                    topNoSourceRec.sizeDelta = newScale * 10;
                    break;
            }
        }
    }
}
