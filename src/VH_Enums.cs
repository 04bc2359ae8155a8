using System;

namespace VH
{
    public enum VRConInputSet
    {
        None,
        RightMain,
        LeftMain,
        RightAlt,
        LeftAlt
    }

    //WRITER'S NOTE: Don't add enum members - they are tied to VRCon config files. Only add to the end of the list!
    //Designed to tell what VRCon things are active
    //01234567890123
    //pPnNcCeEoOsSwz
    //0 = p = primary
    //1 = P = pad press
    //2 = n = pad north
    //3 = N = d-pad up
    //4 = c = pad center (normally none)
    //5 = C = d-pad center (normally none)
    //6 = e = pad east
    //7 = E = d-pad right
    //8 = o = pad south
    //9 = O = d-pad down
    //10 = s = pad west
    //11 = S = d-pad left
    //12 = w = menu
    //13 = z = secondary
    public enum VRConInput
    {
        /// <summary>
        /// Members have implicit values in declaration order, so inserting or reordering them
        /// shifts every later value stored in config files.
        /// </summary>
        Primary, //p
        Secondary, //z

        Trigger,
        Grip,

        StickClick,
        StickUp,
        StickDown,
        StickLeft,
        StickRight,

        PadUp,
        PadDown,
        PadLeft,
        PadRight,
        PadPress,

        Menu,
        PadCenter
    }

    /// <summary>
    /// None is 0, the value an unset field holds.
    /// </summary>
    public enum VRConButton
    {
        None,
        Trigger,
        Grip,
        StickClick,
        Menu,

        Primary,
        Secondary
    }

    public enum VRConAxis1D
    {
        Trigger,
        Grip
    }

    public enum VRConAxis2D
    {
        Stick,
        Pad
    }

    public enum VRConAxis2DDir
    {
        None,
        X,
        Y,
        XY
    }

    public enum IndicatorIcon
    {
        InputBlocking,
        OscChatbox,
        OscAvatarParams,
    }

    public enum AspectModes : int
    {
        Auto,
        Custom
    }

    /// <summary>
    /// Auto is 0, so the default of this type is Auto, not None, which is -1.
    /// </summary>
    public enum TrackerMode : int
    {
        None = -1,
        Auto,
        LeftHandOnly,
        RightHandOnly,
        HeadLook,
        CustomTracker,
        BothHands,
    }

    /// <summary>
    /// Both is 0, so default(Handedness) is Both, not None. VHSettings sets None explicitly.
    /// </summary>
    public enum Handedness : int
    {
        None = -1,
        Both,
        Left,
        Right
    }

    public enum RecenterAction
    {
        None,
        BothHands,
        SpecificHand,
        SpecificAndOther,
        HMD,
    }

    public enum HeadLookMode
    {
        Best,
        ForceController,
        ForceHMD
    }

    /// <summary>
    /// Explicit values: Main is 0 and Top is 1.
    /// </summary>
    public enum Screens : int
    {
        None = -1,
        Main = 0,
        /*
         * Method for adding new planar screens:
         * 1. make a new capture method if needed, and add to ScreensManager's PlacePlanarScreen function and DestroyCorrectScreen function
         * 2. add the new screen to the Screens enum
         * 3. copy an existing planar screen from a similar capture method, and replace all instances of that screen it references
         * Note: you should not simply replace the old screen with either of two new screens - there are two transforms saved per window name
         * (per-screen mode), so you need a new screen for this method.
         */

        Top = 1
    }

    public enum OSMessageType
    {
        Normal,
        Warning,
        Error,
        Info
    }

    public enum TransformUpdateMode
    {
        EveryFrame,
        OnEnable,
        Never
    }

    /// <summary>
    /// The numbers, not the listed order, identify each menu. Quit is 5 though it is listed after
    /// About at 6. A new menu needs an unused number, and 12 is the lowest free one.
    /// </summary>
    public enum TopLevelMenu : int
    {
        Root = -1,
        Welcome = 0,
        General = 1,
        Bindings = 2,
        Screens = 3,
        Colors = 4,
        Tracking = 7,
        OSC = 10,
        Console = 8,
        About = 6,
        Quit = 5,
        SteamVRUI = 9,
        Help = 11
    }

    /// <summary>
    /// Values are powers of two, so every combination is distinct: Green | Left is 5. None is 0,
    /// the empty set.
    /// </summary>
    [Flags] //wow, this works with assigning like this?
    public enum VideoStreamCursors
    {
        None = 0,
        Green = 1,
        Red = 2,
        Left = 4,
        Top = 8,
    }

    public enum DisplayModes
    {
        Stretch,
        Fit,
        Fill
    }

    public enum Notifications
    {
        Bad3DMode,
        AspectRatioWrong
    }

    public enum Modes3D
    {
        None,
        SideBySide
    }

    /// <summary>
    /// NoneOrDefault is 0, Xbox360 is 1 and DualShock4 is 2.
    /// </summary>
    public enum SimGamepadType
    {
        NoneOrDefault,
        //note: Xbox One and DS5 are unimplemented for now, due to their undocumented/nonexistent HID reports
        Xbox360,
        DualShock4
    }

    public enum SoundEffect
    {
        AppLoaded,
        ControllerTap,
        TapTimeout,
        HandheldEnable,
        HandheldDisable
    }

    /// <summary>
    /// Main Virtual Hand Bindings inputs (mostly used to connect SVR and IS inputs)
    /// </summary>
    public enum SimInputType
    {
        /// <summary>
        /// Unlabelled members count up from 0, ending with GamepadDPadDirection at 8. A member
        /// added after it without a value would take 9 and share it with GamepadRTDepreciated, and
        /// C# allows that duplicate without an error.
        /// </summary>
        Unbound,
        Keyboard,
        Gamepad, //Only VR controller buttons (not sticks)
        MouseLeftClick,
        MouseRightClick,
        MouseMiddleClick,
        MouseScrollUp,
        MouseScrollDown,
        GamepadDPadDirection,
        GamepadRTDepreciated = 9, //deprecated for now
        GamepadLTDepreciated = 10, //deprecated for now
        MouseButton4 = 14,
        MouseButton5 = 15,
        MouseScrollLeft = 16,
        MouseScrollRight = 17,
        UseAltBindings = 20,
        AnalogAxis = 30,
        AnalogScroll = 31,
    }

    /// <summary>
    /// Implicit values: Off is 0, Default is 3, VeryHigh is 4.
    /// </summary>
    public enum HapticStrength
    {
        Off,
        VeryWeak,
        Weak,
        Default,
        VeryHigh
    }

    /// <summary>
    /// Values without a case in QuitWithMessage show the Default text.
    /// </summary>
    public enum QuitMessage
    {
        Default,
        InitializeOpenVRFailure,
        OverlayAlreadyExists,
        FileAccessError
    }

    public enum RebindConfirmMsg
    {
        Hide,
        Rebound,
        Unbound,
        Wrong
    }

    public enum InputVisualizerMode
    {
        Virtual, //enable VR input visualizer
        PhysicalGamepad //instantiate 2d input visualizer
    }

    //WARNING: THIS ENUM IS SERIALIZED
    //spent more hours than I probably should have troubleshooting this
    //Do not change values!
    public enum InputMode
    {
        /// <summary>
        /// Stored as these numbers, so renumbering changes how saved values load.
        /// </summary>
        Virtual = 0,
        Physical = 1,
    }

    public enum InputMessages
    {
        Default,
        InputsDisabled,
        BindingsEmpty,
        InputIssue,
        InputIssuesFixed,
        InputSimOff
    }

    public enum ResolverIssue
    {
        None, //not an actual issue
        GlobalInput,
        TheaterMode,
        GamepadAddOn
    }

    public enum SourceMessages
    {
        None,
        NoSourceSelected,
        Searching,
        Minimized
    }

    public enum SourceTypes
    {
        Desktop,
        Window
    }

    public enum IssueButtonType
    {
        AutoFix,
        Ignore
    }

    //WARNING: THIS ENUM IS SERIALIZED (30-01-2023)
    public enum VhOscAviParam
    {
        /// <summary>
        /// Implicit values run from None at 0 and Handheld_On at 1 to Tracker_Mode at 7. Only
        /// append new members.
        /// </summary>
        None,
        Handheld_On,
        Bindings_Profile,
        Gamepad_Type,
        Screens_Main,
        Screens_Top,
        Color_Profile,
        Tracker_Mode
    }

    public enum TrackingPreset
    {
        None,
        HandheldMode,
        BigHandheldMode,
        PlaceInWorldMode,
        HeadLockMode,
        TVModeTilted,
        TVModeUpright,
        BigScreenFollow,
        BigScreenStay
    }

    /// <summary>
    /// SteamVR dashboard settings
    /// </summary>
    public enum SteamVR_Setting
    {
        /// <summary>
        /// Only these two are handled by VR_API_SteamVR_Settings. Any other value falls to its
        /// logged default branch.
        /// </summary>
        GlobalInput,
        TheaterMode
    }
}
