/*
 * Makes a Toggle on the same GameObject act as an expand/collapse header. Awake subscribes to the
 * toggle's changes, and Start applies its initial state once, because the listener fires only on
 * later changes. Each change swaps the plus/minus sprite, sets the rect height to expandHeight or
 * collapseHeight, and shows or hides expandContent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace VH
{
    public class ExpandToggle : MonoBehaviour
    {
        public RectTransform rect;
        public float expandHeight;
        public float collapseHeight;
        public GameObject expandContent;
        public Image toggleImage;
        public Sprite plusSprite;
        public Sprite minusSprite;

        private Toggle toggle;

        void Awake()
        {
            Initialize();
        }

        void Start()
        {
            SetIsExpanded(toggle.isOn);
        }

        void Initialize()
        {
            toggle = GetComponent<Toggle>();
            toggle.onValueChanged.AddListener(OnValueChanged);
        }

        void OnValueChanged(bool value)
        {
            SetIsExpanded(value);
        }

        void SetIsExpanded(bool value)
        {
            toggleImage.sprite = value ? minusSprite : plusSprite;
            float height = value ? expandHeight : collapseHeight;
            SetRectHeight(height);

            expandContent.SetActive(value);
        }

        void SetRectHeight(float height)
        {
            // Only the height changes; the width in sizeDelta is kept.
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
        }
    }
}
