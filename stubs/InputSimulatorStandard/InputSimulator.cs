// Stand-in for GregsStack.InputSimulatorStandard (OS keyboard and mouse injection): nothing reaches the
// OS; the keys and buttons held and the total mouse movement and scroll sent are kept for a test to read.
using System.Collections.Generic;
using GregsStack.InputSimulatorStandard.Native;

namespace GregsStack.InputSimulatorStandard
{
    public class InputSimulator
    {
        public KeyboardSimulator Keyboard { get; } = new KeyboardSimulator();
        public MouseSimulator Mouse { get; } = new MouseSimulator();
    }

    public class KeyboardSimulator
    {
        /// <summary>
        /// Static, so every KeyboardSimulator instance shares one set, and keys stay in it until a
        /// KeyUp. Pressing a held key again leaves one entry, where the real simulator sends each
        /// key-down to the OS.
        /// </summary>
        public static readonly HashSet<VirtualKeyCode> KeysDown = new HashSet<VirtualKeyCode>();

        public void KeyDown(VirtualKeyCode key) => KeysDown.Add(key);
        public void KeyUp(VirtualKeyCode key) => KeysDown.Remove(key);
    }

    public class MouseSimulator
    {
        // "Left", "Right", "Middle", "X1", "X2"
        public static readonly HashSet<string> ButtonsDown = new HashSet<string>();
        /// <summary>
        /// Movement and scroll only add up in these shared totals, which nothing here resets.
        /// </summary>
        public static int MovedX, MovedY, VerticalScrolled, HorizontalScrolled;

        public void MoveMouseBy(int x, int y) { MovedX += x; MovedY += y; }
        public void VerticalScroll(int clicks) => VerticalScrolled += clicks;
        public void HorizontalScroll(int clicks) => HorizontalScrolled += clicks;
        public void LeftButtonDown() => ButtonsDown.Add("Left");
        public void LeftButtonUp() => ButtonsDown.Remove("Left");
        public void RightButtonDown() => ButtonsDown.Add("Right");
        public void RightButtonUp() => ButtonsDown.Remove("Right");
        public void MiddleButtonDown() => ButtonsDown.Add("Middle");
        public void MiddleButtonUp() => ButtonsDown.Remove("Middle");
        public void XButtonDown(int buttonId) => ButtonsDown.Add("X" + buttonId);
        public void XButtonUp(int buttonId) => ButtonsDown.Remove("X" + buttonId);
    }
}

namespace GregsStack.InputSimulatorStandard.Native
{
    // Windows virtual-key codes.
    public enum VirtualKeyCode
    {
        BACK = 0x08, TAB = 0x09, RETURN = 0x0D, PAUSE = 0x13, CAPITAL = 0x14, ESCAPE = 0x1B, NONCONVERT = 0x1D,
        SPACE = 0x20, PRIOR = 0x21, NEXT = 0x22, END = 0x23, HOME = 0x24,
        LEFT = 0x25, UP = 0x26, RIGHT = 0x27, DOWN = 0x28, PRINT = 0x2A, INSERT = 0x2D, DELETE = 0x2E,
        VK_0 = 0x30, VK_1, VK_2, VK_3, VK_4, VK_5, VK_6, VK_7, VK_8, VK_9,
        VK_A = 0x41, VK_B, VK_C, VK_D, VK_E, VK_F, VK_G, VK_H, VK_I, VK_J, VK_K, VK_L, VK_M,
        VK_N, VK_O, VK_P, VK_Q, VK_R, VK_S, VK_T, VK_U, VK_V, VK_W, VK_X, VK_Y, VK_Z,
        LWIN = 0x5B, RWIN = 0x5C, APPS = 0x5D,
        NUMPAD0 = 0x60, NUMPAD1, NUMPAD2, NUMPAD3, NUMPAD4, NUMPAD5, NUMPAD6, NUMPAD7, NUMPAD8, NUMPAD9,
        MULTIPLY = 0x6A, ADD = 0x6B, SUBTRACT = 0x6D, DECIMAL = 0x6E, DIVIDE = 0x6F,
        F1 = 0x70, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        F13, F14, F15, F16, F17, F18, F19, F20, F21, F22, F23, F24,
        NUMLOCK = 0x90, SCROLL = 0x91,
        LSHIFT = 0xA0, RSHIFT = 0xA1, LCONTROL = 0xA2, RCONTROL = 0xA3, LMENU = 0xA4, RMENU = 0xA5,
        BROWSER_BACK = 0xA6, BROWSER_FORWARD, BROWSER_REFRESH, BROWSER_STOP, BROWSER_SEARCH, BROWSER_FAVORITES, BROWSER_HOME,
        VOLUME_MUTE = 0xAD, VOLUME_DOWN, VOLUME_UP, MEDIA_NEXT_TRACK, MEDIA_PREV_TRACK, MEDIA_STOP, MEDIA_PLAY_PAUSE,
        LAUNCH_MAIL, LAUNCH_MEDIA_SELECT, LAUNCH_APP1, LAUNCH_APP2,
        OEM_1 = 0xBA, OEM_PLUS = 0xBB, OEM_COMMA = 0xBC, OEM_MINUS = 0xBD, OEM_PERIOD = 0xBE, OEM_2 = 0xBF, OEM_3 = 0xC0,
        OEM_4 = 0xDB, OEM_5 = 0xDC, OEM_6 = 0xDD, OEM_7 = 0xDE,
    }
}
