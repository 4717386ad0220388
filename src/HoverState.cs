/*
 * Swaps an Image between a normal and a hover colour as the pointer enters and leaves this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HoverState : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Image image;
    public Color normalColor;
    public Color hoverColor;

    public void OnPointerEnter(PointerEventData eventData)
    {
        image.color = hoverColor;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        image.color = normalColor;
    }
}
