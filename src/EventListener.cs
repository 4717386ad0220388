using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Hands the pointer and selection events of its object to the delegates assigned to it; a
/// delegate that is not assigned is skipped.
/// </summary>
public class EventListener : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, ISelectHandler, IDeselectHandler
{
    public Action<PointerEventData> onEnter;
    public Action<PointerEventData> onExit;
    // onClick is called for every button; onLeftClick and onRightClick only for their own.
    public Action<PointerEventData> onClick;
    public Action<PointerEventData> onLeftClick;
    public Action<PointerEventData> onRightClick;
    public Action<BaseEventData> onSelect;
    public Action<BaseEventData> onDeselect;

    /// <summary>
    /// The listener of go, added on first use, so each object has one listener whose delegates
    /// are replaced by later assignments.
    /// </summary>
    public static EventListener Get(GameObject go)
    {
        EventListener listener = go.GetComponent<EventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<EventListener>();
        }
        return listener;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        onEnter?.Invoke(eventData);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        onExit?.Invoke(eventData);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        onClick?.Invoke(eventData);
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            onLeftClick?.Invoke(eventData);
        }
        else if (eventData.button == PointerEventData.InputButton.Right)
        {
            onRightClick?.Invoke(eventData);
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        onSelect?.Invoke(eventData);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        onDeselect?.Invoke(eventData);
    }
}
