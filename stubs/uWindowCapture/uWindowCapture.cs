// Stand-in for the uWindowCapture plug-in (Windows window and desktop capture): the windows the
// OS would report are added and removed by a caller (the start or a test); nothing is captured.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace uWindowCapture
{
	public enum CaptureMode { None = -1, PrintWindow, BitBlt, WindowsGraphicsCapture, Auto }

	public enum WindowTextureType { Window, Desktop }

	public class UwcWindow
	{
		public IntPtr handle;
		public string title;
		public int width, height;
		public bool isDesktop, isAltTabWindow, isBackground, isMinimized;
		public CaptureMode captureMode;

		public UwcWindow(IntPtr handle, string title, int width, int height)
		{
			this.handle = handle;
			this.title = title;
			this.width = width;
			this.height = height;
		}

		// Valid while the window is open, i.e. listed in UwcManager.
		public bool isValid => UwcManager.Find(handle) == this;

		// The title is the one the caller last set; there is no OS to ask again.
		public void RequestUpdateTitle() { }

		// No captured frame is held, so there is nothing to drop.
		public void ResetWindowTexture() { }
	}

	public static class UwcManager
	{
		public static readonly Dictionary<IntPtr, UwcWindow> windows = new Dictionary<IntPtr, UwcWindow>();
		public static readonly UnityEvent<UwcWindow> onWindowAdded = new UnityEvent<UwcWindow>();
		public static readonly UnityEvent<UwcWindow> onWindowRemoved = new UnityEvent<UwcWindow>();

		public static void AddWindow(UwcWindow window)
		{
			windows[window.handle] = window;
			onWindowAdded.Invoke(window);
		}

		public static void RemoveWindow(UwcWindow window)
		{
			if (windows.Remove(window.handle)) onWindowRemoved.Invoke(window);
		}

		public static UwcWindow Find(IntPtr handle) => windows.TryGetValue(handle, out var window) ? window : null;

		public static UwcWindow Find(string partialTitle, bool altTabOnly)
		{
			foreach (var window in windows.Values)
			{
				if ((!altTabOnly || window.isAltTabWindow) && window.title.Contains(partialTitle)) return window;
			}
			return null;
		}
	}

	public class UwcWindowTexture : MonoBehaviour
	{
		public WindowTextureType type;
		public UwcWindow window;
		public CaptureMode captureMode;
		public int captureFrameRate = 30;
		public bool drawCursor = true;
	}
}
