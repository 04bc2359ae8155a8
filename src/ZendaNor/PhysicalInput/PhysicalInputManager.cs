using System;
using UnityEngine;

namespace ZendaNor.PhysicalInput
{
    /// <summary>
    /// Follows the first joystick the engine reports: a pad coming or being swapped raises
    /// OnGamepadChanged with the pad that is there; when the last one goes, CurrentGamepad becomes
    /// null. Each frame the current pad's buttons are read.
    /// </summary>
    public class PhysicalInputManager : MonoBehaviour
    {
        public static PhysicalGamepad CurrentGamepad { get; private set; }
        public static event Action<PhysicalGamepad> OnGamepadChanged;

        private void Update()
        {
            // Unplugged pads stay in the engine's list as empty names.
            string name = Array.Find(Input.GetJoystickNames(), n => !string.IsNullOrEmpty(n));
            if (name != CurrentGamepad?.Name)
            {
                CurrentGamepad = name == null ? null : new PhysicalGamepad(name);
                VH.DebugUtilities.Log(name == null ? "Physical gamepad disconnected" : $"Physical gamepad connected: {name} ({CurrentGamepad.Style})");
                if (CurrentGamepad != null) OnGamepadChanged?.Invoke(CurrentGamepad);
            }

            CurrentGamepad?.ReadButtons();
        }
    }
}
