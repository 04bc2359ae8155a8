// Stand-in for the uDesktopDuplication plug-in (Windows desktop duplication of monitors): the
// monitors are set by a caller (the start or a test), the first one being the primary; nothing is
// captured.
using System.Collections.Generic;
using UnityEngine;

namespace uDesktopDuplication
{
	public class Monitor
	{
		public string name;
		public int width, height;

		public Monitor(string name, int width, int height)
		{
			this.name = name;
			this.width = width;
			this.height = height;
		}
	}

	public class Manager : MonoBehaviour
	{
		public static Manager instance { get; private set; }
		public static readonly List<Monitor> monitors = new List<Monitor>();
		public static Monitor primary => monitors.Count > 0 ? monitors[0] : null;
		public int reinitializeCount;

		void Awake() => instance = this;

		public void Reinitialize() => reinitializeCount++;
	}

	public class Texture : MonoBehaviour
	{
		public Monitor monitor;
	}
}
