/*
 * Passes drag and scroll events from this object's EventTrigger on to a ScrollRect, so the list
 * still scrolls when the pointer is over an element whose EventTrigger takes those events first.
 * When scrollView is set, an EventTrigger must be on the same object, and these entries are
 * appended to its existing list.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PropogateDrag :MonoBehaviour
{
    public ScrollRect scrollView;

    void Start()
    {
        if (scrollView == null)
            return;
        EventTrigger trigger = GetComponent<EventTrigger>();

        EventTrigger.Entry begDrag = new EventTrigger.Entry();
        EventTrigger.Entry drag = new EventTrigger.Entry();
        EventTrigger.Entry endDrag = new EventTrigger.Entry();
        EventTrigger.Entry initDrag = new EventTrigger.Entry();
        EventTrigger.Entry scroll = new EventTrigger.Entry();

        begDrag.eventID = EventTriggerType.BeginDrag;
        begDrag.callback.AddListener((data) => { scrollView.OnBeginDrag((PointerEventData)data); });
        trigger.triggers.Add(begDrag);

        drag.eventID = EventTriggerType.Drag;
        drag.callback.AddListener((data) => { scrollView.OnDrag((PointerEventData)data); });
        trigger.triggers.Add(drag);

        endDrag.eventID = EventTriggerType.EndDrag;
        endDrag.callback.AddListener((data) => { scrollView.OnEndDrag((PointerEventData)data); });
        trigger.triggers.Add(endDrag);

        // Forwarding this lets the ScrollRect stop its current movement when a new press starts.
        initDrag.eventID = EventTriggerType.InitializePotentialDrag;
        initDrag.callback.AddListener((data) => { scrollView.OnInitializePotentialDrag((PointerEventData)data); });
        trigger.triggers.Add(initDrag);

        scroll.eventID = EventTriggerType.Scroll;
        scroll.callback.AddListener((data) => { scrollView.OnScroll((PointerEventData)data); });
        trigger.triggers.Add(scroll);
    }
}
