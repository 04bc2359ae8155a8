using Nefarius.ViGEm.Client.Targets.Xbox360;
using System.Collections.Generic;
using UnityEngine;

namespace VH
{
    /// <summary>
    /// Holds the saved settings. Field initializers are the values a new settings object starts
    /// with.
    /// </summary>
    public class VHSettings
    {
        //please keep in the json settings category order listed here in the future
        //music
        public bool muteSoundEffects = false;
        //bindings
        public bool globalInput = false;
        //mouse emulation has been removed
        public List<VRConInputSet> bindingSets;
        /// <summary>
        /// Xbox360 is 1. NoneOrDefault, value 0, is what an unset field of this type would hold.
        /// </summary>
        public SimGamepadType gamepadType = SimGamepadType.Xbox360;
        public bool autoDisconnectGamepad = true;
        //tracking
        public TrackerMode trackerMode = TrackerMode.Auto;
        public bool snapTurning = false;
        public HapticStrength hapticStrength = HapticStrength.Default;
        public bool flipScreenImage = false;
        //recenter
        public RecenterAction recenterAction = RecenterAction.BothHands;
        public Vector3 trackedOffset = Vector3.zero;
        public Quaternion trackedRotation = Quaternion.identity;
        //colors
        public string mainColor = "EAA001"; //default VH yellow
        //other
        public bool autoMinWindow = false;
        /// <summary>
        /// Read at the moment of use by PressedCloseButton and SelfMinimize(Auto), so a change
        /// applies at once. autoMinWindow above is read only in VH_System.Startup.
        /// </summary>
        public bool minimizeToTray = false;
        public string defaultWindowTitle = ""; //means window manager will decide
        public bool vhCursor = true;
        public bool theaterMode = false;
        public bool saveTransform = true; //per-app transform save
        public string lastWindowArea = "desktop";
        public Dual<string> lastWindowTitles = AppDefaults.LastWinTitles;
        /// <summary>
        /// No initializer, so this is null until loaded or assigned.
        /// </summary>
        public List<SaveSpaceData> SaveData; //per-app transform and other settings save data
        public float windowScale = 1;
        public bool radialTouch = false;
        public bool skipRestoreWarning = false;
        /// <summary>
        /// None is 0. The left hand defaults to None, the right to Primary.
        /// </summary>
        public VRConButton leftRadialTouchButton = VRConButton.None;
        public VRConButton rightRadialTouchButton = VRConButton.Primary;
        public bool radialTouchShapeParentToBounds = false;
        public bool radialTouchShapeParentToBoundsPreserveAspect = false;
        public bool invertRadialTouch = false;
        public float radialTouchMaxDistanceAmount = 1;
        public bool laserPointer = true;
        public Vector3 laserPointerOffset = Vector3.zero;
        public Quaternion laserPointerRotation = Quaternion.identity;
        public bool showOutOfBoundsCollider = false;
        public bool snapShowDesktopColors = false;
        public bool uiSnappedToDevice = false;

        //uncantegorized (load in HandheldSettings.cs)
        public bool showTopScreen = false;
        public bool isHandheld = false;
        public bool hadFirstRun = false;

        //this is for saving position/rotation to tracker, automatically assigned by the app for each controller
        public Handedness handTrackerSide = Handedness.None;

        //deprecated, and doesn't do anything anymore
        //colors (moved to colorsettings.json)
        public bool usePerScreenColors = false;
        public string screenColor1 = "FF008C";
        public string screenColor2 = "008CFF";
        public bool autoTimeoutTaps = true;
        public bool stopZoomAutomatically = true;
        public Vector2 virtualCursorPosition = new Vector2(0, -0.2f);
        public bool invert3DZoom = false; //deprecated and never roamed
        public Modes3D force3DMode = Modes3D.None; //deprecated and never roamed
    }
}
