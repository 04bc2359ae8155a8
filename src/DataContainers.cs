/*
 * Declares the plain data holders the app serializes: global settings, per-screen capture state,
 * controller bindings and color sets, plus a generic pair and a default value for it. Fields
 * marked NonSerialized are runtime-only handles and flags that serialization skips, so after
 * loading they hold their initializer values or null. Field initializers are the values a newly
 * constructed instance starts with.
 */
using System;
using UnityEngine;
using UWCBase = uWindowCapture.UwcWindowTexture;

namespace VH
{
    /// <summary>
    /// Initializers here are the defaults of a new instance. numOfTaps and fpsPreset are bytes, so
    /// they can hold only 0 to 255.
    /// </summary>
    [Serializable]
    public class SettingsData
    {
        public bool toggleOnTapExit = false;
        public bool moreTapOptions = false;
        public bool dontResetStates = false;
        public bool resetAllStates = false;
        public bool disableGuideBtn = false;
        public bool fpsCounter = false;
        public bool advPerfSettings = false;
        public bool doVrResolutionScaling = false;
        public bool altDesktopCapture = false;
        public bool showNonAltTabWin = false;
        public bool showNoTitleWin = false;
        public bool showBackgroundWin = false;
        public bool oscEnabled = false;
        public bool oscChatboxEnabled = false;
        public int oscGetTitleFrom = 0;
        public int oscUpdMsgWhen = 0;

        public bool tapControllers = true;
        public bool inputActionTgl = true;
        public bool doInputVis = true;
        public bool autoMinWindow = true;
        public bool minimizeToTray = true;
        public byte numOfTaps = 2;
        public float tapColSize = 0.085f;
        public float exitSphereSize = 0.15f;
        public float tapTimeout = 1.0f;
        public float desktopWinScale = 1.0f;
        public bool blockInputs = true;
        public bool dashDetection = true;
        public bool doInputSim = true;
        public bool autoUpdateType = true;
        public bool autoConnectVG = true;
        public bool dispTopWinTitle = true;
        public bool autoDetectPhysicalGamepad = true;
        public float stickMultiplier = 1.0f;
        public int inputPriority = 30000000;
        public int defaultGamepad = 1;
        public bool selectStartTogglesHandheld = true;
        public byte fpsPreset = 3;
        public float vrResolutionScale = 0.5f;
        public float overlayResolutionScale = 1.0f;
        public bool enableSFX = true;
        public float volMaster = 0.8f;
        public float volAppLoaded = 0.8f;
        public float volControllerTap = 0.8f;
        public float volTapTimeout = 0.8f;
        public float volHandheldEnable = 0.8f;
        public float volHandheldDisable = 0.8f;
        public bool autoRecapture = true;
        public bool autoSaveScreens = true;
        public int oscChatMsg = 1;
    }

    /// <summary>
    /// Only the fields without NonSerialized persist: source type and name, capture mode, cursor,
    /// eye swap, fps, aspect, display and 3D modes, the enable flag, and the ratio and scale
    /// settings. Texture, material, window and coroutine references must be rebuilt at runtime.
    /// </summary>
    [Serializable]
    public class ScreensData
    {
        [NonSerialized] public uDesktopDuplication.Texture uddTexture;
        [NonSerialized] public UWCBase uwcTexture;
        [NonSerialized] public uWindowCapture.UwcWindow selectedWindow;
        [NonSerialized] public Material uddMatL;
        [NonSerialized] public Material uddMatR;
        [NonSerialized] public Material uwcMatL;
        [NonSerialized] public Material uwcMatR;
        [NonSerialized] public Coroutine searchRoutine;
        [NonSerialized] public bool isUwc = false;
        [NonSerialized] public bool isDesktopSelected = false;
        [NonSerialized] public bool isWindowSelected = false;
        [NonSerialized] public bool isSearching = false;
        public VH.SourceTypes sourceType;
        [NonSerialized] public VH.SourceMessages sourceMsg = VH.SourceMessages.NoSourceSelected;
        /// <summary>
        /// baseScale starts at 16 by 9, matching customRatio's default, and sourceWidth and
        /// sourceHeight start at 1 rather than 0.
        /// </summary>
        [NonSerialized] public Vector2 baseScale = new Vector2(16, 9);
        [NonSerialized] public int sourceWidth = 1;
        [NonSerialized] public int sourceHeight = 1;
        public uWindowCapture.CaptureMode captureMode;
        public bool showCursor = true;
        public bool swapEyes = false;
        public int captureFps = 60;
        public string sourceName = "";
        public VH.AspectModes aspectMode;
        public VH.DisplayModes displayMode;
        public VH.Modes3D mode3D;
        public bool screenEnabled = true;
        public bool autoRatio = true;
        public Vector2 customRatio = new Vector2(16, 9);
        public Vector2 quadScale = Vector2.one;
    }

    /// <summary>
    /// Bindings come in four sets: right and left, plus their Alt variants. Each set has a name
    /// array, a button type array and an analog modifier array. None of the twelve arrays has an
    /// initializer, so a new instance holds null for all of them until they are assigned.
    /// </summary>
    [Serializable]
    public class BindingsData
    {
        public string[] BindedButtonNamesR;
        public byte[] ButtonTypesR;
        public float[] AnalogModifiersR;
        public string[] BindedButtonNamesL;
        public byte[] ButtonTypesL;
        public float[] AnalogModifiersL;
        public string[] BindedButtonNamesRAlt;
        public byte[] ButtonTypesRAlt;
        public float[] AnalogModifiersRAlt;
        public string[] BindedButtonNamesLAlt;
        public byte[] ButtonTypesLAlt;
        public float[] AnalogModifiersLAlt;
        public bool padTouchModeL;
        public bool padTouchModeR;
        public bool padTouchModeLAlt;
        public bool padTouchModeRAlt;
        public bool doStickJitter = true;
        public int bindingsPage = 1;
        public float baseMouseSpeed = 20.0f;
        public float baseScrollSpeed = 5.0f;
        public float modifierValue = 1.0f;
        public float scrollValue = 1.0f;
        public bool autoConnectGamepad = false;
        public bool altSetSwapMode = false;
        public byte gamepadType;
        public int keyboardTab;
    }

    /// <summary>
    /// Each color channel is an array with no initializer, so all four are null on a new instance;
    /// faceColorMode starts at 1.
    /// </summary>
    [Serializable]
    public class ColorData
    {
        public string colorName;
        public float[] redValues;
        public float[] greenValues;
        public float[] blueValues;
        public float[] alphaValues;
        public int faceColorMode = 1;
    }

    /// <summary>
    /// Generic pair of values named main and top.
    /// </summary>
    [Serializable]
    public class Dual<T>
    {
        public T main;
        public T top;
    }

    public static class AppDefaults
    {
        /// <summary>
        /// Expression-bodied, so every read builds a new pair with two empty strings, and changes
        /// to one copy never reach the next read.
        /// </summary>
        public static Dual<string> LastWinTitles => new Dual<string> { main = "", top = "" };
    }

    /// <summary>
    /// Has no fields, so an instance carries no data.
    /// </summary>
    [Serializable]
    public class SaveSpaceData { }
}
