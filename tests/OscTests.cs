/*
 * Tests OSC output end to end over loopback UDP. Listen binds a UdpClient to a free local port and
 * writes osc_config.txt so the app sends there. Each test then starts the scene in its own domain,
 * and Read decodes raw packets into "address tags args" strings for comparison. Chatbox tests
 * check message text and timing against Time.realtimeSinceStartup. The avatar test checks one
 * message per change plus a periodic resend of all values.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using uWindowCapture;
using Xunit;
using static VH.Tests.TestUtil;

namespace VH.Tests
{
	public class OscTests
	{
		static string ConfigPath => SavePath.Path + "OSC/osc_config.txt";
		/// <summary>
		/// The header comes from the handler's private static oscCat and is put before the JSON, so
		/// DefaultConfig must match the file text exactly.
		/// </summary>
		static string Header => Get<string>(typeof(VhOscConfigHandler), "oscCat");
		static string DefaultConfig => Header + JsonUtility.ToJson(new VhOscConfigData(), true);
		static VhOscMenuUI Menu => VhOscManager.OscMenuUI;
		static string Status => Get<Text>(Menu, "oscDebugInfoText").text;

		[DllImport("user32")] static extern int SetForegroundWindow(IntPtr hwnd);

		// A listener on an ephemeral local port, and an osc_config.txt holding only SendPort (its
		// port) and the given JSON fields.
		static UdpClient Listen(string json = "")
		{
			// Port 0 lets the OS choose a free port, and the 300 ms timeout keeps Read from
			// blocking when nothing arrives.
			var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)) { Client = { ReceiveTimeout = 300 } };
			Directory.CreateDirectory(SavePath.Path + "OSC");
			// json must begin with a comma, as it is appended after the SendPort field.
			File.WriteAllText(ConfigPath, Header + "{\"SendPort\": " + Port(udp) + json + "}");
			return udp;
		}

		static int Port(UdpClient udp) => ((IPEndPoint)udp.Client.LocalEndPoint).Port;

		// The next message as "address tags args", or null when none comes within the timeout.
		static string Read(UdpClient udp)
		{
			IPEndPoint from = null;
			byte[] b;
			try { b = udp.Receive(ref from); } catch (SocketException) { return null; }
			int i = 0;
			// OSC strings end with a null and are padded to a multiple of 4 bytes, and (e + 4) &
			// ~3 steps past that padding. For a 2-byte address, e = 2 and the next field starts at
			// 6 & ~3 = 4.
			string Str() { int e = Array.IndexOf(b, (byte)0, i); string s = Encoding.UTF8.GetString(b, i, e - i); i = (e + 4) & ~3; return s; }
			string r = Str(), tags = Str();
			r += " " + tags;
			// The tag string's leading comma is skipped. Only s and i take bytes here, i as a
			// big-endian 32-bit integer; T and F appear only in the tags.
			foreach (char t in tags.Substring(1))
				if (t == 's') r += " " + Str();
				else if (t == 'i') { r += " " + (b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]); i += 4; }
			return r;
		}

		// Steps frames until a message is waiting (at most 5 s), then reads it.
		static string Await(UdpClient udp)
		{
			// Stops at the first waiting datagram or after 5 s, after which Read returns null on
			// timeout.
			for (float end = Time.realtimeSinceStartup + 5; udp.Available == 0 && Time.realtimeSinceStartup < end;) Engine.Step();
			return Read(udp);
		}

		/// <summary>
		/// Sorting makes the comparison independent of the order in which messages arrive.
		/// </summary>
		static string[] Read(UdpClient udp, int count) => Enumerable.Range(0, count).Select(_ => Read(udp)).OrderBy(m => m).ToArray();

		const string Chatbox = "/chatbox/input ,sT ", Default = Chatbox + "🎮 Playing on Virtual Handheld", Hide = Chatbox;

		// Starts with OSC and the chatbox on and the handheld shown, after the user's first seconds.
		static void ShowChatbox()
		{
			Host.Scene.Start();
			Engine.Advance(2);
			Menu.OscEnabledToggled(true);
			Menu.EnableChatboxToggled(true);
			HandheldManager.Instance.ToggleHandheld();
		}

		[Fact]
		public void ConfigIsCreatedReadCompletedAndResetSettingsKeptAndOscOnOffShowsItsStatus()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Step();
				Assert.Equal(DefaultConfig, File.ReadAllText(ConfigPath));
				Assert.StartsWith("OSC Status: <color=#808080>Disabled</color>\nSend IP Address: 127.0.0.1\nSend Port: 9000", Status);

				VhOscManager.OscConfig.SendIpAddress = "";
				Menu.OscEnabledToggled(true);
				Assert.StartsWith("OSC Status: <color=#FF0000>IP Error</color>", Status);
				Menu.OscEnabledToggled(false);
				// Turning OSC off passes through a shutting-down state, with the toggle locked,
				// which has ended by 1.25 s.
				Assert.StartsWith("OSC Status: <color=#FFFF00>Shutting Down...</color>", Status);
				var toggle = Get<Toggle>(Menu, "oscEnabledToggle");
				Assert.False(toggle.interactable);
				Engine.Advance(1.25f);
				Assert.StartsWith("OSC Status: <color=#808080>Disabled</color>", Status);
				Assert.True(toggle.interactable);

				VhOscManager.OscConfig.SendIpAddress = "127.0.0.1";
				VhOscManager.OscConfig.SendPort = -1;
				Menu.OscEnabledToggled(true);
				Assert.StartsWith("OSC Status: <color=#FF0000>Port Error</color>", Status);
			});
			Isolated.Run(() =>
			{
				// The file holds only SendPort and the loop time, and start rewrites it with every
				// other field at its default, as the comparison with a new VhOscConfigData shows.
				using var udp = Listen(", \"ChatboxLoopTime\": 1.2");
				Host.Scene.Start();
				Engine.Step();
				var read = new VhOscConfigData { SendPort = Port(udp), ChatboxLoopTime = 1.2f };
				Assert.Equal(Header + JsonUtility.ToJson(read, true), File.ReadAllText(ConfigPath));
				// OSC is on again from OscSettings.ouo; the loop time at the limit shows red.
				Assert.StartsWith($"OSC Status: <color=#00FF00>Active</color>\nSend IP Address: 127.0.0.1\nSend Port: {Port(udp)}\nChatbox Loop Time: <color=#FF0000>1.2 seconds", Status);
				VhOscConfigHandler.ResetConfigFile();
				Assert.Equal(DefaultConfig, File.ReadAllText(ConfigPath));
			}, keepSaveFolder: true);
			Isolated.Run(() =>
			{
				// A config with a JSON error is left as the user wrote it.
				string broken = Header + "{\"SendPort\": 9001,";
				File.WriteAllText(ConfigPath, broken);
				Host.Scene.Start();
				Engine.Step();
				Assert.Equal(broken, File.ReadAllText(ConfigPath));
			}, keepSaveFolder: true);
		}

		[Fact]
		public void ChatboxSendsItsTextEveryLoopTimeAndHidesWhenTheHandheldGoesOff()
		{
			Isolated.Run(() =>
			{
				using var udp = Listen();
				ShowChatbox();
				float shown = Time.realtimeSinceStartup;
				// The first message goes out when the handheld is shown, and the next comes about
				// 1.5 s later, the loop time the range brackets.
				Assert.Equal(Default, Read(udp));
				Assert.Equal(Default, Await(udp));
				Assert.InRange(Time.realtimeSinceStartup - shown, 1.5f, 1.52f);
				Engine.Advance(0.5f);
				HandheldManager.Instance.ToggleHandheld();
				// Hiding waits for the next loop slot: it arrives 3 s after the first message, not
				// at the 2 s mark when the handheld went off, and nothing follows it.
				Assert.Equal(Hide, Await(udp));
				Assert.InRange(Time.realtimeSinceStartup - shown, 3f, 3.02f);
				Engine.Advance(2);
				Assert.Null(Read(udp));
			});
		}

		[Fact]
		public void ChatboxTakesTheWindowTitleFromMainTopOrForegroundWindow()
		{
			Isolated.Run(() =>
			{
				using var udp = Listen();
				ShowChatbox();
				Read(udp);
				var screens = Find<ScreensManager>();
				var list = Get<UwcWindowList>(screens, "uwcWindowList");
				// Three windows are registered. The first two become the Main and Top screen
				// sources and the third is brought to the foreground, so each title source yields
				// a different name.
				UwcManager.AddWindow(new UwcWindow((IntPtr)1, "Game", 1280, 720) { isAltTabWindow = true });
				UwcManager.AddWindow(new UwcWindow((IntPtr)2, "Emulator ✨", 1280, 720) { isAltTabWindow = true });
				UwcManager.AddWindow(new UwcWindow((IntPtr)3, "Browser", 1280, 720) { isAltTabWindow = true });
				foreach (var (screen, title) in new[] { (Screens.Main, "Game"), (Screens.Top, "Emulator ✨") })
				{
					screens.SetEditingScreen((int)screen);
					screens.ToggledSourceWindow(true);
					list.entries.Single(e => e.title == title).pick();
					Engine.Step();
				}
				SetForegroundWindow((IntPtr)3);
				Menu.PlayingWinTitleToggled(true);
				var stepper = Get<Stepper>(Menu, "getTitleFromStepper");
				foreach (var (from, title) in new[] { (VhOscGetTitleFrom.MainScreen, "Game"), (VhOscGetTitleFrom.TopScreen, "Emulator ✨"), (VhOscGetTitleFrom.ForegroundWindow, "Browser") })
				{
					stepper.SetOptionId((int)from);
					Menu.ApplyChatboxSettings();
					Assert.Equal(Chatbox + $"🎮 Playing \"{title}\" on Virtual Handheld", Await(udp));
				}
				// The chatbox shown again takes the title from where the settings say at once.
				Menu.EnableChatboxToggled(false);
				Assert.Equal(Hide, Await(udp));
				Menu.EnableChatboxToggled(true);
				Assert.Equal(Chatbox + "🎮 Playing \"Browser\" on Virtual Handheld", Await(udp));
				SetForegroundWindow((IntPtr)0x10010); // back to the program's own window
			});
		}

		[Fact]
		public void ChatboxHidesWhenChatboxOrOscGoesOffAndALoopTimeOf1_2IsRefused()
		{
			Isolated.Run(() =>
			{
				using var udp = Listen();
				ShowChatbox();
				Assert.Equal(Default, Read(udp));
				Engine.Advance(0.3f);
				Menu.EnableChatboxToggled(false);
				Assert.Equal(Hide, Await(udp));
				Menu.EnableChatboxToggled(true);
				Assert.Equal(Default, Await(udp));
				float sent = Time.realtimeSinceStartup;
				Engine.Advance(0.3f);
				Menu.OscEnabledToggled(false);
				// Turning OSC off also sends the hide, 1.2 to 1.55 s after the last message rather
				// than at once.
				Assert.Equal(Hide, Await(udp));
				Assert.InRange(Time.realtimeSinceStartup - sent, 1.2f, 1.55f);

				Engine.Advance(1);
				// With the loop time at 1.2 s, the value the status shows in red, turning OSC on
				// again sends nothing for 3 s.
				VhOscManager.OscConfig.ChatboxLoopTime = 1.2f;
				Menu.OscEnabledToggled(true);
				Engine.Advance(3);
				Assert.Null(Read(udp));
			});
		}

		[Fact]
		public void AvatarParametersGoOutOnEachChangeAndEveryLoopTimeAndTheIndicatorFollows()
		{
			Isolated.Run(() =>
			{
				// The chat app starts after the first values went out to nobody.
				int port;
				// The VH_Screens_Top field written here is the parameter later listed as disabled.
				// The listener is closed at once, but the config keeps its port for the receiver
				// bound below.
				using (var gone = Listen(", \"VH_Screens_Top\": \"\"")) port = Port(gone);
				Host.Scene.Start();
				Engine.Advance(2);
				Menu.OscEnabledToggled(true);
				var indicator = Get<GameObject>(OverlayIndicators.Instance, "avatarIndicator");
				Assert.False(indicator.activeSelf);
				Menu.EnableParamToggled(true);
				Assert.True(indicator.activeSelf);
				// The OSC page's third tab lists the parameters, the one with an empty name disabled.
				SettingsUIController.SetRootMenu(TopLevelMenu.OSC);
				var tabs = Get<System.Collections.Generic.Dictionary<TopLevelMenu, SwitchMenu>>(typeof(SwitchMenu), "instances_")[TopLevelMenu.OSC];
				Get<GameObject[]>(tabs, "MenuTabButtons")[2].GetComponent<Button>().onClick.Invoke();
				Assert.True(Get<Text>(Menu, "aviParamNameText").text.Contains("1 parameter is disabled"));
				Engine.Step();
				float refreshed = Time.realtimeSinceStartup;
				// Sending to the freed port leaves no "Failed to send" line in console.log.
				Assert.Null(File.ReadAllLines(SavePath.Path + "console.log").FirstOrDefault(l => l.Contains("Failed to send")));
				using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port)) { Client = { ReceiveTimeout = 300 } };

				const string P = "/avatar/parameters/VH/";
				HandheldManager.Instance.ToggleHandheld();
				Assert.Equal(P + "Handheld_On ,T", Read(udp));
				HandheldSettings.Instance.ChangeSelectedProfile(3);
				Assert.Equal(P + "Bindings_Profile ,i 3", Read(udp));
				Find<InputSimulator>().ToggleDS4Controller();
				Assert.Equal(P + "Gamepad_Type ,i 2", Read(udp));
				var screens = Find<ScreensManager>();
				screens.SetEditingScreen((int)Screens.Top);
				// Turning the Top screen on sends nothing, as that parameter is disabled, so only
				// the Main change arrives.
				screens.ToggledScreenEnabled(true);
				screens.SetEditingScreen((int)Screens.Main);
				screens.ToggledScreenEnabled(false);
				Assert.Equal(P + "Screens_Main ,F", Read(udp));
				Find<SkinsController>().SelectedProfilePlus();
				Assert.Equal(P + "Color_Profile ,i 1", Read(udp));
				Get<Toggle>(Find<TrackingSettingsUI>(), "_trackHeadLookToggle").isOn = true;
				Assert.Equal(P + "Tracker_Mode ,i 3", Read(udp));

				// The periodic resend comes 3 s after the refresh and repeats every value,
				// Handheld_On first and the other five in any order.
				Assert.Equal(P + "Handheld_On ,T", Await(udp));
				Assert.InRange(Time.realtimeSinceStartup - refreshed, 3f, 3.02f);
				Assert.Equal(new[] { "Bindings_Profile ,i 3", "Color_Profile ,i 1", "Gamepad_Type ,i 2", "Screens_Main ,F", "Tracker_Mode ,i 3" }.Select(m => P + m), Read(udp, 5));

				// Turned off in the frame the next refresh is due, nothing more goes out.
				for (float due = Time.realtimeSinceStartup + 3; Time.realtimeSinceStartup + Engine.FrameTime < due;) Engine.Step();
				Menu.EnableParamToggled(false);
				Assert.False(indicator.activeSelf);
				HandheldManager.Instance.ToggleHandheld();
				Engine.Advance(3.5f);
				Assert.Null(Read(udp));
			});
		}
	}
}
