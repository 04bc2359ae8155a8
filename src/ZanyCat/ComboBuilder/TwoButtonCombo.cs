using System;
using UnityEngine;
using ZendaNor.PhysicalInput;

namespace ZanyCat.ComboBuilder
{
    /// <summary>
    /// Raises OnComboPressed once each time both buttons come to be held together on the
    /// physical gamepad; releasing either arms it again.
    /// </summary>
    public class TwoButtonCombo : MonoBehaviour
    {
        [SerializeField] GamepadButton firstButton = GamepadButton.Select;
        [SerializeField] GamepadButton secondButton = GamepadButton.Start;

        bool firstHeld, secondHeld;

        public event Action OnComboPressed;

        void OnEnable()
        {
            PhysicalGamepad.OnButtonChange += OnButtonChange;
        }

        void OnDisable()
        {
            PhysicalGamepad.OnButtonChange -= OnButtonChange;
        }

        void OnButtonChange(GamepadButtonData data)
        {
            bool wasHeld = firstHeld && secondHeld;
            if (data.Button == firstButton)
                firstHeld = data.IsPressed;
            else if (data.Button == secondButton)
                secondHeld = data.IsPressed;

            if (!wasHeld && firstHeld && secondHeld)
                OnComboPressed?.Invoke();
        }
    }
}
