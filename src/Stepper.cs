/*
 * Cycles a colored label through optionNames and sends each chosen index to
 * VhOscMenuUI.ChangeIntSetting under settingName. Every change goes through SetOptionId, which
 * rejects out-of-range ids. The arrow buttons are enabled only while a neighbouring index exists,
 * so the selection never wraps around.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VH
{
    public class Stepper : MonoBehaviour
    {
        [SerializeField] string settingName;
        [SerializeField] Text optionText;
        [SerializeField] Button backArrowBtn, nextArrowBtn;

        public string[] optionNames;
        public string[] colorCodes;

        private int selectedOptionId;
        private VhOscMenuUI oscMenuUI;

        public int SelectedOptionId { get => selectedOptionId; }
        VhOscMenuUI OscMenuUI {
            get
            {
                if (oscMenuUI == null)
                    oscMenuUI = FindAnyObjectByType<VhOscMenuUI>(FindObjectsInactive.Include);
                return oscMenuUI;
            }
        }

        /// <summary>
        /// Shows option 0, the field's starting value, without calling ChangeIntSetting, so nothing
        /// is sent at startup. If optionNames is empty, the range check logs and the text is left
        /// as is.
        /// </summary>
        void Awake()
        {
            UpdateOptionText();
            SetArrowsBtnsInteractable();
        }

        public void SetOptionId(int id)
        {
            if (!ValidateOptionId(id)) return;
            selectedOptionId = id;
            UpdateOptionText();
            SetArrowsBtnsInteractable();
            OscMenuUI.ChangeIntSetting(settingName, id);
        }

        public void ChangeOptionIdBy(int amount)
        {
            // For example, at index 0 an amount of -1 asks for -1, which is logged and rejected,
            // and nothing changes.
            SetOptionId(selectedOptionId + amount);
        }

        void UpdateOptionText()
        {
            if (!ValidateOptionId(selectedOptionId)) return;

            string option = optionNames[selectedOptionId];
            string color = GetColorCode(selectedOptionId);
            optionText.text = "<color=" + color + ">" + option + "</color>";
        }

        string GetColorCode(int id)
        {
            // colorCodes may be shorter than optionNames; options without a code fall back to
            // white.
            if (id < 0 || id >= colorCodes.Length) return "#FFFFFF";

            string colorCode = colorCodes[id];
            // Only seven-character codes such as "#FF8800" are used. A short form like "#F80" or a
            // code with alpha falls back to white.
            if (colorCode.Length != 7) return "#FFFFFF";

            return colorCode;
        }

        bool ValidateOptionId(int id, bool silent = false)
        {
            if (id < 0 || id >= optionNames.Length)
            {
                if (!silent) DebugUtilities.Log(string.Format("Option id '{0}' is outside the valid range!", id));
                return false;
            }
            return true;
        }

        void SetArrowsBtnsInteractable()
        {
            // Uses the silent check so the probes do not log. With three options at index 2, back
            // is enabled because 1 is valid, and next is disabled because 3 is not.
            backArrowBtn.interactable = ValidateOptionId(selectedOptionId - 1, true);
            nextArrowBtn.interactable = ValidateOptionId(selectedOptionId + 1, true);
        }
    }
}
