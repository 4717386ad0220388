/*
 * Builds hover menus from Resources prefabs. A mask object is instantiated and one of its two
 * layout rows is chosen and aligned. Then one button is instantiated per HoverAction, wired to
 * that action's callback, given an icon or text, and parented into the row. Icons are created
 * once, on the first button request, and kept in a static dictionary keyed by ActionType. The
 * caller receives the new mask and places it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 悬浮菜单管理
/// </summary>

public class HoverMaskManager
{
    private const string hoverMaskPath = "uiprefab/SubPrefab/HoverMask";
    private const string hoverBigMaskPath = "uiprefab/SubPrefab/HoverMask_Big";
    private const string btnHoverPath = "uiprefab/SubPrefab/BtnHover";
    private const string btnBigHoverPath = "uiprefab/SubPrefab/BtnHover_Big";
    private const string btnTextHoverPath = "uiprefab/SubPrefab/BtnHover_Text";
    private static string btnIconPath = "UI/Others/HoverIcon/";
    /// <summary>
    /// Filled on first use by InitHoverSprite and read by GetBtnHover with the indexer.
    /// </summary>
    private static Dictionary<ActionType, Sprite> hoverSpriteDic;

    /// <summary>
    /// 初始化图标
    /// </summary>
    private static void InitHoverSprite()
    {
        if (hoverSpriteDic == null)
        {
            hoverSpriteDic = new Dictionary<ActionType, Sprite>();
        }

        // Only these seven types get icons; any other ActionType has no entry.
        InitHoverSprite(ActionType.Delete);
        InitHoverSprite(ActionType.Animoji);
        InitHoverSprite(ActionType.Edit);
        InitHoverSprite(ActionType.DeleteBig);
        InitHoverSprite(ActionType.EditBig);
        InitHoverSprite(ActionType.FBSign);
        InitHoverSprite(ActionType.Shot);
    }

    /// <summary>
    /// 初始化单个类型图标
    /// </summary>
    /// <param name="type"></param>
    private static void InitHoverSprite(ActionType type)
    {
        // The texture is looked up by the enum name, e.g. ActionType.Edit loads btnIconPath plus
        // "Edit". A missing texture leaves that type out of the dictionary.
        Texture2D tex = Resources.Load<Texture2D>(btnIconPath + type.ToString());
        if (tex)
        {
            // The sprite covers the whole texture, with its pivot at the bottom-left corner.
            var sp = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
            hoverSpriteDic.Add(type, sp);
        }
    }

    /// <summary>
    /// 设置悬浮布局 data：每个按钮使用的 点击执行的动作 ，图标类型
    /// </summary>
    /// <param name="layout">悬浮布局</param>
    /// <param name="hoverActions">悬浮按钮</param>
    /// <returns></returns>
    public static GameObject GetHoverMask(HoverLayout layout, params HoverAction[] hoverActions)
    {
        GameObject mask = Resources.Load(hoverMaskPath) as GameObject;
        mask = Object.Instantiate(mask);

        Transform layoutTrans = GetHoverLayout(mask, layout);

        // With no actions the mask is returned with its chosen row shown but empty.
        if (hoverActions.Length != 0)
        {
            foreach (var tempAction in hoverActions)
            {
                GetBtnHover(tempAction).SetParent(layoutTrans);
            }
        }

        return mask;
    }

    /// <summary>
    /// 设置大菜单悬浮布局 data：每个按钮使用的 点击执行的动作 ，图标类型
    /// </summary>
    /// <param name="layout">悬浮布局</param>
    /// <param name="hoverActions">悬浮按钮</param>
    /// <returns></returns>
    public static GameObject GetBigHoverMask(HoverLayout layout, params HoverAction[] hoverActions)
    {
        // Only the mask prefab differs from GetHoverMask; the buttons still use the normal-size
        // prefab, since GetBtnHover is called without isBig.
        GameObject mask = Resources.Load(hoverBigMaskPath) as GameObject;
        mask = Object.Instantiate(mask);

        Transform layoutTrans = GetHoverLayout(mask, layout);
        if (hoverActions.Length != 0)
        {
            foreach (var tempAction in hoverActions)
            {
                GetBtnHover(tempAction).SetParent(layoutTrans);
            }
        }
        return mask;
    }

    public static GameObject GetHoverMask(HoverLayout layout, string str, params HoverAction[] hoverActions)
    {
        GameObject mask = Resources.Load(hoverMaskPath) as GameObject;
        mask = Object.Instantiate(mask);
        Transform layoutTrans = GetHoverLayout(mask, layout);
        if (hoverActions.Length != 0)
        {
            foreach (var tempAction in hoverActions)
            {
                // Every button gets the same text str and no sprite.
                GetBtnHover(tempAction, str).SetParent(layoutTrans);
            }
        }
        return mask;
    }

    /// <summary>
    /// 设置普通菜单布局
    /// </summary>
    /// <param name="layout"></param>
    /// <param name="normalActions"></param>
    /// <returns></returns>
    public static GameObject GetNormalMask(HoverLayout layout, params HoverAction[] normalActions)
    {
        // Builds the same object that GetHoverMask builds from the same arguments.
        GameObject mask = Resources.Load(hoverMaskPath) as GameObject;
        mask = Object.Instantiate(mask);

        Transform layoutTrans = GetHoverLayout(mask, layout);
        if (normalActions.Length != 0)
        {
            foreach (var tempAction in normalActions)
            {
                GetBtnHover(tempAction).SetParent(layoutTrans);
            }
        }
        return mask;
    }

    /// <summary>
    /// 设置悬浮菜单布局
    /// </summary>
    /// <param name="mask">悬浮容器</param>
    /// <param name="layout">布局类型</param>
    /// <returns></returns>
    private static Transform GetHoverLayout(GameObject mask, HoverLayout layout)
    {
        Transform layoutTran;
        // Top positions use the TopLayout row and bottom positions the BotoomLayout row, with the
        // horizontal alignment taken from the position. An unlisted value falls back to a
        // bottom-centered row.
        switch (layout)
        {
            case HoverLayout.TopLeft:
                layoutTran = mask.transform.Find("TopLayout");

                layoutTran.GetComponent<HorizontalLayoutGroup>().childAlignment = TextAnchor.MiddleLeft;
                break;
            case HoverLayout.TopCenter:
                layoutTran = mask.transform.Find("TopLayout");
                layoutTran.GetComponent<HorizontalLayoutGroup>().childAlignment = TextAnchor.MiddleCenter;
                break;
            case HoverLayout.TopRight:
                layoutTran = mask.transform.Find("TopLayout");
                layoutTran.GetComponent<HorizontalLayoutGroup>().childAlignment = TextAnchor.MiddleRight;
                break;
            case HoverLayout.BotoomLeft:
                layoutTran = mask.transform.Find("BotoomLayout");
                layoutTran.GetComponent<HorizontalLayoutGroup>().childAlignment = TextAnchor.MiddleLeft;
                break;
            case HoverLayout.BotoomCenter:
                layoutTran = mask.transform.Find("BotoomLayout");
                layoutTran.GetComponent<HorizontalLayoutGroup>().childAlignment = TextAnchor.MiddleCenter;
                break;
            case HoverLayout.BotoomRight:
                layoutTran = mask.transform.Find("BotoomLayout");
                layoutTran.GetComponent<HorizontalLayoutGroup>().childAlignment = TextAnchor.MiddleRight;
                break;
            default:
                layoutTran = mask.transform.Find("BotoomLayout");
                layoutTran.GetComponent<HorizontalLayoutGroup>().childAlignment = TextAnchor.MiddleCenter;
                break;
        }
        // Only the chosen row is activated; the other row keeps whatever state the prefab gives
        // it.
        layoutTran.gameObject.SetActive(true);
        return layoutTran;
    }

    private static Transform GetBtnHover(HoverAction hoverAction, bool isBig = false)
    {
        // The null check loads all icons once, on the first button built by any menu.
        if (hoverSpriteDic == null)
        {
            InitHoverSprite();
        }
        GameObject tempBtn;
        if (isBig)
        {
            tempBtn = Resources.Load(btnBigHoverPath) as GameObject;
        }
        else
        {
            tempBtn = Resources.Load(btnHoverPath) as GameObject;
        }
        tempBtn = Object.Instantiate(tempBtn);
        tempBtn.GetComponent<Button>().onClick.AddListener(hoverAction.action);
        // Throws KeyNotFoundException if no texture existed for the action's type when the icons
        // were loaded.
        tempBtn.GetComponent<Image>().sprite = hoverSpriteDic[hoverAction.type];
        return tempBtn.transform;
    }

    private static Transform GetBtnHover(HoverAction hoverAction, string str)
    {
        if (hoverSpriteDic == null)
        {
            InitHoverSprite();
        }
        GameObject tempBtn;
        // Text buttons come from a separate prefab whose Text component shows str.
        tempBtn = Resources.Load(btnTextHoverPath) as GameObject;
        tempBtn = Object.Instantiate(tempBtn);
        tempBtn.GetComponent<Button>().onClick.AddListener(hoverAction.action);
        tempBtn.GetComponent<Text>().text = str;
        return tempBtn.transform;
    }
}

/// <summary>
/// 悬浮按钮 执行动作和 显示图标
/// </summary>
public class HoverAction
{
    /// <summary>
    /// Added to the button's click listeners.
    /// </summary>
    public UnityEngine.Events.UnityAction action;
    /// <summary>
    /// Selects the icon from hoverSpriteDic; text buttons ignore it.
    /// </summary>
    public ActionType type;

    /// <summary>
    /// 初始悬浮按钮
    /// </summary>
    public HoverAction()
    {

    }
}
