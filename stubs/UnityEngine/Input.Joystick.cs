// Stand-in for the Unity engine (UnityEngine): its joystick input. The start or a test plugs pads
// in and out and holds their buttons; the code reads them as it would read the engine's.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
        JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
        JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13
    }

    public static partial class Input
    {
        static readonly List<string> joystickNames = new List<string>();
        static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();

        // Like the engine, an unplugged pad leaves an empty name in its slot.
        public static string[] GetJoystickNames() => joystickNames.ToArray();

        public static bool GetKey(KeyCode key) => keysHeld.Contains(key);

        // Stand-in only: plugs a pad named `name` into `slot`, or unplugs it with "".
        public static void SetJoystickName(int slot, string name)
        {
            while (joystickNames.Count <= slot) joystickNames.Add("");
            joystickNames[slot] = name;
        }

        // Stand-in only: holds or releases a key.
        public static void SetKey(KeyCode key, bool held)
        {
            if (held) keysHeld.Add(key);
            else keysHeld.Remove(key);
        }
    }
}
