/*
 * Swaps the mouse cursor to hoverCursorTexture while the pointer is over an interactable UI
 * control, and back to the system default otherwise. It checks every frame with an EventSystem
 * raycast.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIRootCursor : MonoBehaviour
{
    public Texture2D hoverCursorTexture;

    void Start()
    {
        
    }

    private static Vector2 s_tmpPos = new Vector2();
    private bool hover = false;

    private void Update()
    {
        Texture2D texture = null;
        if (IsSelectableHover())
        {
            texture = hoverCursorTexture;
        }

        // A null texture restores the default cursor; the hotspot is the texture's top-left
        // corner.
        Cursor.SetCursor(texture, Vector2.zero, CursorMode.Auto);
    }

    static bool IsSelectableHover()
    {
        // The probe point is 4 pixels to the right of the mouse position.
        s_tmpPos.x = Input.mousePosition.x + 4;
        s_tmpPos.y = Input.mousePosition.y;
        GameObject target = GetFirstRaycastGameObject(s_tmpPos);
        if (target != null)
        {
            // The control may be the hit object or any of its ancestors; one interactable
            // Selectable among them is enough.
            var selectables = target.GetComponentsInParent<UnityEngine.UI.Selectable>();
            foreach (var s in selectables)
            {
                if (s != null && s.interactable)
                {
                    return true;
                }
            }
        }
        return false;
    }

    static GameObject GetFirstRaycastGameObject(Vector2 position)
    {
        var rayResult = new PointerEventData(EventSystem.current);
        rayResult.position = position;
        List<RaycastResult> list = new List<RaycastResult>();
        EventSystem.current.RaycastAll(rayResult, list);
        if (list.Count > 0)
        {
            // RaycastAll returns hits sorted front to back, so the first is the topmost UI
            // element.
            var result = list[0];
            return result.gameObject;
        }
        return null;
    }
}
