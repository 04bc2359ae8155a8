/*
 * Exercises the screens manager end to end: choosing monitors and windows as capture sources for
 * the main and top screens, saving and restoring that choice across runs, and shaping the quads
 * from aspect ratio, fit, fill and side-by-side 3D. Each test runs in isolation, starts the scene,
 * steps the engine so frame updates apply, and reads the manager's private fields through Get.
 * Windows are added to UwcManager by the Window helper, and the picker list is driven through the
 * manager's own entry callbacks.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using uWindowCapture;
using Xunit;
using static VH.Tests.TestUtil;

namespace VH.Tests
{
	public class ScreensTests
	{
		/// <summary>
		/// Looked up again on every access, so after a second scene start it returns that run's
		/// manager rather than an earlier one.
		/// </summary>
		static ScreensManager Mgr => UnityEngine.Object.FindAnyObjectByType<ScreensManager>();

		/// <summary>
		/// Registers the window with UwcManager so the picker list and capture can see it. The
		/// flags decide whether it passes the list filters; the defaults (alt-tab, not background,
		/// not desktop) pass them when the title is not empty.
		/// </summary>
		static UwcWindow Window(int handle, string title, bool altTab = true, bool background = false, bool desktop = false)
		{
			var w = new UwcWindow((IntPtr)handle, title, 1280, 720) { isAltTabWindow = altTab, isBackground = background, isDesktop = desktop };
			UwcManager.AddWindow(w);
			return w;
		}

		static UwcWindowList List => Get<UwcWindowList>(Mgr, "uwcWindowList");

		/// <summary>
		/// Single throws if no entry or more than one entry has this title; the step lets the pick
		/// reach the quads before the caller asserts.
		/// </summary>
		static void Pick(string title)
		{
			// Picks the entry through the list's own callback, as a click on it would.
			List.entries.Single(e => e.title == title).pick();
			Engine.Step();
		}

		static T Quad<T>(string quad) => Get<GameObject>(Mgr, quad).GetComponent<T>();

		static string NoSource(string screen) => Get<GameObject>(Mgr, screen + "NoSource").GetComponent<Text>().text;

		[Fact]
		public void PickMonitorsAndFilteredWindowsSetCaptureAndRecaptureAClosedWindowByTitle()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Step();
				var screens = Mgr;
				Assert.Equal("DISPLAY1", Quad<uDesktopDuplication.Texture>("mainUddQuadL").monitor.name);

				uDesktopDuplication.Manager.monitors.Add(new uDesktopDuplication.Monitor("DISPLAY2", 2560, 1440));
				Window(50, "DISPLAY2", desktop: true);
				screens.SetEditingScreen((int)Screens.Top);
				screens.ToggledScreenEnabled(true);
				Assert.Equal(new[] { "DISPLAY1", "DISPLAY2" }, List.entries.Select(e => e.title));
				Pick("DISPLAY1");
				Assert.Null(Quad<uDesktopDuplication.Texture>("topUddQuadL").monitor);
				Pick("DISPLAY2");
				Assert.Equal("DISPLAY2", Quad<uDesktopDuplication.Texture>("topUddQuadL").monitor.name);

				var game = Window(1, "Game");
				Window(2, "");
				Window(3, "Tool", altTab: false);
				Window(4, "Tray", background: true);
				screens.ToggledSourceWindow(true);
				// Of the four added windows only "Game" passes by default: the untitled,
				// non-alt-tab and background windows stay hidden until each matching setting below
				// is turned on.
				Assert.Equal(new[] { "Game" }, List.entries.Select(e => e.title));
				HandheldSettings.Instance.SetShowNoTitleWin(true);
				HandheldSettings.Instance.SetShowNonAltTabWin(true);
				HandheldSettings.Instance.SetShowBackgroundWin(true);
				Assert.Equal(new[] { "Game", "", "Tool", "Tray" }, List.entries.Select(e => e.title));
				Pick("Game");
				var top = Quad<UwcWindowTexture>("topUwcQuadL");
				Assert.Same(game, top.window);
				Assert.True(top.gameObject.activeSelf);

				screens.ApiBitBltPressed();
				screens.SetCaptureFps(30f);
				// Capture mode and frame rate are applied straight to the top window texture.
				Assert.Equal(CaptureMode.BitBlt, top.captureMode);
				Assert.Equal(30, top.captureFrameRate);
				HandheldManager.Instance.ToggleHandheld();
				screens.ToggledShowCursor(false);
				Engine.Advance(1.1f);
				// The cursor setting reaches the texture only after the handheld is shown and a
				// little over a second has passed.
				Assert.False(top.drawCursor);

				UwcManager.RemoveWindow(game);
				Engine.Advance(2);
				// Two seconds after the window closes, the top quad hides and the no-source text
				// names the title it is waiting for.
				Assert.Equal("Searching for \"Game\"...", NoSource("top"));
				Assert.False(top.gameObject.activeSelf);
				var back = Window(9, "Game");
				Engine.Advance(1);
				// The new window has another handle but the same title, so it is reattached by
				// title within a second.
				Assert.Same(back, top.window);
				Assert.True(top.gameObject.activeSelf);

				screens.ToggledScreenEnabled(false);
				Assert.False(Get<Unity_Overlay>(screens, "topOverlay").gameObject.activeSelf);
				screens.SetEditingScreen((int)Screens.Main);
				screens.ToggledScreenEnabled(false);
				// With the main screen disabled, neither its desktop quad nor its window quad
				// stays active in the hierarchy.
				Assert.False(Get<GameObject>(screens, "mainUddQuadL").activeInHierarchy || Get<GameObject>(screens, "mainUwcQuadR").activeInHierarchy);
			});
		}

		[Fact]
		public void ScreensAutoSaveIsLoadedOnTheNextStartAndResetRestoresDefaults()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Step();
				Window(1, "Game");
				var screens = Mgr;
				screens.SetEditingScreen((int)Screens.Top);
				screens.ToggledSourceWindow(true);
				screens.SetWindowByName("Game");
				screens.ApiWinGfxPressed();
				screens.SetCaptureFps(30f);
				// Quitting writes the auto save that the second run, which keeps the save folder,
				// loads.
				Application.Quit();
			});
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				// Handle 7 differs from the saved run's handle 1, so the window is found again by
				// its title.
				Window(7, "Game");
				Engine.Advance(1.5f);
				var top = Quad<UwcWindowTexture>("topUwcQuadL");
				Assert.Equal((IntPtr)7, top.window.handle);
				Assert.Equal(CaptureMode.WindowsGraphicsCapture, top.captureMode);
				Assert.Equal(30, top.captureFrameRate);
				Assert.Equal("DISPLAY1", Quad<uDesktopDuplication.Texture>("mainUddQuadL").monitor.name);
				// The main screen still has its monitor, so its no-source text stays empty.
				Assert.Equal("", NoSource("main"));

				Mgr.ResetScreensBtnPressed();
				// The reset runs only after confirmation; it clears the window, restores 60 fps
				// and rewrites the save without the old title.
				Mgr.ConfirmScreensReset(true);
				Assert.Null(top.window);
				Assert.Equal(60, top.captureFrameRate);
				Assert.False(File.ReadAllText(SavePath.Path + "ScreensData/ScreensAutoSave.opo").Contains("Game"));
			}, keepSaveFolder: true);
		}

		[Fact]
		public void AspectRatioDisplayModeAnd3DReachQuadsMaterialsAndOverlay()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Step(2);
				var screens = Mgr;
				var quad = Get<GameObject>(screens, "mainUddQuadL").transform;
				Material left = quad.GetComponent<MeshRenderer>().material, right = Get<GameObject>(screens, "mainUddQuadR").GetComponent<MeshRenderer>().material;
				var overlay = Get<Unity_Overlay>(screens, "mainOverlay");
				var auto = Get<Text>(screens, "autoRatioTxt");
				// Checks the quad's local width and height to three decimals.
				Action<float, float> scale = (x, y) => { Assert.Equal(x, quad.localScale.x, 3); Assert.Equal(y, quad.localScale.y, 3); };
				Assert.Equal("16:9 (1920x1080)", auto.text);
				// The 1920x1080 monitor gives the auto label 16:9 and a 16 by 9 quad.
				scale(16, 9);

				screens.SetScreenRatio("4:3");
				// A fixed 4:3 ratio keeps the height at 9, so the width is 9 × 4 / 3 = 12.
				scale(12, 9);
				var monitor = quad.GetComponent<uDesktopDuplication.Texture>().monitor;
				monitor.width = 2560;
				Engine.Step();
				// 2560x1080 reduces by 40 to 64:27, but the fixed 4:3 ratio keeps the quad at 12
				// by 9.
				Assert.Equal("64:27 (2560x1080)", auto.text);
				scale(12, 9);
				screens.ToggledDisplayFit(true);
				// Fit keeps the 12 width and fits the height to the image: 12 × 27 / 64 = 5.0625.
				scale(12, 5.0625f);
				screens.ToggledDisplayFill(true);
				scale(12, 9);
				// Fill keeps the 12 by 9 quad and crops the image: (12/9) / (64/27) = 0.5625 of
				// the width shows, centred at (1 − 0.5625) / 2 = 0.21875.
				Assert.Equal(new Vector2(0.5625f, 1), left.mainTextureScale);
				Assert.Equal(new Vector2(0.21875f, 0), left.mainTextureOffset);

				screens.ToggledMode3DSBS(true);
				Assert.True(overlay.sideBySide);
				Assert.Equal(-10.4f, quad.position.x, 3);
				// Side-by-side halves each eye's share to 0.28125; the right eye starts at 0.5 +
				// 0.109375 = 0.609375 and the left at 0.109375.
				Assert.Equal(new Vector2(0.28125f, 1), right.mainTextureScale);
				Assert.Equal(new Vector2(0.609375f, 0), right.mainTextureOffset);
				Assert.Equal(new Vector2(0.109375f, 0), left.mainTextureOffset);
				screens.ToggledSwapEyes(true);
				Assert.False(overlay.sideBySide);
				Assert.True(overlay.sideBySideFlipped);

				screens.ToggledAspectAuto(true);
				// Auto aspect follows the monitor again: 9 × 64 / 27 ≈ 21.333.
				scale(21.333f, 9);
				Assert.Equal(16, quad.lossyScale.x, 3);
				screens.SetScreenRatio("0:9");
				screens.ChangeRatioWBy(99);
				// A zero width and a change of 99 end with the width label at 4, while auto aspect
				// keeps the quad at the monitor's ratio.
				Assert.Equal("4", Get<Text>(screens, "ratioWNumLbl").text);
				scale(21.333f, 9);
			});
		}
	}
}
