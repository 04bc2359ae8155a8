/*
 * Gives the physical-input notice a button that switches the input mode back to virtual, wired
 * once in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VH
{
    public class PhysicalInputEnabledUI : MonoBehaviour
    {
        [SerializeField] Button switchInputModeBtn;

        void Awake()
        {
            switchInputModeBtn.onClick.AddListener(SwitchInputModeBtnPressed);
        }

        void SwitchInputModeBtnPressed()
        {
            InputModeHandler.SetActiveInputMode(InputMode.Virtual);
        }
    }
}
