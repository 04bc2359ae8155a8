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

			// The tracked-device handler, and the stabilizer that follows the tracker.
			var handler = new GameObject("Handler").AddComponent<Unity_SteamVR_Handler>();
			Set(settings, "Handler", handler.gameObject);
			Set(Get<TrackingController>(), "handler", handler);
			Set(Get<TrackingController>(), "stabilizer", new GameObject("Stabilizer").AddComponent<XRTransformStabilizer>().transform);

			// The root menu (ParentMenu Root) switches the top-level pages, one per TopLevelMenu id.
			var menu = Get<SwitchMenu>();
			Set(menu, "ParentMenu", TopLevelMenu.Root);
			Set(menu, "menuButtons", Enumerable.Range(0, 12).Select(i => Child(menu, ((TopLevelMenu)i).ToString())).ToArray());

			// The OSC page's steppers: the setting each one changes and its options.
			Set(oscMenu, "getTitleFromStepper", Stepper(oscMenu, "oscGetTitleFrom", typeof(VhOscGetTitleFrom)));
			Set(oscMenu, "updMsgWhenStepper", Stepper(oscMenu, "oscUpdMsgWhen", typeof(VhOscUpdMsgWhen)));

			// Prefabs: kept under an inactive object, so they are not live in the scene.
			var prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);
			var item = Child(prefabs.transform, "IssueResolverItem").AddComponent<IssueResolverItem>();
			item.mainButton = Labelled(item, "Button", 1)[0].GetComponent<Button>();
			Set(Get<IssueResolver>(), "itemPrefab", item.gameObject);
			Set(Get<InputVisualizerChanger>(), "GamepadVisualizerPrefab", Child(prefabs.transform, "PhysicalGamepadVisualizer", typeof(ZendaNor.InputVisualizer.PhysicalGamepadVisualizer)));

			// The console's texts, which the skins colour too.
			var console = Get<ConsoleDisplay>();
			console.textDisplays = Enumerable.Range(0, 3).Select(i => Child(console, "Text" + i, typeof(Text)).GetComponent<Text>()).ToArray();
			Set(skins, "consoleTextDisplays", console.textDisplays);

			// The rebind message's Text.
			Get<InputSimulator>().KeybindConfirm = Child(Get<InputSimulator>(), "KeybindConfirm", typeof(Text));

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

			// Six colour groups of red, green, blue and alpha sliders (0 to 100, each change recolouring)
			// and their number labels.
			Set(skins, "colorGameObjs", Enumerable.Range(0, 6).Select(i =>
			{
				var g = Child(skins, "Color" + i);
				for (int c = 0; c < 4; c++)
				{
					var slider = Child(g.transform, "Slider" + c, typeof(Slider)).GetComponent<Slider>();
					slider.maxValue = 100;
					slider.onValueChanged.AddListener(_ => skins.ChangeSkinColor());
				}
				for (int c = 0; c < 4; c++) Child(g.transform, "Value" + c, typeof(Text));
				return g;
			}).ToArray());

			// The screen quads: desktop (uDesktopDuplication) and window (uWindowCapture) textures
			// for each eye, and the texts shown while there is no source.
			foreach (var s in new[] { "main", "top" })
			{
				foreach (var q in new[] { "UddQuadL", "UddQuadR", "UwcQuadL", "UwcQuadR" })
					Set(screens, s + q, Child(screens, s + q, typeof(MeshRenderer), q.StartsWith("Udd") ? typeof(uDesktopDuplication.Texture) : typeof(uWindowCapture.UwcWindowTexture)));
				Set(screens, s + "NoSource", Child(screens, s + "NoSource", typeof(Text)));
			}
		}

		// A button with its own Image and, under it, a Text and a glyph Image.
		static GameObject[] Labelled(Component owner, string name, int count) => Enumerable.Range(0, count).Select(i =>
		{
			var g = Child(owner, name + i, typeof(Image), typeof(Button));
			Child(g.transform, "Text", typeof(Text));
			Child(g.transform, "Glyph", typeof(Image));
			return g;
		}).ToArray();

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
