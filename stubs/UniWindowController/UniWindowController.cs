// Stand-in for UniWindowController (Kirurobo): the desktop window's size and position in pixels,
// kept as they are set; no OS window is moved.
using UnityEngine;

namespace Kirurobo
{
	public class UniWindowController : MonoBehaviour
	{
		public Vector2 windowSize, windowPosition;
	}
}
