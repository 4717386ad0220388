/*
 * Closes the panel it sits on when a left or right mouse press lands outside it, found by
 * raycasting the cached canvas raycaster at the mouse position. When showMaskWindow is set, it
 * sends a mask_window notification through the PureMVC facade, true on enable and false on
 * disable, so the mask follows the panel's visibility.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using PureMVC.Patterns;

public class LostFocusExitPanel : MonoBehaviour
{
    public bool showMaskWindow;
    //缓存GraphicRaycaster,用于优化
    public GraphicRaycaster RaycastInCanvas;
    private EventSystem eventSystem;

    void OnEnable()
    {
        if (showMaskWindow)
        {
            Facade.Instance.SendNotification("mask_window", true);
        }
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
        {
            CheckPickerRaycast();
        }
    }

    //select返回true，关闭panel
    public bool CheckPickerRaycast()//Return isClose
    {
        PointerEventData eventData = new PointerEventData(eventSystem);
        eventData.pressPosition = Input.mousePosition;
        eventData.position = Input.mousePosition;
        //创建返回射线列表
        List<RaycastResult> list = new List<RaycastResult>();
        //从一再传入的坐标发射射线，检测是否碰撞UI
        RaycastInCanvas.Raycast(eventData, list);
        //如果点击碰到了UI，执行下面的代码，否则关闭panel
        if (list.Count > 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                // Hits are matched by name only, so a press counts as inside when any UI object
                // under the pointer has this panel's name.
                if (list[i].gameObject.name == gameObject.name)
                {
                    return false;
                }
            }
        }
        gameObject.SetActive(false);
        return true;
    }

    void OnDisable()
    {
        if (showMaskWindow)
        {
            Facade.Instance.SendNotification("mask_window", false);
        }
    }
}
