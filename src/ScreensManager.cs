/*
 * Drives two capture screens, Main and Top, that show either a whole desktop or one window on
 * quads, through desktop duplication or window capture, and keeps their settings UI, scaling,
 * stereo layout and save file in step. Each screen's state is one ScreensData in screenDict,
 * changed only through the Set… methods, which update that data, toggle quads via
 * UpdateActiveQuads, rescale and then call TrySave. UI toggles act on editingScreen, and
 * SetEditingScreen copies that screen's data back into the UI without firing events. FixedUpdate
 * polls for minimized windows and resolution changes and applies a queued source pick. Start loads
 * the save file, or defaults, after the source lists are built, and isNotLoading suppresses saving
 * and desktop duplication reinitialization while loading.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using uDesktopDuplication;
using UnityEngine;
using UnityEngine.UI;
using uWindowCapture;
using VH;

/// <summary>
/// Holds scene references for both screens' left and right quads, borders and overlays, plus the
/// settings UI, and routes every edit through per-screen ScreensData.
/// </summary>
public class ScreensManager : MonoBehaviour
{
    [SerializeField] private Unity_Overlay mainOverlay;
    [SerializeField] private Unity_Overlay topOverlay;
    [SerializeField] private VH.InputVisualizer inputVis;
    [SerializeField] private VH.UwcWindowList uwcWindowList;

    /// <summary>
    /// Found at Start; SetAspectRatio calls ChangeOffsets on it after each rescale.
    /// </summary>
    private VH.TrackingController trackingController;

    [SerializeField] private GameObject topBoarder;
    [SerializeField] private GameObject topNoSource;
    [SerializeField] private GameObject topScreenL;
    [SerializeField] private GameObject topUddQuadL;
    [SerializeField] private GameObject topUwcQuadL;
    [SerializeField] private GameObject topScreenR;
    [SerializeField] private GameObject topUddQuadR;
    [SerializeField] private GameObject topUwcQuadR;

    [SerializeField] private GameObject mainBoarder;
    [SerializeField] private GameObject mainNoSource;
    [SerializeField] private GameObject mainScreenL;
    [SerializeField] private GameObject mainUddQuadL;
    [SerializeField] private GameObject mainUwcQuadL;
    [SerializeField] private GameObject mainScreenR;
    [SerializeField] private GameObject mainUddQuadR;
    [SerializeField] private GameObject mainUwcQuadR;

    [SerializeField] private GameObject screenBackdrop;
    [SerializeField] private Texture2D loadingTex;

    [SerializeField] private Text captureModeTxt;
    [SerializeField] private Text captureFpsLbl;
    [SerializeField] private Text ratioWNumLbl;
    [SerializeField] private Text ratioHNumLbl;
    [SerializeField] private Text autoRatioTxt;
    [SerializeField] private Text advancedSettingsBtnLbl;

    [SerializeField] private Button mainScreenBtn;
    [SerializeField] private Button topScreenBtn;

    [SerializeField] private Toggle sourceDesktopTgl;
    [SerializeField] private Toggle sourceWindowTgl;
    [SerializeField] private Toggle showCursorTgl;
    [SerializeField] private Toggle screenEnabledTgl;
    [SerializeField] private Toggle aspectCustomTgl;
    [SerializeField] private Toggle aspectAutoTgl;
    [SerializeField] private Toggle displayStretchTgl;
    [SerializeField] private Toggle displayFitTgl;
    [SerializeField] private Toggle displayFillTgl;
    [SerializeField] private Toggle swapEyesTgl;
    [SerializeField] private Toggle mode3dNoneTgl;
    [SerializeField] private Toggle mode3dSbsTgl;

    [SerializeField] private Slider captureFpsSld;

    [SerializeField] private GameObject desktopSettingsObj;
    [SerializeField] private GameObject windowSettingsObj;
    [SerializeField] private GameObject uwcSettingsGrp;
    [SerializeField] private GameObject chooseCaptureApiGrp;
    [SerializeField] private GameObject refreshSourcesBtnObj;

    [SerializeField] private GameObject advancedSettingsGrp;
    [SerializeField] private GameObject resetScreensBtnObj;
    [SerializeField] private GameObject resetScreensConfirmObj;

    /// <summary>
    /// True when desktops are captured through window capture instead of desktop duplication;
    /// SetSourceType and SetActiveSourceSettings treat it like a Window source when deciding isUwc
    /// and the settings group.
    /// </summary>
    private bool altDesktopCapture;

    /// <summary>
    /// Screen that the UI toggles and buttons currently edit; most public handlers pass it on to a
    /// per-screen setter.
    /// </summary>
    private VH.Screens editingScreen;
    /// <summary>
    /// Last source type shown; SetActiveSourceSettings compares against it to tell the window list
    /// only when the type actually changes, and it is shared by both screens.
    /// </summary>
    private VH.SourceTypes selectedSourceType;

    /// <summary>
    /// ChangeSource only records a pick here; FixedUpdate applies it and clears all three fields,
    /// and while one is pending later picks are ignored.
    /// </summary>
    private bool queueChangeSource;
    private VH.Screens queuedScreen = VH.Screens.None;
    private UwcWindow queuedSource = null;

    private bool handheldEnabled;

    /// <summary>
    /// False while AutoLoad or LoadDefaultSettings apply settings, which makes TrySave and
    /// ReinitUdd return early and stops SetCustomRatio from flipping the aspect toggle.
    /// </summary>
    private bool isNotLoading = false;
    /// <summary>
    /// Limits desktop duplication reinitialization to once per fixed step; ReinitUdd sets it and
    /// FixedUpdate clears it at the end of each step.
    /// </summary>
    private bool reinitUddThisUpdate = false;
    private bool showAdvancedSettings = false;
    private bool doAutoRecapture = true;
    private bool doAutoSave = true;

    /// <summary>
    /// Both lookups are keyed by name or title and rebuilt on demand; with duplicate names, TryAdd
    /// keeps the first entry.
    /// </summary>
    private readonly Dictionary<string, Monitor> monitorDict = new Dictionary<string, Monitor>();
    private readonly Dictionary<string, UwcWindow> windowDict = new Dictionary<string, UwcWindow>();
    /// <summary>
    /// Only Main and Top have entries, so GetScreensData returns null for None or any other value.
    /// </summary>
    private readonly Dictionary<VH.Screens, ScreensData> screenDict = new Dictionary<VH.Screens, ScreensData>()
    {
        { VH.Screens.Main, new ScreensData() },
        { VH.Screens.Top,  new ScreensData() }
    };


    //=====================================================================
    // INITIALIZATION
    //=====================================================================

    private void Start()
    {
        // Menus are reset to their starting state before loading so the desktop settings show and
        // the API chooser and reset confirmation stay hidden.
        trackingController = FindAnyObjectByType<VH.TrackingController>();

        // disable uwc api option menu
        chooseCaptureApiGrp.SetActive(false);
        // disable window search settings menu
        windowSettingsObj.SetActive(false);
        // enable desktop settings menu
        desktopSettingsObj.SetActive(true);
        // init uwc window button list
        uwcWindowList.gameObject.SetActive(true);
        // init advanced settings toggle
        advancedSettingsGrp.SetActive(false);
        // init screens reset queue toggle
        resetScreensBtnObj.SetActive(true);
        resetScreensConfirmObj.SetActive(false);

        // set event handler for windows closing
        UwcManager.onWindowRemoved.AddListener(OnWindowRemoved);
        // register screen quads
        screenDict.TryGetValue(VH.Screens.Main, out ScreensData mainData);
        // Texture components are taken from the left quads only, while each quad's material is
        // read per renderer; Unity's .material gives each renderer its own instance, so scale and
        // offset changes later stay per eye.
        mainData.uddTexture = mainUddQuadL.GetComponent<uDesktopDuplication.Texture>();
        mainData.uwcTexture = mainUwcQuadL.GetComponent<UwcWindowTexture>();
        mainData.uwcMatL = mainUwcQuadL.GetComponent<MeshRenderer>().material;
        mainData.uwcMatR = mainUwcQuadR.GetComponent<MeshRenderer>().material;
        mainData.uddMatL = mainUddQuadL.GetComponent<MeshRenderer>().material;
        mainData.uddMatR = mainUddQuadR.GetComponent<MeshRenderer>().material;
        screenDict.TryGetValue(VH.Screens.Top, out ScreensData topData);
        topData.uddTexture = topUddQuadL.GetComponent<uDesktopDuplication.Texture>();
        topData.uwcTexture = topUwcQuadL.GetComponent<UwcWindowTexture>();
        topData.uwcMatL = topUwcQuadL.GetComponent<MeshRenderer>().material;
        topData.uwcMatR = topUwcQuadR.GetComponent<MeshRenderer>().material;
        topData.uddMatL = topUddQuadL.GetComponent<MeshRenderer>().material;
        topData.uddMatR = topUddQuadR.GetComponent<MeshRenderer>().material;

        // store available sources
        UpdateMonitorDict();
        // The monitor and window dictionaries are filled before AutoLoad, because loading resolves
        // sources by name through them.
        UpdateWindowDict();

        // auto-load settings
        AutoLoad();
    }

    /// <summary>
    /// Order per fixed step: refresh minimized messages, detect resolution changes, apply at most
    /// one queued source, then allow another desktop duplication reinit.
    /// </summary>
    private void FixedUpdate()
    {
        CheckIfMinimized(VH.Screens.Main);
        CheckIfMinimized(VH.Screens.Top);

        CheckForSizeChange(VH.Screens.Main);
        CheckForSizeChange(VH.Screens.Top);

        if (queueChangeSource)
        {
            VH.DebugUtilities.Log("Setting queued source...");
            // Passed with force false, so SetSource checks null, validity, and whether any screen
            // already captures the window.
            SetSource(queuedScreen, queuedSource, false);
            queueChangeSource = false;
            queuedScreen = VH.Screens.None;
            queuedSource = null;
            VH.DebugUtilities.Log("Queued source has been set!");
        }

        reinitUddThisUpdate = false;
    }

    //=====================================================================
    // SOURCE MONITORING
    //=====================================================================

    private void CheckIfMinimized(VH.Screens screen)
    {
        ScreensData data = GetScreensData(screen);
        if (data == null || data.isSearching)
        {
            return;
        }

        UwcWindow window = data.selectedWindow;
        if (window == null)
        {
            return;
        }

        VH.SourceMessages message = window.isMinimized ? VH.SourceMessages.Minimized : VH.SourceMessages.None;

        // Only acts when the message changes, so a minimized window updates the text and quads
        // once rather than every step.
        if (data.sourceMsg != message)
        {
            SetNoSourceTxt(screen, message, window.title);
            UpdateActiveQuads(screen);
        }
    }

    /// <summary>
    /// Handles a closed window shown on any screen; with auto recapture on, a search by the stored
    /// sourceName starts, otherwise the source is cleared.
    /// </summary>
    private void OnWindowRemoved(UwcWindow window)
    {
        foreach (var screenPair in screenDict)
        {
            ScreensData data = screenPair.Value;
            if (data.selectedWindow == window)
            {
                VH.Screens affectedScreen = screenPair.Key;
                if (doAutoRecapture)
                {
                    StartSearch(affectedScreen, data);
                }
                else
                {
                    DeselectSource(affectedScreen, data);
                }
            }
        }
    }

    /// <summary>
    /// Polls once per second for a window whose title matches sourceName and assigns it with force
    /// true; it runs until a match is found or the routine is stopped.
    /// </summary>
    private IEnumerator SearchForSource(VH.Screens screen, ScreensData data)
    {
        string name = data.sourceName;
        // DeselectSource blanks sourceName, so a cleared screen ends here instead of polling
        // forever.
        if (string.IsNullOrEmpty(name))
        {
            VH.DebugUtilities.Log($"{screen} Screen source search canceled; Tried to search for source with no name!");
            yield break;
        }

        VH.DebugUtilities.Log($"Searching for capture source \"{name}\" for {screen} Screen...");
        data.isSearching = true;
        // Clearing selectedWindow while isSearching is set hides the capture quad and makes
        // CheckIfMinimized skip this screen until the search ends.
        data.selectedWindow = null;

        UpdateActiveQuads(screen);
        SetNoSourceTxt(screen, VH.SourceMessages.Searching, name);

        while (true)
        {

            UwcWindow window = UwcManager.Find(name, false);
            if (window != null)
            {
                SetSource(screen, window, true);
                break;
            }

            yield return new WaitForSeconds(1f);
        }

        // Afterwards the searching flag, quads and message are reset so the found source shows.
        data.isSearching = false;
        UpdateActiveQuads(screen);
        SetNoSourceTxt(screen, VH.SourceMessages.None);
    }

    /// <summary>
    /// Starts a new search, first stopping any running one so two routines never share one screen's
    /// data.
    /// </summary>
    private void StartSearch(VH.Screens screen, ScreensData data)
    {
        if (data.searchRoutine != null)
        {
            CancelSearch(screen, data);
        }

        data.searchRoutine = StartCoroutine(SearchForSource(screen, data));
    }

    /// <summary>
    /// Stops the routine and clears isSearching; searchRoutine keeps its old handle, so StartSearch
    /// will stop it again, which does nothing.
    /// </summary>
    private void CancelSearch(VH.Screens screen, ScreensData data)
    {
        VH.DebugUtilities.Log($"Canceling {screen} Screen search for capture source...");
        if (data.searchRoutine != null)
        {
            StopCoroutine(data.searchRoutine);
        }
        data.isSearching = false;
    }

    //=====================================================================
    // DICTIONARIES
    //=====================================================================

    private void UpdateMonitorDict()
    {
        monitorDict.Clear();

        foreach (Monitor monitor in Manager.monitors)
        {
            monitorDict.TryAdd(monitor.name, monitor);
        }
    }

    /// <summary>
    /// Rebuilds the title-to-window map from UwcManager.windows; UpdateDesktop and SetWindowByName
    /// call this before each lookup so titles are current.
    /// </summary>
    private void UpdateWindowDict()
    {
        windowDict.Clear();

        foreach (var windowPair in UwcManager.windows)
        {
            windowDict.TryAdd(windowPair.Value.title, windowPair.Value);
        }
    }

    //=====================================================================
    // FUNCTIONS
    //=====================================================================

    public void OnHandheldToggled(bool isOn)
    {
        handheldEnabled = isOn;

        if (GetScreensData(VH.Screens.Main) is ScreensData mainData)
        {
            UpdateDesktop(VH.Screens.Main);

            if (isOn)
            {
                StartDelayUpdateShowCursor(mainData);
            }
        }
        if (GetScreensData(VH.Screens.Top) is ScreensData topData)
        {
            UpdateDesktop(VH.Screens.Top);

            if (isOn)
            {
                StartDelayUpdateShowCursor(topData);
            }
        }
    }

    //=====================================================================
    // SIZE CHANGE DETECTION
    //=====================================================================

    private void CheckForSizeChange(VH.Screens screen)
    {
        ScreensData data = GetScreensData(screen);

        if (data == null || data.isSearching)
        {
            return;
        }

        if (data.sourceMsg != VH.SourceMessages.None)
        {
            return;
        }

        int width;
        int height;
        if (data.isUwc)
        {
            var window = data.uwcTexture.window;
            if (window == null || !window.isValid || window.isMinimized)
            {
                return;
            }
            width = window.width;
            height = window.height;
        }
        else
        {
            var monitor = data.uddTexture.monitor;
            if (monitor == null)
            {
                return;
            }
            width = monitor.width;
            height = monitor.height;
        }

        if (width != data.sourceWidth || height != data.sourceHeight)
        {
            ResolutionChanged(screen, width, height);
        }
    }

    /// <summary>
    /// Stores the new size, then recomputes the aspect: auto ratio re-derives the base shape, while
    /// Fit only resizes the quads inside it; Fill is then handled by UpdateTexScaleAndOffset.
    /// </summary>
    private void ResolutionChanged(VH.Screens screen, int width, int height)
    {
        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return;
        }

        data.sourceWidth = width;
        data.sourceHeight = height;

        if (data.autoRatio)
        {
            AutoRatio(screen);
        }
        else if (data.displayMode == VH.DisplayModes.Fit)
        {
            SetScreenScale(screen, new Vector2(data.sourceWidth, data.sourceHeight));
        }

        if (screen == editingScreen)
        {
            UpdateAutoRatioText(screen);
        }
        UpdateTexScaleAndOffset(data);
    }

    /// <summary>
    /// Shows the reduced ratio with the raw size; for 1920x1080 the GCD is 120, so the label reads
    /// "16:9 (1920x1080)".
    /// </summary>
    public void UpdateAutoRatioText(VH.Screens screen)
    {
        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return;
        }
        int width = data.sourceWidth;
        int height = data.sourceHeight;
        int wDisplay = width;
        int hDisplay = height;
        SimplifyRatio(ref wDisplay, ref hDisplay);

        string info = $"{wDisplay}:{hDisplay} ({width}x{height})";
        autoRatioTxt.text = info;
    }

    //=====================================================================
    // BUTTONS
    //=====================================================================

    //--- EDIT SCREEN BUTTONS ---

    public void SetEditingScreen(int screenId)
    {
        // Entry point for UI buttons that pass the screen as an integer enum value.
        SetEditingScreen((VH.Screens)screenId);
    }

    /// <summary>
    /// Marks which screen the UI edits, disables that screen's own button, and copies its data into
    /// every control.
    /// </summary>
    private void SetEditingScreen(VH.Screens screen)
    {
        VH.DebugUtilities.Log($"Setting screen being edited to: {screen}");

        editingScreen = screen;
        mainScreenBtn.interactable = screen != VH.Screens.Main;
        topScreenBtn.interactable = screen != VH.Screens.Top;

        ScreensData data = GetScreensData(screen);
        if (data == null) return;

        VH.SourceTypes sourceType = data.sourceType;
        // SetIsOnWithoutNotify is used so filling the UI does not fire the Toggled handlers and
        // write the values back.
        sourceDesktopTgl.SetIsOnWithoutNotify(sourceType == VH.SourceTypes.Desktop);
        sourceWindowTgl.SetIsOnWithoutNotify(sourceType == VH.SourceTypes.Window);
        SetActiveSourceSettings(screen, sourceType);
        SetCaptureModeTxt(data.captureMode);
        SetCaptureFpsUI(data.captureFps);
        showCursorTgl.SetIsOnWithoutNotify(data.showCursor);
        bool screenEnabled = data.screenEnabled;
        screenEnabledTgl.SetIsOnWithoutNotify(screenEnabled);
        VH.AspectModes aspectMode = data.aspectMode;
        aspectCustomTgl.SetIsOnWithoutNotify(aspectMode == VH.AspectModes.Custom);
        aspectAutoTgl.SetIsOnWithoutNotify(aspectMode == VH.AspectModes.Auto);
        SetRatioNumText(data.customRatio.x, data.customRatio.y);
        VH.DisplayModes displayMode = data.displayMode;
        displayStretchTgl.SetIsOnWithoutNotify(displayMode == VH.DisplayModes.Stretch);
        displayFitTgl.SetIsOnWithoutNotify(displayMode == VH.DisplayModes.Fit);
        displayFillTgl.SetIsOnWithoutNotify(displayMode == VH.DisplayModes.Fill);
        bool swapEyes = data.swapEyes;
        swapEyesTgl.SetIsOnWithoutNotify(swapEyes);
        VH.Modes3D mode3D = data.mode3D;
        mode3dNoneTgl.SetIsOnWithoutNotify(mode3D == VH.Modes3D.None);
        mode3dSbsTgl.SetIsOnWithoutNotify(mode3D == VH.Modes3D.SideBySide);

        // Skipped while loading, when the source size may not be known yet.
        if (isNotLoading)
        {
            UpdateAutoRatioText(editingScreen);
        }

        TrySave();
    }

    //--- SOURCE BUTTONS ---

    public void SetSourceType(VH.Screens screen, VH.SourceTypes sourceType)
    {
        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return;
        }

        if (data.sourceType != sourceType)
        {
            DeselectSource(screen);
        }
        data.sourceType = sourceType;
        // Desktops also go through window capture when altDesktopCapture is on.
        bool isUwc = altDesktopCapture || sourceType == VH.SourceTypes.Window;
        SetIsUwc(screen, isUwc);
        SetActiveSourceSettings(screen, sourceType);
        TrySave();
    }

    public void ToggledSourceDesktop(bool isOn)
    {
        if (isOn)
        {
            SetSourceType(editingScreen, VH.SourceTypes.Desktop);
        }
    }

    public void ToggledSourceWindow(bool isOn)
    {
        if (isOn)
        {
            SetSourceType(editingScreen, VH.SourceTypes.Window);
        }
    }

    //--- UWC/UDD BUTTONS ---

    public void SetAltDesktopCapture(bool mode)
    {
        altDesktopCapture = mode;
        Manager.instance.enabled = !mode;

        if (!mode)
        {
            // Setting the flag here makes the SetIsUwc calls below skip ReinitUdd for the rest of
            // this fixed step.
            reinitUddThisUpdate = true;
        }

        // Only desktop-sourced screens switch backends; window sources always stay on window
        // capture.
        if (GetScreensData(VH.Screens.Main) is ScreensData mainData && mainData.sourceType == VH.SourceTypes.Desktop)
        {
            SetIsUwc(VH.Screens.Main, mode);
        }
        if (GetScreensData(VH.Screens.Top) is ScreensData topData && topData.sourceType == VH.SourceTypes.Desktop)
        {
            SetIsUwc(VH.Screens.Top, mode);
        }

        uwcSettingsGrp.SetActive(mode);
        RefreshScreens();
    }

    /// <summary>
    /// Records which backend a screen uses, shows the matching quads and, for desktops,
    /// reinitializes duplication when leaving window capture and rebinds the desktop.
    /// </summary>
    private void SetIsUwc(VH.Screens screen, bool isUwc)
    {
        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return;
        }
        data.isUwc = isUwc;

        UpdateActiveQuads(screen);

        if (data.sourceType == VH.SourceTypes.Desktop)
        {
            if (!isUwc)
            {
                ReinitUdd();
            }

            UpdateDesktop(screen);
        }
    }

    /// <summary>
    /// Reinitializes desktop duplication at most once per fixed step and never during loading.
    /// </summary>
    private void ReinitUdd()
    {
        if (reinitUddThisUpdate || isNotLoading == false)
        {
            return;
        }

        reinitUddThisUpdate = true;
        Manager.instance.Reinitialize();
    }

    /// <summary>
    /// Chooses which quads draw: the duplication quad when a desktop is selected and window capture
    /// is off, the window-capture quad when it is on, not searching, not minimized, and a window or
    /// desktop is selected; right-eye quads only in stereo.
    /// </summary>
    private void UpdateActiveQuads(VH.Screens screen)
    {
        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return;
        }

        UwcWindow window = data.selectedWindow;

        bool isWindowMinimized = false;
        if (window != null)
        {
            isWindowMinimized = window.isMinimized;
        }

        bool isStereo = data.mode3D != VH.Modes3D.None;

        bool desktopActive = data.isDesktopSelected && !data.isUwc;

        bool uwcActive = !isWindowMinimized && data.isUwc && !data.isSearching && (data.isWindowSelected || (data.sourceType == VH.SourceTypes.Desktop && data.isDesktopSelected));

        switch (screen)
        {
            case VH.Screens.Main:
                mainUddQuadL.SetActive(desktopActive);
                mainUwcQuadL.SetActive(uwcActive);

                mainUddQuadR.SetActive(isStereo && desktopActive);
                mainUwcQuadR.SetActive(isStereo && uwcActive);
                break;
            case VH.Screens.Top:
                topUddQuadL.SetActive(desktopActive);
                topUwcQuadL.SetActive(uwcActive);

                topUddQuadR.SetActive(isStereo && desktopActive);
                topUwcQuadR.SetActive(isStereo && uwcActive);
                break;
        }
    }

    /// <summary>
    /// The desktop and window panels change only for the screen being edited, but the
    /// window-capture group always follows the given type.
    /// </summary>
    private void SetActiveSourceSettings(VH.Screens screen, VH.SourceTypes sourceType)
    {
        if (screen == editingScreen)
        {
            desktopSettingsObj.SetActive(sourceType == VH.SourceTypes.Desktop);
            windowSettingsObj.SetActive(sourceType == VH.SourceTypes.Window);
        }

        uwcSettingsGrp.SetActive(altDesktopCapture || sourceType == VH.SourceTypes.Window);

        if (sourceType != selectedSourceType)
        {
            uwcWindowList.SourceTypeChanged(sourceType);
        }

        selectedSourceType = sourceType;
    }

    //--- CAPTURE API BUTTONS ---

    public void ChangeCaptureApiPressed()
    {
        desktopSettingsObj.SetActive(false);
        windowSettingsObj.SetActive(false);
        uwcSettingsGrp.SetActive(false);
        chooseCaptureApiGrp.SetActive(true);
    }

    public void CloseApiChange()
    {
        desktopSettingsObj.SetActive(sourceDesktopTgl.isOn);
        windowSettingsObj.SetActive(sourceWindowTgl.isOn);
        uwcSettingsGrp.SetActive(altDesktopCapture || sourceWindowTgl.isOn);
        chooseCaptureApiGrp.SetActive(false);
    }

    /// <summary>
    /// Stores the chosen API, applies it to the texture, and updates the label when this screen is
    /// being edited.
    /// </summary>
    private void SetCaptureMode(VH.Screens screen, CaptureMode captureMode)
    {
        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return;
        }
        VH.DebugUtilities.Log($"Setting capture mode of {screen} Screen to {captureMode}");
        data.captureMode = captureMode;

        UpdateCaptureMode(data);

        if (screen == editingScreen)
        {
            SetCaptureModeTxt(captureMode);
        }
        TrySave();
    }

    public void ApiAutoPressed()
    {
        SetCaptureMode(editingScreen, CaptureMode.Auto);
        CloseApiChange();
    }

    public void ApiWinGfxPressed()
    {
        SetCaptureMode(editingScreen, CaptureMode.WindowsGraphicsCapture);
        CloseApiChange();
    }

    public void ApiBitBltPressed()
    {
        SetCaptureMode(editingScreen, CaptureMode.BitBlt);
        CloseApiChange();
    }

    public void ApiPrtWinPressed()
    {
        SetCaptureMode(editingScreen, CaptureMode.PrintWindow);
        CloseApiChange();
    }

    /// <summary>
    /// Pushes the stored API to the window texture and its window, using None when a Window-type
    /// screen has nothing selected.
    /// </summary>
    private void UpdateCaptureMode(ScreensData data)
    {
        if (data == null)
        {
            return;
        }

        CaptureMode mode = data.captureMode;

        if (!data.isWindowSelected && data.sourceType != VH.SourceTypes.Desktop)
        {
            mode = CaptureMode.None;
        }

        // Writes only on change so an unchanged mode is not reassigned each call.
        if (data.uwcTexture.captureMode != mode)
        {
            if (data.uwcTexture.window != null)
            {
                data.uwcTexture.window.captureMode = mode;
            }
            data.uwcTexture.captureMode = mode;
        }
    }

    /// <summary>
    /// Maps each API to its label; any other value shows "Invalid!".
    /// </summary>
    private void SetCaptureModeTxt(CaptureMode captureMode)
    {
        captureModeTxt.text = captureMode switch
        {
            CaptureMode.Auto => "Auto",
            CaptureMode.WindowsGraphicsCapture => "Windows Graphics Capture",
            CaptureMode.BitBlt => "BitBlt (no title bar)",
            CaptureMode.PrintWindow => "Print Window (default)",
            _ => "Invalid!"
        };
    }

    //--- SOURCE SELECTION FUNCTIONS ---

    private void SetSource(VH.Screens screen, UwcWindow window, bool force = false)
    {
        if (!force)
        {
            if (window == null)
            {
                VH.DebugUtilities.Log($"Attempted to set null source to {screen} Screen!");
                return;
            }
            if (!window.isValid)
            {
                VH.DebugUtilities.Log($"Attempted to assign invalid source to {screen} Screen!");
                return;
            }
            VH.Screens capturedScreen = CheckForCapture(window);
            if (capturedScreen == screen)
            {
                DeselectSource(screen);
                return;
            }
            if (capturedScreen != VH.Screens.None)
            {
                VH.DebugUtilities.Log($"Source is already being captured on {capturedScreen} Screen!");
                return;
            }
        }
        SetNoSourceTxt(screen, VH.SourceMessages.None);

        // Desktops listed by window capture are set by title through SetDesktopByName so they
        // follow the desktop path.
        if (window.isDesktop)
        {
            SetDesktopByName(screen, window.title, true);
        }
        else
        {
            SetWindow(screen, window);
        }
    }

    /// <summary>
    /// UI pick for the editing screen; applied in FixedUpdate so it runs outside the UI callback.
    /// </summary>
    public void ChangeSource(UwcWindow window)
    {
        if (queueChangeSource)
        {
            return;
        }
        queuedScreen = editingScreen;
        queuedSource = window;
        queueChangeSource = true;
    }

    /// <summary>
    /// Routes a saved name to the desktop or window setter according to the screen's source type.
    /// </summary>
    private void SetSourceByName(VH.Screens screen, string name, bool trySave)
    {
        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return;
        }
        switch (data.sourceType)
        {
            case VH.SourceTypes.Desktop:
                SetDesktopByName(screen, name, trySave);
                break;
            case VH.SourceTypes.Window:
                SetWindowByName(screen, name, trySave);
                break;
        }
    }

    /// <summary>
    /// Binds a window to a screen through window capture: stops any search, stores the title for
    /// recapture, applies the API, and shows loadingTex on both eyes.
    /// </summary>
    private void SetWindow(VH.Screens screen, UwcWindow window)
    {
        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return;
        }

        VH.DebugUtilities.Log($"Setting window of {screen} Screen to: {window.title}");

        if (data.isSearching)
        {
            CancelSearch(screen, data);
        }
        // isWindowSelected is set before UpdateCaptureMode, otherwise that call would pick
        // CaptureMode.None.
        data.isWindowSelected = true;
        data.sourceName = window.title;
        data.selectedWindow = window;
        data.sourceType = VH.SourceTypes.Window;

        UpdateCaptureMode(data);
        data.uwcTexture.type = WindowTextureType.Window;
        data.uwcTexture.window = window;
        data.uwcTexture.window.ResetWindowTexture();
        data.uwcMatL.mainTexture = loadingTex;
        data.uwcMatR.mainTexture = loadingTex;

        SetIsUwc(screen, true);

        SetNoSourceTxt(screen, VH.SourceMessages.None);
        TrySave();
    }

    private void DeselectSource(VH.Screens screen)
    {
        ScreensData data = GetScreensData(screen);
        DeselectSource(screen, data);
    }

    /// <summary>
    /// Clears a screen's source: stops searching, detaches the window texture, clears the flag for
    /// the current source type only, and blanks sourceName, which also stops later recapture
    /// searches.
    /// </summary>
    private void DeselectSource(VH.Screens screen, ScreensData data)
    {
        if (data == null)
        {
            return;
        }

        if (data.isSearching)
        {
            CancelSearch(screen, data);
        }

        data.uwcTexture.captureMode = CaptureMode.None;
        data.uwcTexture.window = null;
        switch (data.sourceType)
        {
            case VH.SourceTypes.Desktop:
                data.isDesktopSelected = false;
                break;
            case VH.SourceTypes.Window:
                data.isWindowSelected = false;
                break;
        }
        data.selectedWindow = null;
        data.sourceName = "";
        SetNoSourceTxt(screen, VH.SourceMessages.NoSourceSelected);
        UpdateActiveQuads(screen);

        VH.DebugUtilities.Log($"{screen} Screen source deselected!");

        TrySave();
    }

    /// <summary>
    /// Stores the message in sourceMsg, which CheckIfMinimized and CheckForSizeChange read, and
    /// shows its text on the screen's label; None hides the label.
    /// </summary>
    private void SetNoSourceTxt(VH.Screens screen, VH.SourceMessages message, string sourceName = "")
    {
        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return;
        }

        data.sourceMsg = message;
        string noSourceMsg;
        bool noSourceActive;

        switch (message)
        {
            case VH.SourceMessages.None:
                noSourceMsg = "";
                break;
            case VH.SourceMessages.NoSourceSelected:
                noSourceMsg = "No Source Selected!";
                break;
            case VH.SourceMessages.Searching:
                noSourceMsg = $"Searching for \"{sourceName}\"...";
                break;
            case VH.SourceMessages.Minimized:
                noSourceMsg = $"\"{sourceName}\" is minimized.";
                break;
            default:
                noSourceMsg = "Error: Invalid Message!";
                break;
        }

        noSourceActive = message != VH.SourceMessages.None;

        switch (screen)
        {
            case VH.Screens.Main:
                mainNoSource.GetComponent<Text>().text = noSourceMsg;
                mainNoSource.SetActive(noSourceActive);
                break;
            case VH.Screens.Top:
                topNoSource.GetComponent<Text>().text = noSourceMsg;
                topNoSource.SetActive(noSourceActive);
                break;
        }
    }

    /// <summary>
    /// Logs and returns null for any screen without an entry, which each caller checks.
    /// </summary>
    private ScreensData GetScreensData(VH.Screens screen)
    {
        screenDict.TryGetValue(screen, out ScreensData data);
        if (data == null)
        {
            VH.DebugUtilities.Log($"Screens Error: Screen data for {screen} Screen returned null!");
        }
        return data;
    }

    /// <summary>
    /// Returns the first screen that holds the window: window-capture screens match by window
    /// object, desktop duplication screens by title against sourceName; it includes the calling
    /// screen, which SetSource uses to toggle.
    /// </summary>
    public VH.Screens CheckForCapture(UwcWindow window)
    {
        foreach (var screenPair in screenDict)
        {
            var data = screenPair.Value;
            if (data.isUwc ? data.uwcTexture.window == window : data.sourceName == window.title)
            {
                return screenPair.Key;
            }
        }
        return VH.Screens.None;
    }

    /// <summary>
    /// Selects a desktop by monitor or window title; an empty name does nothing, and trySave false
    /// lets defaults set it without saving.
    /// </summary>
    public void SetDesktopByName(VH.Screens screen, string name, bool trySave)
    {
        if (string.IsNullOrEmpty(name))
        {
            return;
        }

        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return;
        }

        VH.DebugUtilities.Log($"Setting desktop of {screen} Screen to: {name}");

        if (data.isSearching)
        {
            CancelSearch(screen, data);
        }

        data.isDesktopSelected = true;
        data.sourceName = name;

        UpdateActiveQuads(screen);
        UpdateDesktop(screen);

        if (trySave)
        {
            TrySave();
        }
    }

    /// <summary>
    /// UI overload that targets the editing screen and saves.
    /// </summary>
    public void SetDesktopByName(string name)
    {
        SetDesktopByName(editingScreen, name, true);
    }

    /// <summary>
    /// Binds the selected desktop name to the active backend: a window-capture desktop window found
    /// by title, or a duplication monitor found by name; if the lookup fails the screen keeps its
    /// message.
    /// </summary>
    private void UpdateDesktop(VH.Screens screen)
    {
        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return;
        }

        if (!data.isDesktopSelected)
        {
            return;
        }

        if (data.isUwc)
        {
            // With window capture and no name yet, the duplication monitor's name is used so the
            // matching desktop window can be found.
            if (data.sourceName == "" && data.uddTexture != null && data.uddTexture.monitor != null)
            {
                data.sourceName = data.uddTexture.monitor.name;
            }

            UpdateWindowDict();
            windowDict.TryGetValue(data.sourceName, out UwcWindow window);
            if (window == null)
            {
                VH.DebugUtilities.Log($"Could not update desktop because window \"{data.sourceName}\" was not found!");
                return;
            }
            // Any screen already holding this window, including this one, stops the rebind here.
            VH.Screens capturedScreen = CheckForCapture(window);
            if (capturedScreen != VH.Screens.None)
            {
                VH.DebugUtilities.Log($"Desktop named \"{data.sourceName}\" is already being captured on {capturedScreen} Screen!");
                return;
            }

            data.uwcTexture.type = WindowTextureType.Desktop;
            UpdateCaptureMode(data);
            data.uwcTexture.window = window;
            data.uwcMatL.mainTexture = loadingTex;
            data.uwcMatR.mainTexture = loadingTex;
        }
        else
        {
            UpdateMonitorDict();
            monitorDict.TryGetValue(data.sourceName, out Monitor monitor);
            if (monitor == null)
            {
                VH.DebugUtilities.Log($"Could not update desktop because monitor \"{data.sourceName}\" was not found!");
                return;
            }

            data.uddTexture.monitor = monitor;
        }

        SetNoSourceTxt(screen, VH.SourceMessages.None);

        UpdateTexScaleAndOffset(data);
    }

    /// <summary>
    /// Finds a window by exact title in a fresh window list and binds it unless some screen already
    /// captures it.
    /// </summary>
    public void SetWindowByName(VH.Screens screen, string name, bool trySave)
    {
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return;
        }

        UpdateWindowDict();

        if (!windowDict.TryGetValue(name, out UwcWindow window) || window == null)
        {
            VH.DebugUtilities.Log($"Window with title '{name}' not found!");
            return;
        }

        if (CheckForCapture(window) != VH.Screens.None)
        {
            return;
        }

        SetWindow(screen, window);
    }

    public void SetWindowByName(string name)
    {
        SetWindowByName(editingScreen, name, true);
    }

    /// <summary>
    /// Stores the cursor setting and applies it now, subject to the gates in UpdateShowCursor.
    /// </summary>
    private void SetShowCursor(VH.Screens screen, bool showCursor)
    {
        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return;
        }
        data.showCursor = showCursor;
        UpdateShowCursor(data);
        TrySave();
    }

    public void ToggledShowCursor(bool isOn)
    {
        SetShowCursor(editingScreen, isOn);
    }

    private void UpdateShowCursor(VH.Screens screen)
    {
        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return;
        }
        UpdateShowCursor(data);
    }

    /// <summary>
    /// Applies the cursor setting only while handheld is on, the screen is enabled and the window
    /// texture is active; otherwise drawCursor stays as it is.
    /// </summary>
    private void UpdateShowCursor(ScreensData data)
    {
        if (data.uwcTexture == null)
        {
            return;
        }

        if (handheldEnabled && data.screenEnabled && data.uwcTexture.isActiveAndEnabled)
        {
            if (data.showCursor != data.uwcTexture.drawCursor)
            {
                data.uwcTexture.drawCursor = data.showCursor;
            }
        }
    }

    /// <summary>
    /// Draws the cursor for one second, then applies the stored setting.
    /// </summary>
    private IEnumerator DelayUpdateShowCursor(ScreensData data)
    {
        if (data.uwcTexture == null)
        {
            yield return null;
        }

        data.uwcTexture.drawCursor = true;
        yield return new WaitForSeconds(1f);
        UpdateShowCursor(data);
    }

    /// <summary>
    /// Stores the rate and passes it to the window texture as its capture frame rate.
    /// </summary>
    private void SetCaptureFps(VH.Screens screen, int fps)
    {
        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return;
        }
        data.captureFps = fps;
        data.uwcTexture.captureFrameRate = fps;

        VH.DebugUtilities.Log($"Set {screen} Screen framerate to {fps}");

        if (screen == editingScreen)
        {
            SetCaptureFpsUI(fps);
        }
        TrySave();
    }

    public void SetCaptureFps(int fps)
    {
        SetCaptureFps(editingScreen, fps);
    }

    /// <summary>
    /// Slider overload; the value is truncated, so 29.9 becomes 29.
    /// </summary>
    public void SetCaptureFps(float fps)
    {
        SetCaptureFps(editingScreen, (int)fps);
    }

    private void SetCaptureFpsUI(int fps)
    {
        captureFpsLbl.text = $"FPS: {fps}";
        captureFpsSld.SetValueWithoutNotify(fps);
    }

    /// <summary>
    /// Accepts only whole-range ratios from 1 to 99 on each side, so a loaded or stepped value
    /// outside that range is ignored and the old ratio stays.
    /// </summary>
    private void SetCustomRatio(VH.Screens screen, Vector2 ratio)
    {
        if (ratio.x < 1 || ratio.x > 99 || ratio.y < 1 || ratio.y > 99)
        {
            return;
        }
        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return;
        }
        data.customRatio = ratio;

        // Setting isOn with notification switches the UI, and through ToggledAspectCustom the
        // screen, to Custom mode when it was Auto.
        if (isNotLoading)
        {
            aspectCustomTgl.isOn = true;
        }

        SetAspectRatio(screen, ratio);
        SetRatioNumText(ratio.x, ratio.y);
        TrySave();
    }

    /// <summary>
    /// Parses "W:H" text, for example "16:9" into (16, 9).
    /// </summary>
    public void SetScreenRatio(string ratio)
    {
        string[] data = ratio.Split(':');
        SetCustomRatio(editingScreen, new Vector2(float.Parse(data[0]), float.Parse(data[1])));
    }

    /// <summary>
    /// Steps the editing screen's width term; results outside 1 to 99 are rejected by
    /// SetCustomRatio.
    /// </summary>
    public void ChangeRatioWBy(float change)
    {
        screenDict.TryGetValue(editingScreen, out ScreensData data);
        SetCustomRatio(editingScreen, new Vector2(data.customRatio.x + change, data.customRatio.y));
    }

    public void ChangeRatioHBy(float change)
    {
        screenDict.TryGetValue(editingScreen, out ScreensData data);
        SetCustomRatio(editingScreen, new Vector2(data.customRatio.x, data.customRatio.y + change));
    }

    /// <summary>
    /// Sets the screen shape from the ratio, then sizes quads inside it: Fit uses the source
    /// resolution, Stretch and Fill use the ratio itself, and the tracking offsets are updated.
    /// </summary>
    public void SetAspectRatio(VH.Screens screen, Vector2 ratio)
    {
        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return;
        }

        SetBaseScale(screen, ratio);

        switch (data.displayMode)
        {
            case VH.DisplayModes.Fit:
                ratio = new Vector2(data.sourceWidth, data.sourceHeight);
                break;
            case VH.DisplayModes.Stretch:
            case VH.DisplayModes.Fill:
                break;
        }
        SetScreenScale(screen, ratio);
        UpdateTexScaleAndOffset(data);

        trackingController.ChangeOffsets();
    }

    /// <summary>
    /// Normalizes the ratio to height 9 and stores it as baseScale; 16:10 becomes (14.4, 9), and
    /// 21:9 stays (21, 9) with the screen objects scaled by 16/21, about 0.762, so widths above 16
    /// shrink.
    /// </summary>
    private void SetBaseScale(VH.Screens screen, Vector2 newScale)
    {
        Vector2 screenScale = newScale = newScale * (9f / newScale.y);

        float boarderScale = newScale.x > 16 ? 16f / newScale.x : 1f;

        // A 0:0 ratio produces NaN here, and the screen keeps its previous scale.
        if (float.IsNaN(newScale.x))
        {
            return;
        }

        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return;
        }

        data.baseScale = screenScale;
        inputVis.ScaleScreen(screen, screenScale);
        switch (screen)
        {
            case VH.Screens.Main:
                mainScreenL.transform.localScale = mainScreenR.transform.localScale = new Vector2(boarderScale, boarderScale);
                break;
            case VH.Screens.Top:
                topScreenL.transform.localScale = topScreenR.transform.localScale = new Vector2(boarderScale, boarderScale);
                break;
        }
    }

    /// <summary>
    /// Fits the given size inside baseScale keeping its proportions and applies it to all four
    /// quads; for base (16, 9), a 1080x1920 source becomes (16, 28.4) then (5.06, 9).
    /// </summary>
    private void SetScreenScale(VH.Screens screen, Vector2 newScale)
    {
        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return;
        }

        Transform jumboUddL, jumboUddR, jumboUwcL, jumboUwcR;

        Vector2 baseScale = data.baseScale;

        if (screen == VH.Screens.Top)
        {
            jumboUddL = topUddQuadL.transform;
            jumboUddR = topUddQuadR.transform;
            jumboUwcL = topUwcQuadL.transform;
            jumboUwcR = topUwcQuadR.transform;
        }
        else
        {
            jumboUddL = mainUddQuadL.transform;
            jumboUddR = mainUddQuadR.transform;
            jumboUwcL = mainUwcQuadL.transform;
            jumboUwcR = mainUwcQuadR.transform;
        }

        // Scales by width if wider than the base, else by height; the next check catches a result
        // still too tall.
        newScale *= newScale.x > baseScale.x ? baseScale.x / newScale.x : baseScale.y / newScale.y;

        if (newScale.y > baseScale.y)
        {
            newScale *= baseScale.y / newScale.y;
        }
        if (float.IsNaN(newScale.x))
        {
            return;
        }

        jumboUddL.localScale = jumboUddR.localScale = jumboUwcL.localScale = jumboUwcR.localScale = newScale;

        data.quadScale = newScale;
        UpdateTexScaleAndOffset(data);
    }

    /// <summary>
    /// Only Fill crops: the texture is scaled about its center to the screen's aspect, and other
    /// modes show the whole texture.
    /// </summary>
    private void UpdateTexScaleAndOffset(ScreensData data)
    {
        if (data.displayMode != VH.DisplayModes.Fill)
        {
            SetTexScaleAndOffset(data, Vector2.one, Vector2.zero);
            return;
        }

        float baseAspect = data.baseScale.x / data.baseScale.y;

        Vector2 dataValues = new Vector2(data.sourceWidth, data.sourceHeight);
        float dataAspect = dataValues.x / dataValues.y;
        // For a 16:9 screen and a 4:3 source the scale is (1, 0.75) with offset (0, 0.125); for a
        // 21:9 source it is (0.762, 1) with offset (0.119, 0).
        Vector2 textureScale = baseAspect > dataAspect ? new Vector2(1f, dataAspect / baseAspect) : new Vector2(baseAspect / dataAspect, 1f);
        Vector2 textureOffset = new Vector2((1f - textureScale.x) / 2f, (1f - textureScale.y) / 2f);
        SetTexScaleAndOffset(data, textureScale, textureOffset);
    }

    /// <summary>
    /// Writes scale and offset to the active backend's materials; side by side halves the
    /// horizontal values so each eye samples half of the frame.
    /// </summary>
    private void SetTexScaleAndOffset(ScreensData data, Vector2 textureScale, Vector2 textureOffset)
    {
        Material mat;
        switch (data.mode3D)
        {
            case VH.Modes3D.None:
                mat = data.isUwc ? data.uwcMatL : data.uddMatL;
                if (mat == null)
                {
                    return;
                }
                mat.mainTextureScale = textureScale;
                mat.mainTextureOffset = textureOffset;
                break;
            case VH.Modes3D.SideBySide:
                textureScale.x /= 2;
                textureOffset.x /= 2;
                mat = data.isUwc ? data.uwcMatR : data.uddMatR;
                if (mat == null)
                {
                    return;
                }
                mat.mainTextureScale = textureScale;
                // The right eye reads the right half, so a full-frame scale (1, 1) becomes (0.5,
                // 1) with offsets 0.5 on the right and 0 on the left.
                mat.mainTextureOffset = textureOffset + new Vector2(0.5f, 0f);
                // Falls through to apply the halved values to the left material; if the right
                // material is missing, the left one is not updated.
                goto case VH.Modes3D.None;
        }
    }

    private void SetRatioNumText(float width, float height)
    {
        ratioWNumLbl.text = width.ToString();
        ratioHNumLbl.text = height.ToString();
    }

    /// <summary>
    /// Custom mode reapplies the stored ratio, and Auto turns on auto ratio, which derives the
    /// ratio from the source.
    /// </summary>
    private void SetAspectMode(VH.Screens screen, VH.AspectModes mode)
    {
        VH.DebugUtilities.Log($"Aspect mode for {screen} screen being set to: {mode}");

        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return;
        }
        data.aspectMode = mode;

        if (mode == VH.AspectModes.Custom)
        {
            SetAspectRatio(screen, data.customRatio);
        }

        SetAutoRatio(screen, mode == VH.AspectModes.Auto);
        TrySave();
    }

    public void ToggledAspectCustom(bool isOn)
    {
        if (isOn)
        {
            SetAspectMode(editingScreen, VH.AspectModes.Custom);
        }
    }

    public void ToggledAspectAuto(bool isOn)
    {
        if (isOn)
        {
            SetAspectMode(editingScreen, VH.AspectModes.Auto);
        }
    }

    /// <summary>
    /// Reads the current source size from the active backend, reduces it, and applies it as the
    /// aspect ratio; 2560x1080 becomes 64:27.
    /// </summary>
    private void AutoRatio(VH.Screens screen)
    {
        int width = 0;
        int height = 0;

        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return;
        }
        if (data.isUwc)
        {
            UwcWindowTexture uwcTexture = data.uwcTexture;
            if (uwcTexture.window == null)
            {
                return;
            }
            width = uwcTexture.window.width;
            height = uwcTexture.window.height;
        }
        else
        {
            uDesktopDuplication.Texture uddTexture = data.uddTexture;
            if (uddTexture.monitor == null)
            {
                return;
            }
            width = uddTexture.monitor.width;
            height = uddTexture.monitor.height;
        }

        SimplifyRatio(ref width, ref height);
        SetAspectRatio(screen, new Vector2(width, height));
    }

    /// <summary>
    /// Stores the flag used by ResolutionChanged and applies the auto ratio at once when it turns
    /// on.
    /// </summary>
    public void SetAutoRatio(VH.Screens screen, bool state)
    {
        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return;
        }
        data.autoRatio = state;

        if (state)
        {
            AutoRatio(screen);
        }
    }

    /// <summary>
    /// Divides both terms by their GCD; a 0:0 pair gives GCD 0 and is left unchanged.
    /// </summary>
    private void SimplifyRatio(ref int x, ref int y)
    {
        // greatest common divisor (GCD) algorithm
        int GCD(int x, int y)
        {
            int gcd;
            while (y != 0)
            {
                gcd = x % y;
                x = y;
                y = gcd;
            }
            return x;
        }

        int gcd = GCD(x, y);
        if (gcd == 0)
        {
            return;
        }
        x /= gcd;
        y /= gcd;
    }

    /// <summary>
    /// Float variant; components are truncated to integers before reducing.
    /// </summary>
    private Vector2 SimplifyRatio(Vector2 ratio)
    {
        int x = (int)ratio.x;
        int y = (int)ratio.y;
        SimplifyRatio(ref x, ref y);
        return new Vector2(x, y);
    }

    /// <summary>
    /// Fit sizes quads from the source resolution; Stretch and Fill pass baseScale, which
    /// SetScreenScale leaves at the full screen size.
    /// </summary>
    public void SetDisplayMode(VH.Screens screen, VH.DisplayModes mode)
    {
        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return;
        }
        data.displayMode = mode;

        Vector2 scale = mode == VH.DisplayModes.Fit ? new Vector2(data.sourceWidth, data.sourceHeight) : data.baseScale;
        SetScreenScale(screen, scale);
        TrySave();
    }

    public void ToggledDisplayStretch(bool isOn)
    {
        if (isOn)
        {
            SetDisplayMode(editingScreen, VH.DisplayModes.Stretch);
        }
    }

    public void ToggledDisplayFit(bool isOn)
    {
        if (isOn)
        {
            SetDisplayMode(editingScreen, VH.DisplayModes.Fit);
        }
    }

    public void ToggledDisplayFill(bool isOn)
    {
        if (isOn)
        {
            SetDisplayMode(editingScreen, VH.DisplayModes.Fill);
        }
    }

    /// <summary>
    /// Stores the eye order, which only matters in side-by-side mode through the overlay's flipped
    /// setting.
    /// </summary>
    public void SetSwapEyes(VH.Screens screen, bool swapEyes)
    {
        VH.DebugUtilities.Log($"Setting swap eyes for {screen} screen to: {swapEyes}");

        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return;
        }
        data.swapEyes = swapEyes;
        Update3DMode(screen);
        TrySave();
    }

    public void ToggledSwapEyes(bool isOn)
    {
        SetSwapEyes(editingScreen, isOn);
    }

    /// <summary>
    /// Update3DMode runs for this screen, then RefreshScreens runs it again for both.
    /// </summary>
    public void Set3DMode(VH.Screens screen, VH.Modes3D mode3D)
    {
        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return;
        }
        data.mode3D = mode3D;
        Update3DMode(screen);
        RefreshScreens();
        TrySave();
    }

    public void ToggledMode3DNone(bool isOn)
    {
        if (isOn)
        {
            Set3DMode(editingScreen, VH.Modes3D.None);
        }
    }

    public void ToggledMode3DSBS(bool isOn)
    {
        if (isOn)
        {
            Set3DMode(editingScreen, VH.Modes3D.SideBySide);
        }
    }

    /// <summary>
    /// Lays out the border and left screen for the current 3D mode, sets the overlay's normal or
    /// flipped stereo, and then updates quads and texture mapping.
    /// </summary>
    private void Update3DMode(VH.Screens screen)
    {
        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return;
        }

        GameObject boarder, screenL;
        Unity_Overlay overlay;

        if (screen == VH.Screens.Top)
        {
            screenL = topScreenL;
            boarder = topBoarder;
            overlay = topOverlay;
        }
        else
        {
            screenL = mainScreenL;
            boarder = mainBoarder;
            overlay = mainOverlay;
        }

        const float eyeOffset = 10.4f;

        switch (data.mode3D)
        {
            case VH.Modes3D.None:
                boarder.transform.localPosition = new Vector3(eyeOffset, 0, 0.1f);
                screenL.transform.localPosition = new Vector3(0, 0, 0);
                overlay.Toggle3DMode(false);
                overlay.Toggle3DModeflipped(false);
                break;
            case VH.Modes3D.SideBySide:
                boarder.transform.localPosition = new Vector3(0, 0, 0.1f);
                screenL.transform.localPosition = new Vector3(-eyeOffset, 0, 0);
                if (data.swapEyes)
                {
                    overlay.Toggle3DMode(false);
                    overlay.Toggle3DModeflipped(true);
                }
                else
                {
                    overlay.Toggle3DModeflipped(false);
                    overlay.Toggle3DMode(true);
                }
                break;
        }
        UpdateActiveQuads(screen);
        UpdateTexScaleAndOffset(data);
    }

    /// <summary>
    /// Re-applies layout, quads and texture mapping for both screens.
    /// </summary>
    public void RefreshScreens()
    {
        Update3DMode(VH.Screens.Main);
        Update3DMode(VH.Screens.Top);
    }

    /// <summary>
    /// Shows or hides a screen's objects and sets its VH.VhOscAviParam flag; Main also toggles the
    /// backdrop and Top its overlay object.
    /// </summary>
    public void SetScreenEnabled(VH.Screens screen, bool enableScreen)
    {
        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return;
        }
        data.screenEnabled = enableScreen;
        SetScreenEnabledParam(screen, enableScreen);

        switch (screen)
        {
            case VH.Screens.Main:
                mainScreenL.gameObject.SetActive(enableScreen);
                mainScreenR.gameObject.SetActive(enableScreen);
                screenBackdrop.SetActive(enableScreen);
                break;
            case VH.Screens.Top:
                topScreenL.gameObject.SetActive(enableScreen);
                topScreenR.gameObject.SetActive(enableScreen);
                topOverlay.gameObject.SetActive(enableScreen);
                break;
        }

        // Re-enabling starts the delayed cursor update.
        if (enableScreen)
        {
            StartDelayUpdateShowCursor(data);
        }
        TrySave();
    }

    public void ToggledScreenEnabled(bool isOn)
    {
        SetScreenEnabled(editingScreen, isOn);
    }

    private void SetScreenEnabledParam(VH.Screens screen, bool value)
    {
        VH.VhOscAviParam param = screen switch
        {
            VH.Screens.Main => VH.VhOscAviParam.Screens_Main,
            VH.Screens.Top => VH.VhOscAviParam.Screens_Top,
            _ => VH.VhOscAviParam.None
        };

        VH.VhOscAviParams.SetBool(param, value);
    }

    private void StartDelayUpdateShowCursor(ScreensData data)
    {
        StopCoroutine(DelayUpdateShowCursor(data));
        StartCoroutine(DelayUpdateShowCursor(data));
    }

    //=====================================================================
    // SAVE / LOAD
    //=====================================================================

    private void TrySave()
    {
        if (!isNotLoading || !doAutoSave)
        {
            return;
        }

        try
        {
            string path = $"{VH.SavePath.Path}/ScreensData/";

            if (!Directory.Exists(path))
            {
                VH.DebugUtilities.Log("Save directory does not exist. Creating it...");
                Directory.CreateDirectory(path);
            }

            screenDict.TryGetValue(VH.Screens.Main, out ScreensData main);
            screenDict.TryGetValue(VH.Screens.Top, out ScreensData top);

            // Both screens are stored as pretty JSON joined by '$'. AutoLoad splits at the '$' after
            // the first object's closing brace, so a '$' inside a saved string, such as a title,
            // stays in place.
            VH.FileSystem.WriteAllText(path + "ScreensAutoSave.opo", JsonUtility.ToJson(main, true) + "$" + JsonUtility.ToJson(top, true));

            VH.DebugUtilities.Log("Screens Settings Saved!");
        }
        catch (System.Exception ex)
        {
            VH.DebugUtilities.Log($"Failed to save Screens Settings: {ex.Message}");
        }
    }

    /// <summary>
    /// Restores both screens from the save file, or defaults when auto-save is off or no file or
    /// directory exists; saving stays off until isNotLoading is set again.
    /// </summary>
    private void AutoLoad()
    {
        if (!doAutoSave)
        {
            VH.DebugUtilities.Log("Auto-save/load screens data disabled. Loading default settings...");
            LoadDefaultSettings();
            return;
        }

        isNotLoading = false;

        try
        {
            string path = $"{VH.SavePath.Path}/ScreensData/";

            if (!Directory.Exists(path))
            {
                VH.DebugUtilities.Log($"ScreensData directory does not yet exist. Creating it...");
                Directory.CreateDirectory(path);
                LoadDefaultSettings();
                return;
            }
            path += "ScreensAutoSave.opo";

            if (!VH.FileSystem.Exists(path))
            {
                VH.DebugUtilities.Log($"Screens save file does not yet exist!");
                LoadDefaultSettings();
                return;
            }

            // Pretty JSON puts the first object's closing brace at a line start, where no string
            // can be, so "\n}$" marks the separator.
            string text = VH.FileSystem.ReadAllText(path);
            // IndexOf finds the newline before the first closing brace, so +2 lands on the '$': in
            // "...\n}$\n{...", the first part ends with '}' and the second starts after '$'.
            int split = text.IndexOf("\n}$") + 2;
            string[] data = { text.Substring(0, split), text.Substring(split + 1) };

            // The parsed objects are not stored; LoadScreenData applies their fields through the
            // setters to the existing screenDict entries.
            ScreensData main = JsonUtility.FromJson<ScreensData>(data[0]);
            LoadScreenData(VH.Screens.Main, main);

            ScreensData top = JsonUtility.FromJson<ScreensData>(data[1]);
            LoadScreenData(VH.Screens.Top, top);

            // Sources are looked up by saved name only after a one-second delay, each through a
            // search that keeps polling until found.
            StartCoroutine(DelaySourceAutoLoad(main.sourceName, top.sourceName));

            SetEditingScreen(VH.Screens.Main);
            RefreshScreens();
            VH.DebugUtilities.Log("Screens Settings Loaded!");
        }
        catch (System.Exception ex)
        {
            VH.DebugUtilities.Log($"Failed to load Screens Settings: {ex.Message}");
        }

        // Also reached after a caught load error, so saving resumes with whatever settings were
        // applied.
        isNotLoading = true;
    }

    /// <summary>
    /// Applies a screen's settings through the public setters in a fixed order: the custom ratio is
    /// set before aspect mode, auto ratio and display mode, and 3D mode comes last; a saved Auto
    /// capture mode loads as PrintWindow.
    /// </summary>
    private void LoadScreenData(VH.Screens screen, ScreensData data)
    {
        SetSourceType(screen, data.sourceType);
        SetCaptureMode(screen, data.captureMode == CaptureMode.Auto ? CaptureMode.PrintWindow : data.captureMode);
        SetCaptureFps(screen, data.captureFps);
        SetShowCursor(screen, data.showCursor);
        SetScreenEnabled(screen, data.screenEnabled);
        SetCustomRatio(screen, data.customRatio);
        SetAspectMode(screen, data.aspectMode);
        SetAutoRatio(screen, data.autoRatio);
        SetDisplayMode(screen, data.displayMode);
        SetSwapEyes(screen, data.swapEyes);
        Set3DMode(screen, data.mode3D);
    }

    /// <summary>
    /// Clears both sources, applies a new ScreensData to both screens, binds Main to the primary
    /// monitor, disables Top, and saves once at the end.
    /// </summary>
    private void LoadDefaultSettings()
    {
        isNotLoading = false;
        VH.DebugUtilities.Log("Loading default screen settings...");

        ScreensData defaultData = new ScreensData();

        DeselectSource(VH.Screens.Main);
        LoadScreenData(VH.Screens.Main, defaultData);
        SetDesktopByName(VH.Screens.Main, Manager.primary.name, false);

        DeselectSource(VH.Screens.Top);
        defaultData.screenEnabled = false;
        LoadScreenData(VH.Screens.Top, defaultData);

        SetEditingScreen(VH.Screens.Main);

        isNotLoading = true;
        VH.DebugUtilities.Log("Finished loading default screen settings!");
        TrySave();
    }

    /// <summary>
    /// Waits one second, then starts searches for any saved source names.
    /// </summary>
    private IEnumerator DelaySourceAutoLoad(string main, string top)
    {
        yield return new WaitForSeconds(1f);

        VH.DebugUtilities.Log("Auto-loading sources...");
        if (!string.IsNullOrEmpty(main))
        {
            SearchByName(VH.Screens.Main, main);
        }
        if (!string.IsNullOrEmpty(top))
        {
            SearchByName(VH.Screens.Top, top);
        }
    }

    /// <summary>
    /// Stores the name and starts a search unless one is already running for this screen.
    /// </summary>
    private void SearchByName(VH.Screens screen, string name)
    {
        ScreensData data = GetScreensData(screen);
        if (data == null || data.isSearching)
        {
            return;
        }
        data.sourceName = name;
        StartSearch(screen, data);
    }

    //=====================================================================
    // ADVANCED SETTINGS
    //=====================================================================

    public void ToggleAdvancedSettings()
    {
        showAdvancedSettings = !showAdvancedSettings;

        refreshSourcesBtnObj.SetActive(!showAdvancedSettings);
        uwcWindowList.ShowAdvancedSettings(showAdvancedSettings);
        advancedSettingsGrp.SetActive(showAdvancedSettings);
        advancedSettingsBtnLbl.text = showAdvancedSettings ? "Back" : "Advanced...";
    }

    public void SetDoAutoRecapture(bool isOn)
    {
        doAutoRecapture = isOn;
    }

    public void SetDoAutoSave(bool isOn)
    {
        doAutoSave = isOn;
    }

    /// <summary>
    /// Shows the reset confirmation with its buttons disabled for one second so one click cannot
    /// confirm at once.
    /// </summary>
    public void ResetScreensBtnPressed()
    {
        resetScreensBtnObj.SetActive(false);

        Button[] buttons = resetScreensConfirmObj.GetComponentsInChildren<Button>();
        foreach (Button button in buttons)
        {
            button.interactable = false;
        }

        resetScreensConfirmObj.SetActive(true);
        StartCoroutine(DelayResetBtnInteraction(buttons));
    }

    private IEnumerator DelayResetBtnInteraction(Button[] buttons)
    {
        yield return new WaitForSeconds(1f);
        
        foreach (Button button in buttons)
        {
            button.interactable = true;
        }
    }

    /// <summary>
    /// On confirm, reinitializes desktop duplication when it is in use, then loads defaults; either
    /// way the confirmation closes.
    /// </summary>
    public void ConfirmScreensReset(bool reset)
    {
        if (reset)
        {
            if (!altDesktopCapture)
            {
                ReinitUdd();
            }

            LoadDefaultSettings();
        }

        resetScreensConfirmObj.SetActive(false);
        resetScreensBtnObj.SetActive(true);
    }

    //=====================================================================
    // GETTERS
    //=====================================================================

    public float MainScreenWidth => GetScreensData(VH.Screens.Main).baseScale.x;

    /// <summary>
    /// Returns the stored source name, empty when none is selected, or null for an unknown screen.
    /// </summary>
    public string GetCaptureSourceTitle(VH.Screens screen)
    {
        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return null;
        }

        return data.sourceName;
    }

    /// <summary>
    /// True only for a Window-type screen whose selected window is still valid.
    /// </summary>
    public bool GetIsSourceValidWindow(VH.Screens screen)
    {
        ScreensData data = GetScreensData(screen);
        if (data == null)
        {
            return false;
        }

        if (data.selectedWindow == null)
        {
            return false;
        }
        if (!data.selectedWindow.isValid)
        {
            return false;
        }
        return data.isWindowSelected && data.sourceType == VH.SourceTypes.Window;
    }
}
