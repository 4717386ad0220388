/*
 * Lets a UI element be dragged with the pointer while staying inside the screen. OnPointerDown
 * records the pointer's offset from the element and computes clamp limits. OnDrag then moves the
 * element to pointer minus offset, clamped to those limits, and raises OnDraging.
 * ModifyDragPosition is a standalone static variant that applies the same clamp to a world point.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 拖拽脚本:拖拽系统Image等UI， 使其不出屏幕范围
/// [拖拽/拖动时激发的事件将计算出来的光标位置赋值给被拖拽的长方形:实现同步]
/// </summary>
public class DragUI : MonoBehaviour, IDragHandler, IPointerDownHandler
{
	public RectTransform eventRect;
	Vector2 offsetPos;
	public Action OnDraging;
	float minWidth, maxWidth, minHeight, maxHeight;
	/// <summary>
	/// Converts a RectTransform to a screen rect with a top-left origin. y is flipped against
	/// Screen.height, and the pivot share of the size is subtracted so that x,y is the corner.
	/// </summary>
	static Rect RectTransformToScreenSpace(RectTransform transform)
	{
		Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
		Vector3 position = transform.position;
		Rect rect = new Rect(position.x, Screen.height - position.y, size.x, size.y);
		rect.x -= (transform.pivot.x * size.x);
		rect.y -= ((1.0f - transform.pivot.y) * size.y);
		return rect;
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (eventRect)//limit range
		{
			// Subtracting the offset recorded on pointer down keeps the grab point under the
			// pointer, instead of snapping the element's position to it.
			Vector2 p = eventData.position - offsetPos;
			rangeX = Mathf.Clamp(p.x, minWidth, maxWidth);
			rangeY = Mathf.Clamp(p.y, minHeight, maxHeight);
			eventRect.position = new Vector2(rangeX, rangeY);
		}
		else
		{
			transform.position = eventData.position - offsetPos;
		}
		if (OnDraging != null)
		{
			OnDraging.Invoke();
		}
	}
	float rangeX;
	float rangeY;
	public void OnPointerDown(PointerEventData eventData)
	{
		if (!eventRect) //fist set event rect
		{
			eventRect = GetComponent<RectTransform>();
		}
		if (eventRect)
		{
			offsetPos = eventData.position - (Vector2)eventRect.position;
		}
		else
		{
			offsetPos = eventData.position - (Vector2)transform.position;
		}
		//cache vars
		Vector3 lossyScale = Vector3.one;
		// These limits keep the whole rect on screen for its pivot: width 200 with pivot 0.5 on a
		// 1920-wide screen allows x from 100 to 1820. Scale is fixed at one, so a scaled element
		// is clamped by its unscaled size.
		minWidth = eventRect.rect.width * eventRect.pivot.x * lossyScale.x;
		maxWidth = Screen.width - eventRect.rect.width * (1f - eventRect.pivot.x) * lossyScale.x;
		minHeight = eventRect.rect.height * eventRect.pivot.y * lossyScale.y;
		maxHeight = Screen.height - eventRect.rect.height * (1f - eventRect.pivot.y) * lossyScale.y;
	}

	public static void ModifyDragPosition(RectTransform rt, PointerEventData e)
	{
		Vector3 worldP;
		// The element moves only when the pointer maps onto the rect's plane and the mouse is
		// inside the screen. The position is set first and then clamped with the same pivot rule.
		if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, e.position, e.pressEventCamera, out worldP))
		{
			if (Input.mousePosition.x >= 0f && Input.mousePosition.y >= 0f && Input.mousePosition.x <= Screen.width && Input.mousePosition.y <= Screen.height)
			{
				rt.position = worldP;
				float minWidth = rt.rect.width * rt.pivot.x;
				float maxWidth = Screen.width - rt.rect.width * (1f - rt.pivot.x);
				float minHeight = rt.rect.height * rt.pivot.y;
				float maxHeight = Screen.height - rt.rect.height * (1f - rt.pivot.y);
				float rangeX = Mathf.Clamp(rt.position.x, minWidth, maxWidth);
				float rangeY = Mathf.Clamp(rt.position.y, minHeight, maxHeight);
				rt.position = new Vector3(rangeX, rangeY, rt.position.z);
			}
		}

	}

}
