/*
 * Lets the pointer move, rotate or resize the RectTransform in eventRect by dragging handle
 * objects. OnPointerDown raycasts, matches hit objects by name against the three handle arrays to
 * pick a DragType, and sets the pivot (centre for move and rotate, the opposite side or corner for
 * scale). OnDrag then applies each pointer delta and fires OnDraging, and OnPointerUp puts the
 * pivot back at the centre. While the pointer hovers and no drag is running, Update swaps the
 * cursor texture by the name of the handle under the mouse.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIModifyTransformWithDrag : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Invoked after every OnDrag step that got past the pressing check, once eventRect has already
    /// changed.
    /// </summary>
    public System.Action OnDraging = null;

    public System.Action OnDragingEnd = null;

    /// <summary>
    /// The rect that is moved, rotated and resized; SetPivot rewrites its pivot and
    /// anchoredPosition.
    /// </summary>
    public RectTransform eventRect = null;

    /// <summary>
    /// Handles are matched against raycast hits by GameObject name, not by reference, so any hit
    /// object with the same name counts.
    /// </summary>
    public RectTransform[] posRect = null;

    public RectTransform[] rotRect = null;

    public RectTransform[] scaleRect = null;

    private DragType curDragType = DragType.Position;

    /// <summary>
    /// Read by GetAxisX and GetAxisY through its enum name, to sign the scale deltas.
    /// </summary>
    private PivotType pivotType = PivotType.Left;

    /// <summary>
    /// Pointer minus rect position at press, so a move keeps the grab point under the pointer
    /// instead of snapping the rect's centre to it.
    /// </summary>
    private Vector2 offsetPos = Vector2.zero;

    [HideInInspector]
    public float ratio;

    [SerializeField]
    Texture2D cursorScale01 = null;

    [SerializeField]
    Texture2D cursorScale10 = null;

    [SerializeField]
    Texture2D cursorRotaion00 = null;

    [SerializeField]
    Texture2D cursorRotaion01 = null;

    [SerializeField]
    Texture2D cursorRotaion10 = null;

    [SerializeField]
    Texture2D cursorRotaion11 = null;

    bool hovering = false;

    /// <summary>
    /// Set only when a press hit a handle; OnDrag does nothing without it, and Update and
    /// OnPointerExit leave the cursor alone while it is set.
    /// </summary>
    bool pressing = false;

    EventSystem eventSystem = null;

    List<string> childrenName = null;

    CanvasGroup canvasGroup = null;


    void Start()
    {
        childrenName = ChildrenNameList(transform);
    }


    /// <summary>
    /// Depth-first, parent before children: root A with child B (which has child C) and then child
    /// D yields A, B, C, D.
    /// </summary>
    List<string> ChildrenNameList(Transform trans)
    {
        List<string> ret = new List<string>();
        ret.Add(trans.name);
        if (trans.childCount > 0)
        {
            for (int i = 0; i < trans.childCount; i++)
            {
                Transform t = trans.GetChild(i);
                ret.AddRange(ChildrenNameList(t));
            }
        }
        return ret;
    }

    void Update()
    {
        if (!pressing && hovering)
        {
            PointerEventData data = new PointerEventData(eventSystem);
            data.pressPosition = Input.mousePosition;
            data.position = Input.mousePosition;
            // When there is no current EventSystem, results stays empty and the default cursor is
            // set.
            List<RaycastResult> results = new List<RaycastResult>();
            if (EventSystem.current)
            {
                EventSystem.current.RaycastAll(data, results);
            }
            // Checks run in this order, so a scale corner wins over a rotation handle when both
            // are hit; the hotspot sits 20 pixels in on both axes.
            if (results.Exists((RaycastResult f) => { return f.gameObject.name == "LeftTop" || f.gameObject.name == "RightBottom"; }))
            {
                Cursor.SetCursor(cursorScale10, Vector2.one * 20, CursorMode.Auto);
                return;
            }
            if (results.Exists((RaycastResult f) => { return f.gameObject.name == "RightTop" || f.gameObject.name == "LeftBottom"; }))
            {
                Cursor.SetCursor(cursorScale01, Vector2.one * 20, CursorMode.Auto);
                return;
            }
            if (results.Exists((RaycastResult f) => { return f.gameObject.name == "RotLeftTop"; }))
            {
                Cursor.SetCursor(cursorRotaion01, Vector2.one * 20, CursorMode.Auto);
                return;
            }
            if (results.Exists((RaycastResult f) => { return f.gameObject.name == "RotRightTop"; }))
            {
                Cursor.SetCursor(cursorRotaion11, Vector2.one * 20, CursorMode.Auto);
                return;
            }
            if (results.Exists((RaycastResult f) => { return f.gameObject.name == "RotLeftBottom"; }))
            {
                Cursor.SetCursor(cursorRotaion00, Vector2.one * 20, CursorMode.Auto);
                return;
            }
            if (results.Exists((RaycastResult f) => { return f.gameObject.name == "RotRightBottom"; }))
            {
                Cursor.SetCursor(cursorRotaion10, Vector2.one * 20, CursorMode.Auto);
                return;
            }
            SetDefaultCursor();
        }
    }


    public void OnPointerDown(PointerEventData eventData)
    {
        List<RaycastResult> results = new List<RaycastResult>();
        if (EventSystem.current)
        {
            EventSystem.current.RaycastAll(eventData, results);
        }
        RectTransform rect;
        // The first array with a match wins: posRect, then rotRect, then scaleRect.
        if (CheckContains(posRect, results, out rect))
        {
            SetPivot(PivotType.Center);
            curDragType = DragType.Position;
            AppMain.ViewInteractive.GetInstance().SetMoveabled(false);
            // Example: press at (300,200) with the rect at (250,180) gives offset (50,20);
            // dragging to (310,205) puts the rect at (260,185).
            offsetPos = eventData.position - (Vector2)eventRect.position;
        }
        else if (CheckContains(rotRect, results, out rect))
        {
            SetPivot(PivotType.Center);
            curDragType = DragType.Rotation;
            AppMain.ViewInteractive.GetInstance().SetMoveabled(false);
        }
        else if (CheckContains(scaleRect, results, out rect))
        {
            // Pins the side or corner opposite the grabbed handle, so only the grabbed edge moves.
            SetPivot(rect.name);
            curDragType = DragType.Scale;
            AppMain.ViewInteractive.GetInstance().SetMoveabled(false);
        }
        else
        {
            // A press on no handle counts as the end of editing, and no drag starts.
            if (OnDragingEnd != null)
            {
                OnDragingEnd();
            }
            return;
        }
        pressing = true;
    }


    bool CheckContains(RectTransform[] rects, List<RaycastResult> results, out RectTransform rectTransform)
    {
        rectTransform = null;
        // Rects are tried in array order and the first one found among the hits is returned; the
        // array must not be null, since foreach over null throws.
        foreach (var rect in rects)
        {
            if (results.Exists((RaycastResult f) => { return f.gameObject.name == rect.name; }))
            {
                rectTransform = rect;
                return true;
            }
        }
        return false;
    }


    public void OnPointerUp(PointerEventData eventData)
    {
        // Runs after any press, handle or not, so the pivot always ends at the centre and true is
        // passed back to SetMoveabled.
        SetPivot(PivotType.Center);
        AppMain.ViewInteractive.GetInstance().SetMoveabled(true);
        pressing = false;
    }


    public void OnDrag(PointerEventData eventData)
    {
        if (!pressing)
        {
            return;
        }
        if (curDragType == DragType.Position)
        {
            eventRect.position = eventData.position - offsetPos;
        }
        else if (curDragType == DragType.Rotation)
        {
            // Pivot is the centre here, so this is the vector from the pointer to the rect's
            // centre on screen.
            Vector2 offsetVec = RectTransformUtility.WorldToScreenPoint(eventData.pressEventCamera, eventRect.position) - eventData.position;
            Vector2 m = offsetVec - eventData.delta;
            // Example: centre (0,0), pointer (100,0), delta (0,10) gives offsetVec (-100,0) and m
            // (-100,-10), a turn of about 5.7 degrees counterclockwise about z, matching the
            // pointer's swing around the centre.
            Quaternion fromTo = Quaternion.FromToRotation(offsetVec, m);
            eventRect.rotation *= fromTo;
        }
        else if (curDragType == DragType.Scale)
        {
            float mdx = Mathf.Abs(eventData.delta.x);
            float mdy = Mathf.Abs(eventData.delta.y);
            float dx = 0, dy = 0;
            // The larger delta axis drives the step and the other follows through ratio; a tie
            // goes to y. Example: pivot LeftTop (handle RightBottom), ratio 2, size 100x50, delta
            // (6,-2) gives dx 6, dy 3, size 106x53.
            if (mdx > mdy)
            {
                dx = eventData.delta.x * GetAxisX();
                dy = dx / ratio;
            }
            else
            {
                dy = eventData.delta.y * GetAxisY();
                dx = dy * ratio;
            }
            float preferWidth, preferHeight;
            GetDecPreferSize(eventRect.sizeDelta.x + dx, eventRect.sizeDelta.y + dy, out preferWidth, out preferHeight);
            eventRect.sizeDelta = new Vector2(preferWidth, preferHeight);
        }

        if (OnDraging != null)
        {
            OnDraging();
        }
    }


    void GetDecPreferSize(float width, float height, out float preferWidth, out float preferHeight)
    {
        // q and w are each side's fraction of 50, capped at 1; the smaller fraction decides which
        // side is pinned to 50.
        float q = 1;
        float w = 1;
        const float clampMax = 50;
        if (width < clampMax)
        {
            q = width / clampMax;
        }
        if (height < clampMax)
        {
            w = height / clampMax;
        }
        preferWidth = width;
        preferHeight = height;
        // Example with ratio 2: 80x40 gives q 1 and w 0.8, so the size becomes 100x50; with ratio
        // 0.5, 30x60 gives 50x100; 60x60 is left as is.
        if (q >= w && w < 1)
        {
            preferWidth = clampMax * ratio;
            preferHeight = clampMax;
        }
        else if (q < w && q < 1)
        {
            preferWidth = clampMax;
            preferHeight = clampMax / ratio;
        }
    }


    public void OnPointerEnter(PointerEventData eventData)
    {
        hovering = true;
    }


    public void OnPointerExit(PointerEventData eventData)
    {
        hovering = false;
        // While dragging, the cursor chosen at press time stays even if the pointer leaves the
        // object.
        if (!pressing)
        {
            SetDefaultCursor();
        }
    }


    static void SetDefaultCursor()
    {
        // A null texture restores the system cursor.
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
    }


    void OnDisable()
    {
        // Keeps a custom cursor from outliving the component.
        SetDefaultCursor();
    }


    void OnDestroy()
    {
        SetDefaultCursor();
    }

    void SetPivot(PivotType pivotType)
    {
        // Stored before the switch, so the side values still set the axis signs even though they
        // leave the rect's pivot alone.
        this.pivotType = pivotType;
        switch (pivotType)
        {
            case PivotType.Left:
                break;
            case PivotType.Right:
                break;
            case PivotType.Top:
                break;
            case PivotType.Botoom:
                break;
            case PivotType.LeftTop:
                // GetWorldCorners order is 0 bottom-left, 1 top-left, 2 top-right, 3 bottom-right,
                // so each index is the corner matching the new pivot; -1 stands for the centre.
                SetPivotFixRectPos(new Vector2(0, 1), 1);
                break;
            case PivotType.RightTop:
                SetPivotFixRectPos(new Vector2(1, 1), 2);
                break;
            case PivotType.LeftBottom:
                SetPivotFixRectPos(new Vector2(0, 0), 0);
                break;
            case PivotType.RightBottom:
                SetPivotFixRectPos(new Vector2(1, 0), 3);
                break;
            case PivotType.Center:
                SetPivotFixRectPos(new Vector2(0.5f, 0.5f), -1);
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Maps a handle name to the opposite pivot; any other name changes nothing, so pivotType keeps
    /// its previous value.
    /// </summary>
    void SetPivot(string type)
    {
        if (type == "Left")
        {
            SetPivot(PivotType.Right);
        }
        else if (type == "Right")
        {
            SetPivot(PivotType.Left);
        }
        else if (type == "Top")
        {
            SetPivot(PivotType.Botoom);
        }
        else if (type == "Botoom")
        {
            SetPivot(PivotType.Top);
        }
        else if (type == "LeftTop")
        {
            SetPivot(PivotType.RightBottom);
        }
        else if (type == "RightTop")
        {
            SetPivot(PivotType.LeftBottom);
        }
        else if (type == "LeftBottom")
        {
            SetPivot(PivotType.RightTop);
        }
        else if (type == "RightBottom")
        {
            SetPivot(PivotType.LeftTop);
        }
    }

    private void SetPivotFixRectPos(Vector2 newPivot, int index)
    {
        Vector3[] corners = new Vector3[4];
        // Corners are read before the pivot changes, because a new pivot with an unchanged
        // anchoredPosition shifts the rect.
        eventRect.GetWorldCorners(corners);
        eventRect.pivot = newPivot;
        // Example: parent at (960,540) gives w and h of 1.5, and a corner at (1110,690) becomes
        // anchoredPosition (100,100).
        float w = base.transform.parent.position.x / 640;
        float h = base.transform.parent.position.y / 360;
        Vector3 v = (index != -1) ? corners[index] : (corners[0] + corners[2]) / 2;
        float x = (v.x - base.transform.parent.position.x) / w;
        Vector3 v2 = (index != -1) ? corners[index] : (corners[0] + corners[2]) / 2;
        float y = (v2.y - base.transform.parent.position.y) / h;
        Vector3 newPos = new Vector3(x, y);
        eventRect.anchoredPosition = newPos;
    }


    int GetAxisX()
    {
        string typeName = pivotType.ToString();
        // Matches by substring of the enum name, so corner pivots set a sign on both axes and
        // Center gives 0, which stops scaling.
        if (typeName.Contains("Left"))
        {
            return 1;
        }
        if (typeName.Contains("Right"))
        {
            return -1;
        }
        return 0;
    }


    int GetAxisY()
    {
        string typeName = pivotType.ToString();
        if (typeName.Contains("Top"))
        {
            return -1;
        }
        if (typeName.Contains("Bottom"))
        {
            return 1;
        }
        return 0;
    }


    public void SetDragEnable(bool flag)
    {
        // The CanvasGroup is added on first use; false stops raycasts reaching this object and its
        // children, so none of the pointer handlers fire.
        if (canvasGroup == null) canvasGroup = gameObject.AddComponent<CanvasGroup>();
        canvasGroup.blocksRaycasts = flag;
    }

    /// <summary>
    /// Chosen in OnPointerDown and read by OnDrag to decide what a drag changes.
    /// </summary>
    public enum DragType
    {
        Position,
        Rotation,
        Scale
    }

    /// <summary>
    /// Only the four corners and Center move the pivot; the four sides are just recorded.
    /// </summary>
    public enum PivotType
    {
        Left,
        Right,
        Top,
        Botoom,
        LeftTop,
        RightTop,
        LeftBottom,
        RightBottom,
        Center
    }

}
