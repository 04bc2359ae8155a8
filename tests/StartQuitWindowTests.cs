/*
 * Covers the program's start and quit paths and its desktop window: startup errors shown in a
 * message box, the title bar buttons, the auto-minimize timer, the tray icon, and the cleanup that
 * quitting performs. Message boxes are closed by a Windows Forms timer while start is blocked on
 * them, and the window state is read back through user32 calls. Private fields, such as the tray
 * singleton and its icon, are read through Get or reflection, and OSC output is caught on a
 * loopback UDP socket. It ends by checking that log lines reach the console, the log file and the
 * in-world console display.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Nefarius.ViGEm.Client;
using Nefarius.ViGEm.Client.Targets;
using Nefarius.ViGEm.Client.Targets.Xbox360;
using UnityEngine;
using Valve.VR;
using Xunit;
using Button = UnityEngine.UI.Button;
using Toggle = UnityEngine.UI.Toggle;
using Application = UnityEngine.Application;
using static VH.Tests.TestUtil;

namespace VH.Tests
{
	public class StartQuitWindowTests
	{
		// The program's window, as the user32 stand-in keeps it.
		[DllImport("user32.dll")] static extern IntPtr GetActiveWindow();
		/// <summary>
		/// True when the window is minimized.
		/// </summary>
		[DllImport("user32.dll")] static extern bool IsIconic(IntPtr hwnd);
		/// <summary>
		/// False once the window is hidden, as when it goes to the tray.
		/// </summary>
		[DllImport("user32.dll")] static extern bool IsWindowVisible(IntPtr hwnd);

		// Runs start, pressing OK on the message box it shows; gives the box's title and text and
		// whether the program had quit while the box was up.
		static (string title, string text, bool quitBefore) CloseBoxDuring(Action start)
		{
			(string, string, bool) seen = default;
			// A Windows Forms timer ticks through the thread's message loop, and the modal box
			// runs that loop while start waits on it, so the tick can find the box and close it.
			var timer = new Timer { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				// Matches the box by its form type name and only once it is visible.
				var box = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
				if (box == null) return;
				timer.Stop();
				// Quit state is read before OK is pressed, so the test can tell whether quitting
				// came before or after the user closed the box.
				seen = (box.Text, Get<string>(box, "msgbox_text"), Engine.QuitRequested);
				Get<System.Windows.Forms.Button[]>(box, "buttons")[0].PerformClick();
			};
			timer.Start();
			start();
			// If no box ever appears, seen stays default, with null title and text and false quit
			// flag.
			timer.Dispose();
			return seen;
		}

		[Fact]
		public void NoVrAnotherInstanceOrUnwritableSaveShowsTheMessageThenQuits()
		{
			Isolated.Run(() =>
			{
				var (title, text, quitBefore) = CloseBoxDuring(() => Host.Scene.Start(vr: false));
				Assert.Equal("[VH] No VR?", title);
				Assert.StartsWith("Could not initialize OpenVR!", text);
				Assert.EndsWith("Click \"OK\" or close this window to exit.", text);
				// The quit request comes only after the box is closed.
				Assert.False(quitBefore);
				Assert.True(Engine.QuitRequested);
			});
			Isolated.Run(() =>
			{
				var (title, text, _) = CloseBoxDuring(() =>
				{
					VRRuntime.Start();
					// Registering the settings overlay key before the scene loads makes another
					// instance appear to be running.
					VRRuntime.RegisterOverlay("virtual_handheld_settings");
					Engine.LoadScene(Host.Scene.Build);
				});
				Assert.Equal("[VH] There in an imposter among us", title);
				Assert.StartsWith("Error: An instance of VH is already running!", text);
				Assert.True(Engine.QuitRequested);
			});
			Isolated.Run(() =>
			{
				// The settings file's place is taken by a folder, so it can't be written.
				Directory.CreateDirectory(SavePath.Path + "HandheldSettings.o3o");
				// Start fails once the scene steps and tries to save, and the message names the
				// blocked file.
				var (title, text, quitBefore) = CloseBoxDuring(() => { Host.Scene.Start(); Engine.Step(); });
				Assert.Equal("[VH] The Rat Stole My Documents!", title);
				Assert.StartsWith("File access error: Could not access VH save data!", text);
				Assert.True(text.Contains("HandheldSettings.o3o"), text);
				Assert.False(quitBefore);
				Assert.True(Engine.QuitRequested);
			});
		}

		[Fact]
		public void TitleBarMinimizesClosesRestoresTogglesScalesAndOpensHelp()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Step();
				Input.SetMouseButtonDown(0, true);
				Engine.Step();
				IntPtr window = GetActiveWindow();
				var bar = TitleBarButtons.Instance;
				var rig = Get<GameObject>(SettingsUIController.Instance, "settingsUIRig");
				var uniWin = UnityEngine.Object.FindAnyObjectByType<Kirurobo.UniWindowController>(FindObjectsInactive.Include);

				Get<Button>(bar, "helpButton").onClick.Invoke();
				// Help switches the settings UI to the Help menu.
				Assert.Equal(TopLevelMenu.Help, SwitchMenu.SelectedTopMenu);

				Get<Button>(bar, "minimizeButton").onClick.Invoke();
				Assert.True(IsIconic(window));
				Assert.False(rig.activeSelf);
				// Minimizing also deactivates the settings rig and the window controller's object.
				Assert.False(uniWin.gameObject.activeSelf);
				// The settings UI shows while the dashboard shows the settings overlay.
				VRRuntime.DashboardOverlay = "virtual_handheld_settings";
				Engine.Step();
				Assert.True(rig.activeSelf);
				VRRuntime.DashboardOverlay = null;
				Engine.Step();
				Assert.False(rig.activeSelf);

				var restore = Get<Button>(bar, "restoreButton");
				Assert.True(restore.gameObject.activeSelf);
				Assert.False(restore.interactable);
				Engine.Advance(1);
				// The restore button shows at once but becomes clickable only after a second.
				Assert.True(restore.interactable);
				restore.onClick.Invoke();
				Assert.False(IsIconic(window));
				Assert.True(rig.activeSelf && uniWin.gameObject.activeSelf);
				Assert.False(restore.gameObject.activeSelf);

				// Close hides to the tray by default, else opens the Quit page; toggle follows it too.
				Get<Button>(bar, "closeButton").onClick.Invoke();
				Assert.False(IsWindowVisible(window));
				VH_System.ToggleMinimized();
				Assert.True(IsWindowVisible(window));
				Get<Toggle>(GeneralSettingsUI.Instance, "minimizeToTrayTgl").isOn = false;
				Get<Button>(bar, "closeButton").onClick.Invoke();
				Assert.Equal(TopLevelMenu.Quit, SwitchMenu.SelectedTopMenu);
				// With tray hiding off, close opens the Quit page and leaves the window shown.
				Assert.True(IsWindowVisible(window) && !VH_System.IsWindowMinimized);
				VH_System.ToggleMinimized();
				Assert.True(IsIconic(window));
				VH_System.ToggleMinimized();

				// Window scale: the size from 1000x600, the edge at y + height kept (the screen's 1080 at first).
				Assert.Equal((new Vector2(1000, 600), 480f), (uniWin.windowSize, uniWin.windowPosition.y));
				float edge = uniWin.windowPosition.y + uniWin.windowSize.y;
				Get<AdvancedSlider>(GeneralSettingsUI.Instance, "desktopWinScaleAS").SetSliderValue(1.5f);
				GeneralSettingsUI.Instance.ApplyWinScalePressed();
				Assert.Equal(new Vector2(1500, 900), uniWin.windowSize);
				// Starting at 1000 by 600 with y 480, the bottom edge is 480 + 600 = 1080; at
				// scale 1.5 the size is 1500 by 900, so y moves to 180 and the edge stays at 1080.
				Assert.Equal(edge, uniWin.windowPosition.y + uniWin.windowSize.y);
				Application.Quit();
			});
		}

		[Fact]
		public void AutoMinimizeCountdownHidesTheWindowToTheTray()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Step();
				Engine.Advance(4.5f);
				Assert.False(VH_System.IsWindowMinimized);
				Engine.Advance(1);
				// The countdown has not finished at 4.5 seconds but has by 5.5 seconds; then the
				// window is hidden and the settings rig turned off.
				Assert.True(VH_System.IsWindowMinimized);
				Assert.False(IsWindowVisible(GetActiveWindow()));
				Assert.False(Get<GameObject>(SettingsUIController.Instance, "settingsUIRig").activeSelf);
				Application.Quit();
			});
		}

		[Fact]
		public void TrayIconDoubleClickRestoresAndItsQuitItemQuits()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Step();
				// The tray singleton and its icon are private, so they are read by reflection.
				var icon = Get<NotifyIcon>(Get<WinSystemTray>(typeof(WinSystemTray), "_instance"), "notifyIcon1");
				Assert.True(icon.Visible);
				VH_System.PressedCloseButton();
				Assert.False(IsWindowVisible(GetActiveWindow()));
				// OnDoubleClick is protected on NotifyIcon, so reflection raises the double-click
				// as the shell would.
				typeof(NotifyIcon).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(icon, new object[] { EventArgs.Empty });
				Assert.True(IsWindowVisible(GetActiveWindow()));
				Assert.False(VH_System.IsWindowMinimized);
				// The tray menu's Quit item requests quitting.
				icon.ContextMenu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Quit").PerformClick();
				Assert.True(Engine.QuitRequested);
			});
		}

		[Fact]
		public void QuitRestoresSteamVrSettingsDestroysOverlaysDisconnectsPadAndSendsHandheldOff()
		{
			Isolated.Run(() =>
			{
				// Port 0 lets the system pick a free loopback port, which is then used as the OSC
				// send port.
				using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
				Host.Scene.Start();
				Engine.Step();
				var error = EVRSettingsError.None;
				OpenVR.Settings.SetFloat("steamvr", "supersampleScale", 1.4f, ref error);
				PerformanceManager.Instance.SetDoVrResolutionScaling(true);
				VhOscManager.OscConfig.SendPort = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
				VhOscManager.OscMenuUI.OscEnabledToggled(true);
				VhOscManager.OscMenuUI.EnableChatboxToggled(true);
				VhOscManager.OscMenuUI.EnableParamToggled(true);
				HandheldManager.Instance.ToggleHandheld();
				UnityEngine.Object.FindAnyObjectByType<InputSimulator>(FindObjectsInactive.Include).ToggleGamepad();
				Engine.Advance(2);
				// While the handheld is shown, resolution scaling has lowered the supersample
				// scale to 0.5.
				Assert.Equal(0.5f, OpenVR.Settings.GetFloat("steamvr", "supersampleScale", ref error));
				var pad = (VirtualPad<Xbox360Button, Xbox360Axis, Xbox360Slider, short>)ViGEmClient.Controllers.Single();
				Assert.True(pad.IsConnected);
				var icon = Get<NotifyIcon>(Get<WinSystemTray>(typeof(WinSystemTray), "_instance"), "notifyIcon1");
				IPEndPoint from = null;
				while (udp.Available > 0) udp.Receive(ref from);

				VH_Shutdown.QuitApplication();
				var sent = new List<string>();
				while (udp.Available > 0) sent.Add(Encoding.UTF8.GetString(udp.Receive(ref from)).Replace("\0", ""));
				Assert.True(Engine.QuitRequested);
				Assert.Equal(1.4f, OpenVR.Settings.GetFloat("steamvr", "supersampleScale", ref error));
				Assert.False(OpenVR.Settings.GetBool("steamvr", "supersampleManualOverride", ref error));
				ulong handle = 0;
				Assert.Equal(EVROverlayError.UnknownOverlay, OpenVR.Overlay.FindOverlay("virtual_handheld_settings", ref handle));
				Assert.Equal(EVROverlayError.UnknownOverlay, OpenVR.Overlay.FindOverlay("virtual_handheld_main", ref handle));
				Assert.False(pad.IsConnected);
				// The handheld parameter is sent as false (type tag F), and a chatbox input is
				// sent too.
				Assert.True(sent.Contains("/avatar/parameters/VH/Handheld_On,F") && sent.Contains("/chatbox/input,sT"), string.Join(" | ", sent));
				// Quitting also hides the tray icon.
				Assert.False(icon.Visible);
			});
		}

		[Fact]
		public void LogGoesToConsoleAndFreshConsoleLogAndTheDisplayShowsTheLast32()
		{
			Isolated.Run(() =>
			{
				Directory.CreateDirectory(SavePath.Path);
				// A line from an earlier run, used to check that the log file is started fresh.
				File.WriteAllText(SavePath.Path + "console.log", "a line of the last run\n");
				var console = new StringWriter();
				Console.SetOut(console);
				const string prefix = "<color=#61d3e3>[V</color><color=#ffa200>H]</color> ";
				var logged = new List<string>();
				// Keeps only prefixed log messages, without the prefix, in the order they were
				// logged.
				Application.logMessageReceived += (m, s, t) => { if (m.StartsWith(prefix)) logged.Add(m.Substring(prefix.Length)); };
				Host.Scene.Start();
				Engine.Step();
				for (int i = 0; i < 40; i++) DebugUtilities.Log("line " + i);

				string output = console.ToString();
				Assert.True(output.Contains(prefix + "Finished initializing main handheld settings!\n") && output.Contains(prefix + "line 39\n"));
				var fresh = logged.Skip(logged.IndexOf("Deleted old log file!"));
				// The log file holds exactly the lines from "Deleted old log file!" on, so the
				// earlier run's line is gone.
				Assert.Equal(string.Concat(fresh.Select(l => l + "\n")), File.ReadAllText(SavePath.Path + "console.log"));

				var texts = UnityEngine.Object.FindAnyObjectByType<ConsoleDisplay>().textDisplays;
				// Every text display shows the same text.
				Assert.All(texts, t => Assert.Equal(texts[0].text, t.text));
				var shown = texts[0].text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
				Assert.Equal(32, shown.Length);
				Assert.EndsWith(prefix + "line 8", shown[0]);
				Assert.EndsWith(prefix + "line 39", shown[31]);
				Application.Quit();
			});
		}
	}
}
