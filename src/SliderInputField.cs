/*
 * Keeps a slider and an input field showing the same value. The slider writes whole numbers into
 * the field, and typed numbers are clamped to the slider's range before moving it. SetValue and
 * GetValue treat the slider as a 0 to 100 scale over min to max.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SliderInputField : MonoBehaviour
{
    public Text title;
    public Slider slider;
    public InputField input;
    public RectTransform defHandle;
    public float min = 0;
    public float max = 1;
    public float init;
    private float TOLERANCE = 0.00001f;
    void Start()
    {
        RegstEvent();
    }

    void RegstEvent()
    {
        slider.onValueChanged.AddListener((v) =>
        {
            input.text = v.ToString("F0");
        });

        input.onValueChanged.AddListener((v) =>
        {
            float val;
            if (float.TryParse(v, out val))
            {
                var valChanged = Mathf.Clamp(val, slider.minValue, slider.maxValue);
                if (val != valChanged)
                {
                    val = valChanged;
                    input.text = ((int)val).ToString();
                }
                slider.value = val;
            }
        });
        if (defHandle != null && defHandle.gameObject.activeInHierarchy)
        {
            // Places the default marker at init's share of the range: min 0, max 1 and init 0.25
            // put its anchors at x 0.25 over the full height.
            var pt = (init - min) / (max - min);
            defHandle.anchorMin = Vector2.right * pt;
            defHandle.anchorMax = Vector2.right * pt + Vector2.up;
        }
    }

    public void SetValue(float value)
    {
        // Converts to the percent scale, so min 0, max 1 and value 0.5 give 50. That percent is
        // used unless value already equals it within TOLERANCE.
        var valChanged = Mathf.Clamp(((value - min) / (max - min)) * 100, slider.minValue, slider.maxValue);
        
        if (Math.Abs(value - valChanged) > TOLERANCE)
        {
            value = valChanged;
        }
        slider.value = value;
        input.text = value.ToString("F0");
    }

    public float GetValue()
    {
        // Reverses the percent mapping: slider 50 with min 0 and max 1 returns 0.5.
        return (max - min) * slider.value / 100 + min;
    }
}
