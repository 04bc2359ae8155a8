/*
 * Starts the program once in an isolated run and checks what a first launch does: it writes the
 * settings and OSC files, fills the welcome text, plays the loaded clip and starts an
 * auto-minimize countdown that a mouse click removes.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace VH.Tests
{
	public class StartTests
	{
		[Fact]
		public void StartCreatesSettingsFillsIntroPlaysSoundLoadsOscAndAClickCancelsAutoMinimize()
		{
			Isolated.Run(() =>
			{
				Host.Scene.Start();
				Engine.Step();

				Assert.True(File.Exists(SavePath.Path + "HandheldSettings.o3o"));
				Assert.StartsWith("Double tap your controllers together", WelcomeMenuUI.Instance.GetComponentInChildren<Text>(true).text);
				var audio = SoundManager.Instance.GetComponent<AudioSource>();
				Assert.Equal("appLoadedClip", audio.clip.name);
				Assert.Equal(0.8f * 0.8f, audio.volume, 4);
				Assert.NotNull(VhOscManager.OscSettings);
				Assert.True(File.Exists(SavePath.Path + "OSC/OscSettings.ouo"));

				var countdown = Array.Find(SettingsUIController.Instance.GetComponentsInChildren<Text>(true), t => t.name == "autoMinCountdownTxt");
				Engine.Advance(1.5f);
				Assert.Equal("Auto minimize in 4...", countdown.text);
				Input.SetMouseButtonDown(0, true);
				Engine.Step();
				// A destroyed Unity object converts to false, so the click has removed the
				// countdown text, and five more seconds pass without the window being minimized.
				Assert.False(countdown);
				Engine.Advance(5);
				Assert.False(VH_System.IsWindowMinimized);
				Application.Quit();
			});
		}
	}
}
