/*
 * Subscribes in Awake to a two-button combo and toggles the handheld when the combo is pressed.
 * The toggle runs only while the input mode is Physical and the selectStartTogglesHandheld setting
 * is on.
 */
using UnityEngine;
using ZanyCat.ComboBuilder;

namespace VH
{
    public class VHComboActionsManager : MonoBehaviour
    {
        [SerializeField] TwoButtonCombo toggleHandheldCombo;


        void Awake()
        {
            toggleHandheldCombo.OnComboPressed += OnToggleHandheldCombo;
        }

        void OnToggleHandheldCombo()
        {
            if (InputModeHandler.ActiveInputMode != InputMode.Physical) return;
            if (!HandheldSettings.Settings.selectStartTogglesHandheld) return;

            HandheldManager.Instance.ToggleHandheld();
        }
    }
}
