/*
 * Runs a two-step reset. Pressing reset hides the button and shows a confirmation panel whose
 * buttons stay disabled for one second. Confirming then runs the configured reset, and cancelling
 * restores the reset button. Only OscConfig does any work: it resets the OSC config file and shows
 * the confirmed panel. None behaves like cancel.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace VH
{
    public class ConfirmReset : MonoBehaviour
    {
        private enum Reset_Function { None, OscConfig }

        [SerializeField] Reset_Function resetFunction;
        [SerializeField] GameObject resetBtnObj, resetConfirmObj, resetConfimedObj;

        public void ResetBtnPressed()
        {
            resetBtnObj.SetActive(false);

            // Passing true also collects buttons under inactive objects, so the buttons are found
            // before the panel is shown.
            Button[] buttons = resetConfirmObj.GetComponentsInChildren<Button>(true);
            foreach (Button btn in buttons) btn.interactable = false;
            resetConfirmObj.SetActive(true);

            StartCoroutine(DelayBtnInteraction(buttons));
        }

        IEnumerator DelayBtnInteraction(Button[] buttons)
        {
            // WaitForSeconds uses scaled time, so a Time.timeScale of 0 would keep the buttons
            // disabled.
            yield return new WaitForSeconds(1f);
            foreach (Button btn in buttons) btn.interactable = true;
        }

        public void ResetConfirm(bool reset)
        {
            if (reset)
            {
                PerformResetFunction();
                return;
            }

            ResetReturn();
        }

        void PerformResetFunction()
        {
            if (resetFunction == Reset_Function.OscConfig)
            {
                VhOscConfigHandler.ResetConfigFile();
                resetConfirmObj.SetActive(false);
                resetConfimedObj.SetActive(true);
                return;
            }

            ResetReturn();
        }

        void ResetReturn()
        {
            resetConfirmObj.SetActive(false);
            resetBtnObj.SetActive(true);
        }
    }
}
