// Stand-in for UniWindowController (Kirurobo): the desktop window's size and position in pixels,
// kept as they are set; no OS window is moved. The window starts at the screen's size.
using UnityEngine;

namespace Kirurobo
{
	public class UniWindowController : MonoBehaviour
	{
		public Vector2 windowSize = new Vector2(Screen.currentResolution.width, Screen.currentResolution.height), windowPosition;
	}
}
