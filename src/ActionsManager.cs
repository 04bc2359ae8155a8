/*
 * Polls the SteamVR action set each frame and turns the release of the toggle and settings actions
 * into toggling the handheld or opening the settings dashboard. Initialize must run before Update
 * or any activation call, because those methods use the actions set that only Initialize assigns.
 * The set's activation priority follows the handheld state. HandheldToggled records that state,
 * and ActivateInputActions then uses the handheld settings priority while it is on and 0 while it
 * is off. SetInputActionTgl switches the per-frame polling and the set's activation on or off
 * together.
 */
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;

namespace VH
{
    public class ActionsManager : MonoBehaviour
    {
        /// <summary>
        /// Minimum gap in seconds between two action-driven toggles. For example, releases at 5.00s
        /// and 5.15s are 0.15 apart, so only the first one toggles.
        /// </summary>
        private const float tglCoolDown = 0.2f;
        private static ActionsManager instance_;

        [SerializeField] HandheldSettings handheldSettings;
        [SerializeField] Toggle handheldTgl;

        private SteamVR_Input_ActionSet_actions actions;
        private readonly SteamVR_Input_Sources inputSource = SteamVR_Input_Sources.Any;
        private bool doInputActions = true;
        private float lastToggleTime;
        private bool handheldIsOn;

        /// <summary>
        /// Resolves lazily and caches the first active ActionsManager found. It returns null if the
        /// scene has none, and the lookup then repeats on the next access.
        /// </summary>
        public static ActionsManager Instance => CreateInstance();
        public static ActionsManager CreateInstance()
        {
            if (instance_ != null) return instance_;
            ActionsManager existingInstance = FindAnyObjectByType<ActionsManager>();
            if (existingInstance)
            {
                instance_ = existingInstance;
                return existingInstance;
            }
            return instance_;
        }

        public void Initialize()
        {
            actions = SteamVR_Actions.actions;
            ActivateInputActions();
            DebugUtilities.Log("Actions Manager initialized");
        }

        private void Update()
        {
            if (!doInputActions) return;
            UpdateInputActions();
        }

        private void UpdateInputActions()
        {
            // GetStateUp is true on the frame the action is released. The cooldown uses unscaled
            // real time, so it is unaffected by Time.timeScale.
            if (actions.toggle_handheld.GetStateUp(inputSource) && Time.realtimeSinceStartup - lastToggleTime > tglCoolDown)
            {
                ToggleHandheldAction();
            }

            if (actions.handheld_settings.GetStateUp(inputSource))
            {
                OpenHandheldSettings();
            }
        }

        private void ToggleHandheldAction()
        {
            DebugUtilities.Log("Toggling handheld via input action...");
            lastToggleTime = Time.realtimeSinceStartup;
            HandheldManager.Instance.ToggleHandheld();
        }

        private void OpenHandheldSettings()
        {
            DebugUtilities.Log("Opening handheld settings...");
            OpenVR.Overlay.ShowDashboard("virtual_handheld_settings");
        }

        public void HandheldToggled(bool isOn)
        {
            handheldIsOn = isOn;

            // Before Initialize, or while the set is inactive, only the state is stored. The next
            // ActivateInputActions call picks up the stored state.
            if (actions == null || !actions.IsActive()) return;
            ActivateInputActions();
        }

        public void ActivateInputActions()
        {
            ActivateInputActions(handheldIsOn ? handheldSettings.GetPriority() : 0);
        }
        public void ActivateInputActions(int priority)
        {
            // Deactivating first and then activating re-applies the set with the given priority,
            // which is how it switches between the settings priority and 0.
            actions.Deactivate(inputSource);
            actions.Activate(inputSource, priority);
        }

        public void DeactivateInputActions()
        {
            actions.Deactivate(inputSource);
        }

        public void SetInputActionTgl(bool isOn)
        {
            doInputActions = isOn;
            if (isOn) ActivateInputActions();
            else DeactivateInputActions();
        }
    }
}
