/*
 * Keeps the bindings menu in step with the input mode: the virtual bindings panel shows only in
 * virtual mode and the physical-input panel only in physical mode, so any other mode hides both.
 */
using UnityEngine;
using UnityEngine.Events;

namespace VH
{
    public class BindingsMenuSwitcher : MonoBehaviour
    {
        [SerializeField] GameObject virtualInputBindingsUI;
        [SerializeField] GameObject physicalInputEnabledUI;

        void Awake()
        {
            // Subscribing happens in Awake so no change is missed.
            InputModeHandler.OnInputModeChanged += OnInputModeChanged;
        }

        void OnDestroy()
        {
            // The event is static, so without unsubscribing it would keep calling into this
            // destroyed object.
            InputModeHandler.OnInputModeChanged -= OnInputModeChanged;
        }

        void Start()
        {
            // Applies the mode that was already active before this object subscribed.
            SetBindingsMenuUIMode(InputModeHandler.ActiveInputMode);
        }

        void OnInputModeChanged(InputMode mode)
        {
            SetBindingsMenuUIMode(mode);
        }

        public void SetBindingsMenuUIMode(InputMode mode)
        {
            virtualInputBindingsUI.SetActive(mode == InputMode.Virtual);
            physicalInputEnabledUI.SetActive(mode == InputMode.Physical);
        }
    }
}
