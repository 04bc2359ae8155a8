// Stand-in for Nefarius.ViGEm.Client (the ViGEmBus kernel-driver virtual gamepad): pads keep the state
// they were last sent and whether they are connected, for a test or the start to read.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Nefarius.ViGEm.Client.Targets;
using Nefarius.ViGEm.Client.Targets.DualShock4;
using Nefarius.ViGEm.Client.Targets.Xbox360;

namespace Nefarius.ViGEm.Client
{
    public class ViGEmClient
    {
        // Stand-in only: true makes the constructor throw as when the bus driver is not installed.
        public static bool DriverAbsent;
        public static readonly List<object> Controllers = new List<object>();

        public ViGEmClient()
        {
            // Throws a plain Exception here, whereas the real client throws its own bus-not-found
            // exception type.
            if (DriverAbsent) { throw new Exception("ViGEmBus driver not found"); }
        }

        public IXbox360Controller CreateXbox360Controller() => Add(new Xbox360Controller());
        public IDualShock4Controller CreateDualShock4Controller() => Add(new DualShock4Controller());

        private static T Add<T>(T pad) { Controllers.Add(pad); return pad; }
    }
}

namespace Nefarius.ViGEm.Client.Targets
{
    public class PadButton
    {
        // The name of the static field that holds this button.
        public override string ToString() => GetType().GetFields(BindingFlags.Public | BindingFlags.Static).First(f => f.GetValue(null) == this).Name;
    }

    public class VirtualPad<TButton, TAxis, TSlider, TAxisValue> : IVirtualPad<TButton, TAxis, TSlider, TAxisValue>
    {
        public bool IsConnected { get; private set; }
        public readonly HashSet<TButton> ButtonsDown = new HashSet<TButton>();
        public readonly Dictionary<TAxis, TAxisValue> Axes = new Dictionary<TAxis, TAxisValue>();
        public readonly Dictionary<TSlider, byte> Sliders = new Dictionary<TSlider, byte>();

        /// <summary>
        /// Only sets the flag, while the real pad plugs a virtual device into the bus driver and
        /// throws when that fails.
        /// </summary>
        public void Connect() => IsConnected = true;
        public void Disconnect() => IsConnected = false;

        /// <summary>
        /// Only records the state for a reader to check, while the real pad can also send a report
        /// to the driver on each change.
        /// </summary>
        public void SetButtonState(TButton button, bool pressed)
        {
            if (pressed) { ButtonsDown.Add(button); } else { ButtonsDown.Remove(button); }
        }

        public void SetAxisValue(TAxis axis, TAxisValue value) => Axes[axis] = value;
        public void SetSliderValue(TSlider slider, byte value) => Sliders[slider] = value;
    }

    public interface IVirtualPad<TButton, TAxis, TSlider, TAxisValue>
    {
        void Connect();
        void Disconnect();
        void SetButtonState(TButton button, bool pressed);
        void SetAxisValue(TAxis axis, TAxisValue value);
        void SetSliderValue(TSlider slider, byte value);
    }

    public interface IXbox360Controller : IVirtualPad<Xbox360Button, Xbox360Axis, Xbox360Slider, short> { }

    public interface IDualShock4Controller : IVirtualPad<DualShock4Button, DualShock4Axis, DualShock4Slider, byte>
    {
        void SetDPadDirection(DualShock4DPadDirection direction);
    }

    public class Xbox360Controller : VirtualPad<Xbox360Button, Xbox360Axis, Xbox360Slider, short>, IXbox360Controller { }

    public class DualShock4Controller : VirtualPad<DualShock4Button, DualShock4Axis, DualShock4Slider, byte>, IDualShock4Controller
    {
        public DualShock4DPadDirection DPad { get; private set; }
        public void SetDPadDirection(DualShock4DPadDirection direction) => DPad = direction;
    }
}

namespace Nefarius.ViGEm.Client.Targets.Xbox360
{
    public class Xbox360Button : PadButton
    {
        public static readonly Xbox360Button A = new(), B = new(), X = new(), Y = new(), LeftShoulder = new(), RightShoulder = new(),
            Back = new(), Start = new(), Guide = new(), LeftThumb = new(), RightThumb = new(), Up = new(), Down = new(), Left = new(), Right = new();
    }

    public enum Xbox360Axis { LeftThumbX, LeftThumbY, RightThumbX, RightThumbY }
    public enum Xbox360Slider { LeftTrigger, RightTrigger }
}

namespace Nefarius.ViGEm.Client.Targets.DualShock4
{
    public class DualShock4Button : PadButton
    {
        public static readonly DualShock4Button Cross = new(), Circle = new(), Square = new(), Triangle = new(), ShoulderLeft = new(),
            ShoulderRight = new(), TriggerLeft = new(), TriggerRight = new(), Share = new(), Options = new(), ThumbLeft = new(), ThumbRight = new();
    }

    public class DualShock4SpecialButton : DualShock4Button
    {
        public static readonly DualShock4SpecialButton Ps = new(), Touchpad = new();
    }

    public enum DualShock4Axis { LeftThumbX, LeftThumbY, RightThumbX, RightThumbY }
    public enum DualShock4Slider { LeftTrigger, RightTrigger }
    public enum DualShock4DPadDirection { None, North, Northeast, East, Southeast, South, Southwest, West, Northwest }
}
