/*
 * Lets a row in a vertical layout be dragged to a new slot. A drag turns the pointer's height into
 * a slot index and marks it with a placeholder from the parent's DragDropContent. The drop moves
 * the row there and reports its index through OnEndDragLayer.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static UnityEngine.RectTransform;

public class DragDrop : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    int topPadding;

    float spacing;

    float height;

    int sibling;

    public Action<int> OnEndDragLayer;

    private void Start()
    {
        topPadding = transform.parent.GetComponent<VerticalLayoutGroup>().padding.top;
        spacing = transform.parent.GetComponent<VerticalLayoutGroup>().spacing;
        height = GetComponent<RectTransform>().sizeDelta.y;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Moving to the last sibling draws the row on top, and ignoreLayout stops the layout group
        // from snapping it back while it follows the pointer.
        transform.SetSiblingIndex(transform.parent.childCount - 1);
        GetComponent<LayoutElement>().ignoreLayout = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        transform.position = new Vector3(transform.position.x, eventData.position.y, transform.position.z);

        // The result is negated because rows lie below the parent's top. For example, padding 10,
        // height 50, spacing 10 and local y -130 give -(int)(-140/60) = 2.
        sibling = -(int)((transform.localPosition.y - topPadding) / (height + spacing));

        if (sibling == transform.parent.childCount - 1)
        {
            sibling--;
        }

        transform.parent.GetComponent<DragDropContent>().SetEmpty(sibling);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        transform.parent.GetComponent<DragDropContent>().DeActiveEmpty();
        // Takes the slot computed by the last OnDrag.
        transform.SetSiblingIndex(sibling);
        GetComponent<LayoutElement>().ignoreLayout = false;

        OnEndDragLayer?.Invoke(transform.GetSiblingIndex());
    }
}
