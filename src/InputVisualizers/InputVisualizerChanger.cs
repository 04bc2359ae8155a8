/*
 * Switches the on-screen input visualizer between the VR controller visuals and a spawned physical
 * gamepad visualizer whenever InputModeHandler reports a new input mode. Virtual mode enables the
 * VRInputVisuals object and destroys any spawned gamepad visualizer. Physical mode disables those
 * visuals and instantiates the gamepad prefab once, styled after the current physical gamepad. The
 * static VisualizerMode mirrors the last mode applied so other code can read it.
 */
using UnityEngine;
using ZendaNor.InputVisualizer;
using ZendaNor.PhysicalInput;

namespace VH.InputVisualizers
{
    public class InputVisualizerChanger : MonoBehaviour
    {
        [SerializeField] GameObject VRInputVisuals;
        [SerializeField] GameObject GamepadVisualizerPrefab;
        [SerializeField] Transform MainVisualizerParent;

        PhysicalGamepadVisualizer _gamepadVisualizer;

        /// <summary>
        /// Stays at its default (Virtual) until the first mode change event arrives, since nothing
        /// here sets it at startup.
        /// </summary>
        public static InputVisualizerMode VisualizerMode { get; private set; }

        void Awake()
        {
            // Subscribing in Awake and unsubscribing in OnDestroy keeps the static event from
            // calling into a destroyed component.
            InputModeHandler.OnInputModeChanged += OnInputModeChanged;
        }

        void OnDestroy()
        {
            InputModeHandler.OnInputModeChanged -= OnInputModeChanged;
        }

        void OnInputModeChanged(InputMode mode)
        {
            switch (mode)
            {
                case InputMode.Virtual:
                    SetInputVisualizerMode(InputVisualizerMode.Virtual, 0);
                    break;
                case InputMode.Physical:
                    SetInputVisualizerMode(InputVisualizerMode.PhysicalGamepad, 0);
                    break;
            }
        }

        void SetInputVisualizerMode(InputVisualizerMode mode, GamepadStyle style = GamepadStyle.Unknown)
        {
            VisualizerMode = mode;
            VRInputVisuals.SetActive(mode == InputVisualizerMode.Virtual);
            if (mode == InputVisualizerMode.PhysicalGamepad)
            {
                SpawnPhysicalGamepadVisualizer();
            }
            else
            {
                KillPhysicalGamepadVisualizer();
            }
        }

        void SpawnPhysicalGamepadVisualizer()
        {
            // This guard keeps repeated Physical events from stacking several visualizers under
            // MainVisualizerParent.
            if (_gamepadVisualizer != null)
            {
                return;
            }
            var obj = Instantiate(GamepadVisualizerPrefab, MainVisualizerParent);
            _gamepadVisualizer = obj.GetComponent<PhysicalGamepadVisualizer>();
            var style = PhysicalInputManager.CurrentGamepad.Style;
            DebugUtilities.Log($"Current gamepad style: {style}");
            _gamepadVisualizer.SetGamepadStyle(style);
        }

        void KillPhysicalGamepadVisualizer()
        {
            if (_gamepadVisualizer == null)
            {
                return;
            }
            // Destroy takes effect at frame end; the field is cleared now, so a spawn later in
            // the same frame makes a new visualizer.
            Destroy(_gamepadVisualizer.gameObject);
            _gamepadVisualizer = null;
        }
    }
}
