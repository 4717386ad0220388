/*
 * Styles a Toggle's label and image from its value. On uses colorOn, a bold label and a visible
 * selectedBack; off uses colorOff, a normal label and a hidden selectedBack. While the toggle is
 * off, hovering previews the on colour and leaving restores the off colour; an on toggle ignores
 * hover.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CustomToggle : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Toggle toggle;
    public Text text;
    public Image image;
    public Color colorOn;
    public Color colorOff;
    public GameObject selectedBack;

    public Sprite highlightedSprite;
    public Sprite pressedSprite;
    public Sprite selectedSprite;
    public Sprite disabledSprite;

    public bool isTextBold = true;

    void Start()
    {
        // Overrides any inspector value, so bold styling is always on once Start has run.
        isTextBold = true;
        // Applies the current value once before listening, because the listener fires only on
        // later changes.
        OnChangeColor(toggle.isOn);
        toggle.onValueChanged.AddListener(OnChangeColor);
    }

    private void OnChangeColor(bool isOn)
    {
        if (image != null)
        {
            image.color = isOn ? colorOn : colorOff;
        }

        if (selectedBack != null)
        {
            selectedBack.SetActive(isOn);
        }

        if (text != null)
        {
            if (isTextBold)
            {
                text.fontStyle = isOn ? FontStyle.Bold : FontStyle.Normal;
            }
            text.color = isOn ? colorOn : colorOff;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!toggle.isOn)
        {
            if (image != null)
            {
                image.color = colorOn;
            }
            if (text != null)
            {
                text.color = colorOn;
            }
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!toggle.isOn)
        {
            if (image != null)
            {
                image.color = colorOff;
            }
            if (text != null)
            {
                text.color = colorOff;
            }
        }
    }
}
