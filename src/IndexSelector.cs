/*
 * Shows a clamped integer with plus, minus and reset controls. The Value setter clamps to
 * MinValue..MaxValue, refreshes the text and raises OnValueChanged with the clamped value.
 * SetValueWithoutNotify does the same without the event. The plus, minus and reset methods all go
 * through the setter, so they always notify.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VH
{
    public class IndexSelector : MonoBehaviour
    {
        [SerializeField] private Text _numText;

        public int DefaultValue;
        public int MinValue;
        public int MaxValue = 100;
        public int ChangeInterval;

        private int _value;

        public int Value
        {
            get { return _value; }
            set
            {
                SetValueWithoutNotify(value);
                OnValueChanged.Invoke(_value);
            }
        }

        public UnityEvent<int> OnValueChanged = new UnityEvent<int>();

        public void SetValueWithoutNotify(int value)
        {
            // With Min 0, Max 100, interval 10 and value 95, IntervalPlus gives 105, which clamps
            // to 100. A second press stays at 100 but still raises the event.
            _value = Mathf.Clamp(value, MinValue, MaxValue);
            UpdateNumText();
        }

        public void IntervalMinus()
        {
            Value -= ChangeInterval;
        }

        public void IntervalPlus()
        {
            Value += ChangeInterval;
        }

        public void ResetToDefault()
        {
            Value = DefaultValue;
        }

        void UpdateNumText()
        {
            _numText.text = _value.ToString();
        }
    }
}
