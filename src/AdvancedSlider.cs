using UnityEngine;
using UnityEngine.UI;

namespace VH
{
    public class AdvancedSlider : MonoBehaviour
    {
        enum DisplayType { Default, Percent, Centimeters, PlusPercent, Seconds, Hundredths, Meters }

        [SerializeField] Slider mySlider;
        [SerializeField] Text myValTxt;
        [SerializeField] string settingName;
        [SerializeField] float changeInterval;
        [SerializeField] DisplayType displayType;
        /// <summary>
        /// NaN means no default has been captured yet. The first captured value becomes the reset
        /// target.
        /// </summary>
        private float defaultValue = float.NaN;

        void Start()
        {
            CheckDefaultValue();
        }

        public Slider.SliderEvent OnValueChanged { get { return mySlider.onValueChanged; } }

        /// <summary>
        /// Runs before every set as well as in Start, so the default is the slider's scene value,
        /// taken before any later value overwrites it.
        /// </summary>
        void CheckDefaultValue()
        {
            if (!float.IsNaN(defaultValue)) return;

            defaultValue = mySlider.value;
            SetValTxt(defaultValue);
        }

        void SetValTxt(float value)
        {
            // Examples: Percent 0.25 gives "25%", Centimeters 0.053 gives "5.3cm", PlusPercent 0.1
            // gives "+10%", Seconds 1.5 gives "1.50s". N formats use the current culture's
            // separators.
            myValTxt.text = displayType switch
            {
                DisplayType.Percent => string.Format("{0:N0}%", value * 100),
                DisplayType.Centimeters => string.Format("{0:N1}cm", value * 100),
                DisplayType.PlusPercent => string.Format("+{0:N0}%", value * 100),
                DisplayType.Seconds => string.Format("{0:N2}s", value),
                DisplayType.Hundredths => string.Format("{0:N2}", value),
                DisplayType.Meters => string.Format("{0:N2}m", value),
                _ => value.ToString(),
            };
        }

        /// <summary>
        /// Sets the value of the slider to the given value, invoking the OnValueChanged event
        /// </summary>
        /// <param name="value"></param>
        public void SetSliderValue(float value)
        {
            CheckDefaultValue();
            // The Slider clamps to its min/max and raises onValueChanged only if the value
            // actually changes. The text is then updated through ValueChanged.
            mySlider.value = value;
        }

        /// <summary>
        /// Sets the value of the slider to the given value, without invoking the OnValueChanged event
        /// </summary>
        /// <param name="value"></param>
        public void SetValueWithoutNotify(float value)
        {
            CheckDefaultValue();
            mySlider.SetValueWithoutNotify(value);
            // Reads the value back because the Slider may have clamped or rounded it.
            SetValTxt(mySlider.value);
        }

        /// <summary>
        /// Returns the current value of the slider
        /// </summary>
        /// <returns></returns>
        public float GetSliderValue()
        {
            return mySlider.value;
        }

        /// <summary>
        /// This method is called from the "Slider OnValueChanged" event and updates the value text and setting value.
        /// </summary>
        /// <param name="value"></param>
        public void ValueChanged(float value)
        {
            // settingName is the key passed to HandheldSettings. It must match the name that side
            // expects.
            HandheldSettings.Instance.SliderValueChanged(settingName, value);
            SetValTxt(value); // Ensures the text updates even when changed during runtime
        }

        /// <summary>
        /// Subtracts the current change interval amount from the slider value
        /// </summary>
        public void IntervalMinus()
        {
            // Stepping past the slider's range is clamped by the Slider, so repeated presses stop
            // at the limit.
            SetSliderValue(mySlider.value - changeInterval);
        }
        /// <summary>
        /// Adds the current change interval amount to the slider value
        /// </summary>
        public void IntervalPlus()
        {
            SetSliderValue(mySlider.value + changeInterval);
        }
        /// <summary>
        /// Sets the slider to its default value (what was the value when the scene was loaded)
        /// </summary>
        public void ResetSlider()
        {
            SetSliderValue(defaultValue);
        }
    }
}
