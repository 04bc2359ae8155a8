/*
 * One row of the resolver list. Awake routes clicks of its button to OnMainButtonPressed, which
 * the resolver subscribes to, and SetButtonText copies a ButtonText's label and color onto the
 * button's child Text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace VH
{
    public class IssueResolverItem : MonoBehaviour
    {
        public Image issueIcon;
        public Text messageText;
        public Button mainButton;

        private void Awake()
        {
            mainButton.onClick.AddListener(PressedMainButton);
        }

        public event Action OnMainButtonPressed;
        public void PressedMainButton() => OnMainButtonPressed?.Invoke();

        public void SetButtonText(ButtonText issueButton)
        {
            Text buttonText = mainButton.GetComponentInChildren<Text>(true);
            buttonText.text = issueButton.text;
            buttonText.color = issueButton.textColor;
        }
    }
}
