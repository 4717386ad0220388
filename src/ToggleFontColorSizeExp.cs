/*
 * Switches a label's color and font size, and the rect's size, between selected and disabled
 * values by toggle state. This runs once at Start and then on each change. Bold or normal weight
 * is set only on changes, so the label keeps its authored style until the first change.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleFontColorSizeExp : MonoBehaviour
{
    public RectTransform rect;
    public Toggle toggle;
    public Text label;
    public Color selectedColor;
    public Color disabledColor;
    public int selFontSize;
    public int disableFontSize;
    public Vector2 selRectSize;
    public Vector2 disableRectSize;
    // Use this for initialization
    void Start()
    {
        label.color = toggle.isOn ? selectedColor : disabledColor;
        label.fontSize = toggle.isOn ? selFontSize : disableFontSize;
        rect.sizeDelta = toggle.isOn ? selRectSize : disableRectSize;

        toggle.onValueChanged.AddListener((isOn) =>
        {
            label.color = isOn ? selectedColor : disabledColor;
            label.fontSize = isOn ? selFontSize : disableFontSize;
            rect.sizeDelta = isOn ? selRectSize : disableRectSize;
            label.fontStyle = isOn ? FontStyle.Bold : FontStyle.Normal;
        });
    }
}
