using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.Interaction.Toolkit.Inputs;
using Valve.VR;
using VH.InputVisualizers;

namespace VH.Host
{
	// The program's scene, built in code as the engine would load it. Only what the fields can't
	// tell is stated here; the engine stand-in's scene loading fills every other reference.
	public static class Scene
	{
		// Starts the simulated VR runtime (a headset and two controllers of the given type, or no
		// runtime at all), points Application.dataPath at the shipped data and loads the scene.
		public static void Start(bool vr = true, string controllers = "knuckles")
		{
			VRRuntime.Start(vr);
			if (vr)
			{
				VRRuntime.ConnectDevice(ETrackedDeviceClass.HMD);
				VRRuntime.ConnectDevice(ETrackedDeviceClass.Controller, ETrackedControllerRole.LeftHand, controllers);
				VRRuntime.ConnectDevice(ETrackedDeviceClass.Controller, ETrackedControllerRole.RightHand, controllers);
			}
			uDesktopDuplication.Manager.monitors.Clear();
			uDesktopDuplication.Manager.monitors.Add(new uDesktopDuplication.Monitor("DISPLAY1", 1920, 1080));
			// Window capture lists each monitor as a desktop window titled with its name.
			uWindowCapture.UwcManager.AddWindow(new uWindowCapture.UwcWindow((IntPtr)0x10001, "DISPLAY1", 1920, 1080) { isDesktop = true });
			Application.dataPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
			Engine.LoadScene(Build);
		}

		public static void Build()
		{
			// One root object per manager the code finds by type (or that runs on its own).
			foreach (var t in new[] { typeof(VH_Startup), typeof(VH_System), typeof(VRDashboardHelper), typeof(SoundManager),
				typeof(uDesktopDuplication.Manager), typeof(SettingsUIController), typeof(SettingsUICoroutines), typeof(TitleBarButtons),
				typeof(VH_UniWinCHelper), typeof(HandheldSettings), typeof(HandheldManager), typeof(ActionsManager), typeof(DeviceManager),
				typeof(TapControllers), typeof(PerformanceManager), typeof(TrackingController), typeof(TrackingProfileHandler),
				typeof(ScreensManager), typeof(InputSimulator), typeof(InputVisualizer), typeof(InputModeHandler), typeof(PhysicalInputHelper),
				typeof(ZendaNor.PhysicalInput.PhysicalInputManager), typeof(VHComboActionsManager), typeof(SettingsWrangler),
				typeof(VhOscMenuUI), typeof(VhOscChatboxPreviews), typeof(WelcomeMenuUI), typeof(IssueResolver), typeof(GeneralSettingsUI),
				typeof(PerformanceSettingsUI), typeof(TrackingSettingsUI), typeof(HandheldOverlaysHandler), typeof(OverlayIndicators),
				typeof(ChangeControllerType), typeof(SkinsController), typeof(InputBlockingController), typeof(InputVisualizerChanger),
				typeof(ConsoleDisplay), typeof(SwitchMenu), typeof(VH_Shutdown) })
				new GameObject(t.Name).AddComponent(t);
			HandheldSettings settings = Get<HandheldSettings>();
			ScreensManager screens = Get<ScreensManager>();
			InputVisualizer visualizer = Get<InputVisualizer>();
			SkinsController skins = Get<SkinsController>();
			VhOscMenuUI oscMenu = Get<VhOscMenuUI>();

			var info = ScriptableObject.CreateInstance<VH_AppInfo>();
			info.appName = "VH";
			info.appVersion = "1.0";
			info.appIcon = new Texture2D(32, 32);
			Get<VH_System>().appInfo = info;
			Get<SoundManager>().gameObject.AddComponent<AudioSource>();

			// The overlays: the dashboard's settings overlay on the VRDashboardHelper, the main and
			// top screen overlays shared by the components that drive them.
			Unity_Overlay dashboard = Overlay(Get<VRDashboardHelper>().gameObject, "virtual_handheld_settings"),
				main = Overlay(new GameObject("Main Overlay"), "virtual_handheld_main"), top = Overlay(new GameObject("Top Overlay"), "virtual_handheld_top");
			Set(settings, "mainScreenOverlay", main.gameObject);
			Set(settings, "settingsMenuOverlay", dashboard.gameObject);
			Set(settings, "mainScreenOverlayScript", main);
			Set(settings, "topScreenOverlayScript", top);
			Set(screens, "mainOverlay", main);
			Set(screens, "topOverlay", top);
			Set(Get<HandheldOverlaysHandler>(), "_mainOverlay", main);
			Set(Get<HandheldOverlaysHandler>(), "_topOverlay", top);

			// The handheld, shown and hidden by the manager, the tracking and the input simulator; the
			// input simulator sits under it, so it runs only while the handheld is shown. The tracking
			// places its container, which holds the overlays' container that takes the scale and tilt.
			var handheld = new GameObject("Handheld");
			Get<InputSimulator>().transform.SetParent(handheld.transform, false);
			Set(Get<HandheldManager>(), "handheldObject", handheld);
			Set(Get<TrackingController>(), "handheld", handheld);
			Set(Get<InputSimulator>(), "handheld", handheld);
			var container = Child(handheld.transform, "HandheldContainerA");
			var overlays = Child(container.transform, "Overlays");
			main.transform.SetParent(overlays.transform, false);
			top.transform.SetParent(overlays.transform, false);
			Set(Get<TrackingController>(), "handheldContainerA", container.transform);
			Set(Get<HandheldOverlaysHandler>(), "_overlaysContainer", overlays.transform);

			// The stabilizer that follows the tracker. Each tracked pose carries its offset; the head's
			// sits on its look point (HMD distance ahead).
			Set(Get<TrackingController>(), "stabilizer", new GameObject("Stabilizer").AddComponent<XRTransformStabilizer>().transform);
			foreach (var chain in new[] { "hmdBase hmdLook hmdOffset", "leftHandTracker leftHandOffset", "rightHandTracker rightHandOffset", "bothHands bothHandsOffset", "customTracker customOffset" })
			{
				Component parent = Get<TrackingController>();
				foreach (var f in chain.Split(' ')) Set(Get<TrackingController>(), f, parent = Child(parent, f).transform);
			}
			// The tracked-device handler places the head, the hands and the custom tracker on their devices.
			var handler = new GameObject("Handler").AddComponent<Unity_SteamVR_Handler>();
			Set(settings, "Handler", handler.gameObject);
			Set(Get<TrackingController>(), "handler", handler);
			(handler.hmd, handler.leftHand, handler.rightHand, handler.custom) = (Tracker("hmdBase"), Tracker("leftHandTracker"), Tracker("rightHandTracker"), Tracker("customTracker"));
			Transform Tracker(string field) => (Transform)typeof(TrackingController).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Get<TrackingController>());

			// The root menu (ParentMenu Root) switches the top-level pages, one per TopLevelMenu id; the
			// OSC page has its own tabs, the avatar parameter list on the third.
			var pages = Tabs(Get<SwitchMenu>(), TopLevelMenu.Root, Enumerable.Range(0, 12).Select(i => ((TopLevelMenu)i).ToString()).ToArray());
			Tabs(Child(pages[(int)TopLevelMenu.OSC].transform, "OscTabs").AddComponent<SwitchMenu>(), TopLevelMenu.OSC, "Settings", "Chatbox", "AvatarParameters");
			// The Help page's controller; a collapsible section of the General page, its toggle beside it.
			pages[(int)TopLevelMenu.Help].AddComponent<HelpMenuController>();
			var section = Child(pages[(int)TopLevelMenu.General].transform, "MoreSettings", typeof(Toggle)).AddComponent<ExpandToggle>();
			(section.rect, section.expandHeight, section.collapseHeight) = ((RectTransform)section.transform, 265, 55);
			// The OSC page's two-step reset of the OSC config: its button opens the confirmation (at
			// first hidden, like the done text), whose two buttons confirm and cancel.
			var reset = pages[(int)TopLevelMenu.OSC].AddComponent<ConfirmReset>();
			Set(reset, "resetFunction", Enum.Parse(typeof(ConfirmReset).GetNestedType("Reset_Function", BindingFlags.NonPublic), "OscConfig"));
			var resetButton = Labelled(reset, "ResetButton", 1)[0];
			resetButton.GetComponent<Button>().onClick.AddListener(reset.ResetBtnPressed);
			var confirm = Child(reset, "ResetConfirm");
			var choices = Labelled(confirm.transform, "Button", 2).Select(g => g.GetComponent<Button>()).ToArray();
			choices[0].onClick.AddListener(() => reset.ResetConfirm(true));
			choices[1].onClick.AddListener(() => reset.ResetConfirm(false));
			var done = Child(reset, "ResetConfirmed");
			confirm.SetActive(false);
			done.SetActive(false);
			Set(reset, "resetBtnObj", resetButton);
			Set(reset, "resetConfirmObj", confirm);
			Set(reset, "resetConfimedObj", done);

			// The OSC page's steppers: the setting each one changes and its options.
			Set(oscMenu, "getTitleFromStepper", Stepper(oscMenu, "getTitleFrom", typeof(VhOscGetTitleFrom)));
			Set(oscMenu, "updMsgWhenStepper", Stepper(oscMenu, "oscUpdMsgWhen", typeof(VhOscUpdMsgWhen)));

			// Prefabs: kept under an inactive object, so they are not live in the scene.
			var prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);
			var item = Child(prefabs.transform, "IssueResolverItem").AddComponent<IssueResolverItem>();
			item.mainButton = Labelled(item, "Button", 1)[0].GetComponent<Button>();
			Set(Get<IssueResolver>(), "itemPrefab", item.gameObject);
			// The physical pad's visualizer: blank art per pad style, an Image with its glyph Text per
			// button, and the two sticks' Images.
			var pad = Child(prefabs.transform, "PhysicalGamepadVisualizer").AddComponent<ZendaNor.InputVisualizer.PhysicalGamepadVisualizer>();
			Set(pad, "styleVisuals", Enum.GetNames(typeof(ZendaNor.PhysicalInput.GamepadStyle)).Select(n => Child(pad, n)).ToArray());
			var padButtons = Enum.GetNames(typeof(ZendaNor.PhysicalInput.GamepadButton)).Select(n => Child(pad, n, typeof(Image))).ToArray();
			Set(pad, "buttonImages", padButtons.Select(b => b.GetComponent<Image>()).ToArray());
			Set(pad, "buttonGlyphs", padButtons.Select(b => Child(b.transform, "Glyph", typeof(Text)).GetComponent<Text>()).ToArray());
			Set(pad, "stickImages", new[] { "LeftStickImage", "RightStickImage" }.Select(n => Child(pad, n, typeof(Image)).GetComponent<Image>()).ToArray());
			Set(Get<InputVisualizerChanger>(), "GamepadVisualizerPrefab", pad.gameObject);

			// The bindings page's panel for physical input mode, with its button back to virtual mode.
			var bindingsMenu = new GameObject("BindingsMenuSwitcher").AddComponent<BindingsMenuSwitcher>();
			Set(bindingsMenu, "physicalInputEnabledUI", Child(bindingsMenu, "PhysicalInputEnabledUI", typeof(PhysicalInputEnabledUI)));

			// The console's texts, which the skins colour too.
			var console = Get<ConsoleDisplay>();
			console.textDisplays = Enumerable.Range(0, 3).Select(i => Child(console, "Text" + i, typeof(Text)).GetComponent<Text>()).ToArray();
			Set(skins, "consoleTextDisplays", console.textDisplays);

			// The rebind message's Text.
			Get<InputSimulator>().KeybindConfirm = Child(Get<InputSimulator>(), "KeybindConfirm", typeof(Text));

			// The bindings page's sliders (shared with the settings, which reset and label them) and
			// toggles, each calling the input simulator.
			var sim = Get<InputSimulator>();
			foreach (var (f, shared, value, max, call) in new (string, string, float, float, UnityEngine.Events.UnityAction<float>)[] {
				("modifierValueSlider", "modifierSlider", 1, 5, sim.SetModifierValue), ("baseMouseSpeedSlider", "mouseSpeedSlider", 20, 100, sim.SetBaseMouseSpeed),
				("baseScrollSpeedSlider", "scrollSpeedSlider", 5, 20, sim.SetBaseScrollSpeed), ("scrollValueSlider", "scrollSlider", 1, 10, sim.SetScrollValue) })
			{
				var s = Child(sim, f, typeof(Slider)).GetComponent<Slider>();
				s.maxValue = max;
				s.SetValueWithoutNotify(value);
				s.onValueChanged.AddListener(call);
				Set(sim, f, s);
				Set(settings, shared, s);
			}
			foreach (var (f, call) in new (string, UnityEngine.Events.UnityAction<bool>)[] { ("leftTouchToggle", sim.SetPadTouchModeL),
				("leftTouchAltToggle", sim.SetPadTouchModeLAlt), ("rightTouchToggle", sim.SetPadTouchModeR), ("rightTouchAltToggle", sim.SetPadTouchModeRAlt),
				("doStickJitterToggle", sim.SetDoStickJitter), ("altSetSwapModeToggle", sim.SetAltSetSwapMode), ("defaultLayoutToggle", _ => sim.ChangeGamepadType(0)),
				("xboxLayoutToggle", _ => sim.ChangeGamepadType(1)), ("ds4LayoutToggle", _ => sim.ChangeGamepadType(2)) })
			{
				var t = Child(sim, f, typeof(Toggle)).GetComponent<Toggle>();
				t.onValueChanged.AddListener(call);
				Set(sim, f, t);
			}

			// The window controller's object, and the title bar's restore button with its label and icon.
			Set(Get<VH_UniWinCHelper>(), "uniWindowController", Child(Get<VH_UniWinCHelper>(), "UniWindowController", typeof(Kirurobo.UniWindowController)));
			Set(Get<TitleBarButtons>(), "restoreButton", Labelled(Get<TitleBarButtons>(), "Restore", 1)[0].GetComponent<Button>());

			// Each binding button shows its binding in a Text under it; each visualizer button has
			// its own Image, then a Text and a glyph Image under it.
			foreach (var f in new[] { "rightControllerButtons", "leftControllerButtons", "rightControllerAltButtons", "leftControllerAltButtons" })
				Set(settings, f, Labelled(settings, f, HandheldSettings.inputsPerVRCon));
			Set(visualizer, "buttonImagesL", Labelled(visualizer, "L", 16).Select(g => g.GetComponent<Image>()).ToArray());
			Set(visualizer, "buttonImagesR", Labelled(visualizer, "R", 16).Select(g => g.GetComponent<Image>()).ToArray());
			foreach (var (f, n) in new[] { ("ps4ButtonSprites", 8), ("LStickSprites", 5), ("RStickSprites", 5), ("DPadSprites", 4), ("mouseSprites", 8) })
				Set(visualizer, f, Enumerable.Range(0, n).Select(_ => new Sprite()).ToArray());

			// Six colour groups of red, green, blue and alpha sliders (0 to 100, each change recolouring,
			// starting at the shipped Default colour preset) and their number labels.
			float[] shades = { 20, 30, 70, 40, 100, 0 };
			Set(skins, "colorGameObjs", Enumerable.Range(0, 6).Select(i =>
			{
				var g = Child(skins, "Color" + i);
				for (int c = 0; c < 4; c++)
				{
					var slider = Child(g.transform, "Slider" + c, typeof(Slider)).GetComponent<Slider>();
					slider.maxValue = 100;
					slider.SetValueWithoutNotify(c == 3 ? 100 : shades[i] + (c == 2 && i < 4 ? 5 : 0));
					slider.onValueChanged.AddListener(_ => skins.ChangeSkinColor());
				}
				for (int c = 0; c < 4; c++) Child(g.transform, "Value" + c, typeof(Text));
				return g;
			}).ToArray());

			// The face-button colour mode's toggles (On Glyphs at first): each sets its mode when turned on.
			foreach (var (f, mode) in new[] { ("offToggle", 0), ("onGlyphsToggle", 1), ("behindGlyphsToggle", 2) })
			{
				var t = Child(skins, f, typeof(Toggle)).GetComponent<Toggle>();
				t.SetIsOnWithoutNotify(mode == 1);
				t.onValueChanged.AddListener(on => { if (on) skins.SetFaceColorMode(mode); });
				Set(skins, f, t);
			}
			// The skins sit on the Colors page, hidden until it is opened (after the colours' auto-load).
			skins.transform.SetParent(pages[(int)TopLevelMenu.Colors].transform, false);
			pages[(int)TopLevelMenu.Colors].SetActive(false);

			// The settings pages: each toggle of HandheldSettings calls its own setter or ChangeSetting with
			// its setting's name (the default-gamepad pair when turned on), each slider ChangeSetting; each
			// advanced slider's slider calls ValueChanged, HandheldSettings' with their setting's name. The
			// General page's toggles too start at the setting's default; sliders in the range and label
			// format below (else 0 to 1), stepping by one or a twentieth of the range.
			var defaults = new SettingsData();
			var ranges = new System.Collections.Generic.Dictionary<string, (float min, float max, bool whole, string label)>
			{
				["inputPriority"] = (0, 33554431, true, null), ["stickMultiplier"] = (0.1f, 5, false, null), ["fpsPreset"] = (1, 5, true, null),
				["vrResolutionScale"] = (0.1f, 1, false, null), ["overlayResolutionScale"] = (0.25f, 2, false, null), ["numOfTaps"] = (1, 5, true, "Default"),
				["tapTimeout"] = (0.2f, 3, false, "Seconds"), ["tapColSize"] = (0.01f, 0.3f, false, "Centimeters"), ["exitSphereSize"] = (0, 1, false, "PlusPercent"),
				["desktopWinScale"] = (0.5f, 2, false, "Percent"), ["angleStabilization"] = (0, 45, false, null), ["positionStabilization"] = (0, 1, false, "Meters"),
				["handheldScale"] = (0.1f, 5, false, null), ["handheldAngle"] = (0, 180, false, null), ["xPosOffset"] = (-1, 1, false, "Meters"),
				["yPosOffset"] = (-1, 1, false, "Meters"), ["zPosOffset"] = (-1, 1, false, "Meters"), ["hmdDistance"] = (0.1f, 5, false, "Meters"),
			};
			(float min, float max, bool whole, string label) Range(string n) => ranges.TryGetValue(n, out var r) ? r : (0, 1, false, n.StartsWith("vol") ? "Percent" : "Default");
			Slider NewSlider(Component owner, string field, string n)
			{
				var s = Child(owner, field, typeof(Slider)).GetComponent<Slider>();
				var r = Range(n);
				(s.minValue, s.maxValue, s.wholeNumbers) = (r.min, r.max, r.whole);
				if (typeof(SettingsData).GetField(n) is FieldInfo d) s.SetValueWithoutNotify(Convert.ToSingle(d.GetValue(defaults)));
				return s;
			}
			foreach (var (owner, f) in new Component[] { settings, Get<GeneralSettingsUI>() }.SelectMany(c => c.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Select(f => (c, f))))
			{
				if (f.GetValue(owner) != null) continue;
				string n = System.Text.RegularExpressions.Regex.Replace(f.Name, "(Toggle|Tgl|Slider)$", "");
				var d = typeof(SettingsData).GetField(n, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
				var set = typeof(HandheldSettings).GetMethod("Set" + char.ToUpper(n[0]) + n.Substring(1), new[] { typeof(bool) });
				if (f.FieldType == typeof(Toggle))
				{
					var t = Child(owner, f.Name, typeof(Toggle)).GetComponent<Toggle>();
					t.SetIsOnWithoutNotify(d != null ? (bool)d.GetValue(defaults) : n == "xboxController");
					if (owner == settings)
						t.onValueChanged.AddListener(set != null ? (UnityEngine.Events.UnityAction<bool>)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction<bool>), settings, set)
							: d != null ? _ => settings.ChangeSetting(d.Name) : on => { if (on) settings.ChangeSetting(n == "xboxController" ? "defaultXbox" : "defaultDs4"); });
					Set(owner, f.Name, t);
				}
				else if (f.FieldType == typeof(Slider) && d != null)
				{
					var s = NewSlider(settings, f.Name, n);
					s.onValueChanged.AddListener(_ => settings.ChangeSetting(d.Name));
					Set(settings, f.Name, s);
				}
			}
			// The input blocking follows its two toggles too, the input simulator the two reset-state toggles.
			var blocking = Get<InputBlockingController>();
			foreach (var (f, call) in new (string, UnityEngine.Events.UnityAction<bool>)[] { ("blockInputsToggle", blocking.SetDoBlockInputs),
				("dashDetectionToggle", blocking.SetDashboardDetection), ("dontResetStatesToggle", _ => sim.ToggleDoResetStates()), ("resetAllStatesToggle", _ => sim.ToggleDoResetAllStates()) })
				((Toggle)typeof(HandheldSettings).GetField(f, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(settings)).onValueChanged.AddListener(call);
			foreach (var c in UnityEngine.Object.FindObjectsByType<MonoBehaviour>(FindObjectsInactive.Include, FindObjectsSortMode.None))
				foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Where(f => f.FieldType == typeof(AdvancedSlider) && f.GetValue(c) == null))
				{
					string n = f.Name == "enterSphereSizeAS" ? "tapColSize" : System.Text.RegularExpressions.Regex.Replace(f.Name, "^_|(AS|Slider)$", "");
					var a = Child(c, f.Name).AddComponent<AdvancedSlider>();
					var s = NewSlider(a, "Slider", n);
					s.onValueChanged.AddListener(a.ValueChanged);
					Set(a, "mySlider", s);
					Set(a, "myValTxt", Child(a, "Value", typeof(Text)).GetComponent<Text>());
					Set(a, "settingName", c is HandheldSettings ? n : "");
					Set(a, "changeInterval", s.wholeNumbers ? 1 : (s.maxValue - s.minValue) / 20);
					Set(a, "displayType", Enum.Parse(typeof(AdvancedSlider).GetNestedType("DisplayType", BindingFlags.NonPublic), Range(n).label ?? "Default"));
					Set(c, f.Name, a);
				}

			// The tap spheres: TapControllers' trigger on the left hand and the other sphere on the right,
			// both at the enter size; the tap setting switches TapControllers' on and off.
			var tap = Get<TapControllers>();
			var otherSphere = Child(Tracker("rightHandTracker"), "OtherTapSphere", typeof(Collider)).GetComponent<Collider>();
			tap.transform.SetParent(Tracker("leftHandTracker"), false);
			tap.gameObject.AddComponent<Collider>().isTrigger = true;
			tap.transform.localScale = otherSphere.transform.localScale = Vector3.one * 0.085f;
			Set(tap, "otherSphere", otherSphere.transform);
			Set(settings, "tapSphereObj", tap.gameObject);

			// The screen quads: desktop (uDesktopDuplication) and window (uWindowCapture) textures
			// under each eye's screen, and the texts shown while there is no source.
			foreach (var s in new[] { "main", "top" })
			{
				foreach (var eye in new[] { "L", "R" })
				{
					var screen = Child(screens, s + "Screen" + eye);
					Set(screens, s + "Screen" + eye, screen);
					foreach (var q in new[] { "UddQuad", "UwcQuad" })
						Set(screens, s + q + eye, Child(screen.transform, s + q + eye, typeof(MeshRenderer), q == "UddQuad" ? typeof(uDesktopDuplication.Texture) : typeof(uWindowCapture.UwcWindowTexture)));
				}
				Set(screens, s + "NoSource", Child(screens, s + "NoSource", typeof(Text)));
			}
			// A custom ratio turns the Custom aspect toggle on, which selects the custom aspect mode.
			var customTgl = Child(screens, "aspectCustomTgl", typeof(Toggle)).GetComponent<Toggle>();
			customTgl.onValueChanged.AddListener(screens.ToggledAspectCustom);
			Set(screens, "aspectCustomTgl", customTgl);
		}

		// A button with its own Image and, under it, a Text and a glyph Image.
		static GameObject[] Labelled(Component owner, string name, int count) => Enumerable.Range(0, count).Select(i =>
		{
			var g = Child(owner, name + i, typeof(Image), typeof(Button));
			Child(g.transform, "Text", typeof(Text));
			Child(g.transform, "Glyph", typeof(Image));
			return g;
		}).ToArray();

		// A SwitchMenu's pages and tabs, each tab's Button opening its page.
		static GameObject[] Tabs(SwitchMenu menu, TopLevelMenu parent, params string[] names)
		{
			Set(menu, "ParentMenu", parent);
			var pages = names.Select(n => Child(menu, n)).ToArray();
			Set(menu, "menuButtons", pages);
			Set(menu, "MenuTabButtons", names.Select((n, i) =>
			{
				var tab = Child(menu, n + "Tab", typeof(Image), typeof(Button));
				tab.GetComponent<Button>().onClick.AddListener(() => menu.SetActiveMenu(i));
				return tab;
			}).ToArray());
			return pages;
		}

		static Stepper Stepper(Component owner, string setting, Type options)
		{
			var s = Child(owner, setting).AddComponent<Stepper>();
			Set(s, "settingName", setting);
			s.optionNames = Enum.GetValues(options).Cast<int>().Where(v => v >= 0).Select(v => Enum.GetName(options, v)).ToArray();
			return s;
		}

		static GameObject Child(Component parent, string name, params Type[] components)
		{
			var g = new GameObject(name);
			g.transform.SetParent(parent.transform, false);
			foreach (var t in components) g.AddComponent(t);
			return g;
		}

		static T Get<T>() where T : UnityEngine.Object => UnityEngine.Object.FindAnyObjectByType<T>();

		static Unity_Overlay Overlay(GameObject g, string key)
		{
			var o = g.AddComponent<Unity_Overlay>();
			o.overlayKey = key;
			return o;
		}

		static void Set(object target, string field, object value) =>
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}
}
