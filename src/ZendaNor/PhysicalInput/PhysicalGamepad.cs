using System;
using System.Linq;
using UnityEngine;

namespace ZendaNor.PhysicalInput
{
    public enum GamepadStyle
    {
        None,
        Xbox,
        PlayStation,
        Nintendo,
        Unknown
    }

    /// <summary>
    /// Buttons by their place on the pad, so South is A on Xbox, Cross on PlayStation and B on
    /// Nintendo pads.
    /// </summary>
    public enum GamepadButton
    {
        South,
        East,
        West,
        North,
        LeftShoulder,
        RightShoulder,
        LeftTrigger,
        RightTrigger,
        Select,
        Start,
        LeftStick,
        RightStick,
        Home,
        Extra
    }

    public struct GamepadButtonData
    {
        public GamepadButton Button;
        public bool IsPressed;
    }

    /// <summary>
    /// The connected pad: its style, worked out from the joystick name, and the state of its
    /// buttons as the engine's joystick buttons report them.
    /// </summary>
    public class PhysicalGamepad
    {
        public static event Action<GamepadButtonData> OnButtonChange;

        // Engine joystick button number to button. Xbox pads report ten buttons, the others also
        // report their triggers as buttons 6 and 7; PlayStation pads start with Square.
        static readonly GamepadButton[] xboxLayout =
        {
            GamepadButton.South, GamepadButton.East, GamepadButton.West, GamepadButton.North,
            GamepadButton.LeftShoulder, GamepadButton.RightShoulder, GamepadButton.Select, GamepadButton.Start,
            GamepadButton.LeftStick, GamepadButton.RightStick
        };
        static readonly GamepadButton[] nintendoLayout =
        {
            GamepadButton.South, GamepadButton.East, GamepadButton.West, GamepadButton.North,
            GamepadButton.LeftShoulder, GamepadButton.RightShoulder, GamepadButton.LeftTrigger, GamepadButton.RightTrigger,
            GamepadButton.Select, GamepadButton.Start, GamepadButton.LeftStick, GamepadButton.RightStick,
            GamepadButton.Home, GamepadButton.Extra
        };
        static readonly GamepadButton[] playStationLayout = new[] { GamepadButton.West, GamepadButton.South, GamepadButton.East, GamepadButton.North }
            .Concat(nintendoLayout.Skip(4)).ToArray();

        public string Name { get; }
        public GamepadStyle Style { get; }
        private readonly GamepadButton[] layout;
        private readonly bool[] pressed;

        public PhysicalGamepad(string name)
        {
            Name = name;
            Style = GetStyle(name.ToLowerInvariant());
            layout = Style == GamepadStyle.PlayStation ? playStationLayout : Style == GamepadStyle.Nintendo ? nintendoLayout : xboxLayout;
            pressed = new bool[layout.Length];
        }

        private static GamepadStyle GetStyle(string name)
        {
            if (name.Contains("xbox") || name.Contains("xinput"))
                return GamepadStyle.Xbox;
            // DualShock 4 and DualSense pads name themselves "Wireless Controller".
            if (name.Contains("playstation") || name.Contains("dualshock") || name.Contains("dualsense") || name.Contains("wireless controller"))
                return GamepadStyle.PlayStation;
            if (name.Contains("nintendo") || name.Contains("pro controller") || name.Contains("joy-con"))
                return GamepadStyle.Nintendo;
            return GamepadStyle.Unknown;
        }

        public void ReadButtons()
        {
            for (int i = 0; i < layout.Length; i++)
            {
                bool isPressed = Input.GetKey(KeyCode.JoystickButton0 + i);
                if (isPressed == pressed[i])
                    continue;

                pressed[i] = isPressed;
                OnButtonChange?.Invoke(new GamepadButtonData { Button = layout[i], IsPressed = isPressed });
            }
        }
    }
}
