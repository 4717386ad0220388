/*
 * Builds one announcement entry: InitObj fills the icon, title, content and link from an
 * Announcement and shortens each text to fit its box with a trailing "...". It then resizes the
 * entry's own RectTransform by the height the content and link rows no longer need.
 * SetTextWithEllipsis strips spaces, asks a TextGenerator how many characters fit, and maps that
 * count back onto the original string. The link button opens the link only when it is an absolute
 * http or https address.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AnnounceObj : MonoBehaviour
{
    public Image imgIcon;
    public Text textIcon;
    public Text textTitle;
    public Text textContent;

    public Button btnLink;
    public Text textLink;

    public void InitObj(Announcement anno)
    {
        // Total height to take off the entry; a negative total makes the entry taller.
        float diff = 0f;

        InitIconType(anno.iconType);
        textIcon.text = anno.iconText;

        SetTextWithEllipsis(textTitle, anno.title);
        SetTextWithEllipsis(textContent, anno.content);
        //用于调整内容的ui默认高度（选取两行能容下的最大高度18）
        Vector2 oldSize = textContent.rectTransform.sizeDelta;
        // Heights are clamped to at least 18. Example with a box height of 40: a preferredHeight
        // of 20 gives height 20 and diff 20, a preferredHeight of 10 gives 18 and diff 22, and a
        // preferredHeight of 55 gives diff −15.
        float newHeight = Mathf.Max(textContent.preferredHeight, 18);
        diff += (oldSize.y - newHeight);//更新最终高度
        textContent.rectTransform.sizeDelta = new Vector2(oldSize.x, newHeight);

        // A null linkText becomes empty so truncation gets a string. An empty link hides the row
        // and adds its full height, for example diff 20 plus a link height of 16 gives 36.
        SetTextWithEllipsis(textLink, anno.linkText ?? string.Empty);
        if (string.IsNullOrEmpty(anno.linkText))
        {
            textLink.gameObject.SetActive(false);
            diff += textLink.rectTransform.sizeDelta.y;//更新最终高度
        }

        //设置按钮点击
        btnLink.onClick.AddListener(() =>
        {
            OnClickLink(anno.link);
        });

        //设置长度
        RectTransform trans = transform.GetComponent<RectTransform>();
        Vector2 size = trans.sizeDelta;
        // Width is kept and height drops by diff, for example 120 − 36 = 84.
        trans.sizeDelta = new Vector2(size.x, size.y - diff);
    }

    /// <summary>
    /// 打开链接
    /// </summary>
    /// <param name="link"></param>
    private void OnClickLink(string link)
    {
        if (!string.IsNullOrEmpty(link))
        {
            System.Uri uri;
            // Relative paths, unparsable strings and schemes other than http or https are only
            // logged.
            if (!System.Uri.TryCreate(link, System.UriKind.Absolute, out uri)
                || (uri.Scheme != System.Uri.UriSchemeHttp && uri.Scheme != System.Uri.UriSchemeHttps))
            {
                UnityEngine.Debug.Log("配置超链接错误：" + link);
                return;
            }
            try
            {
                // Any exception from starting the process is logged, not thrown.
                System.Diagnostics.Process.Start(uri.AbsoluteUri);
            }
            catch
            {
                UnityEngine.Debug.Log("配置超链接错误：" + link);
            }
        }
    }

    private void InitIconType(int type)
    {
        Texture2D mTexture;
        // Types other than 1 and 2, including 0 and negatives, use the third tag texture.
        switch (type)
        {
            case 1:// 更新/紫红
                mTexture = Resources.Load<Texture2D>("UI/UI0521_Announce/标签-紫红");
                break;
            case 2: // 活动/蓝紫
                mTexture = Resources.Load<Texture2D>("UI/UI0521_Announce/标签-蓝紫");
                break;
            default:// 公告/橙红
                mTexture = Resources.Load<Texture2D>("UI/UI0521_Announce/标签-橙红");
                break;
        }
        // If loading fails, the image keeps the sprite it already had.
        if (mTexture)
        {
            imgIcon.sprite = Sprite.Create(mTexture, new Rect(0, 0, mTexture.width, mTexture.height), new Vector2(0, 0));
        }
    }

    /// <summary>
    /// 根据最大的截断范围显示,加末尾为...,不能直接获取文本长度
    /// </summary>
    /// <param name="textComponent">Text Component.</param>
    /// UI.Text.GetGenerationSettings()
    public static void SetTextWithEllipsis(Text textComponent, string value)
    {
        //替换掉空格后显示,记录替换位置后续补回
        string rawValue = ReplaceSpace(value, out var list);
        //求可用长度
        TextGenerator tg = new TextGenerator();
        RectTransform rect = textComponent.GetComponent<RectTransform>();
        TextGenerationSettings setttings = textComponent.GetGenerationSettings(rect.rect.size);
        tg.Populate(rawValue, setttings);
        int characterCountVisible = tg.characterCountVisible;
        //设置文本
        string result = rawValue;
        if (rawValue.Length > characterCountVisible)
        {
            //添加获取替换了几个空格
            int fixLength = list.FindAll(   (int _i) =>
                                            {   return _i < characterCountVisible;})
                                .Count;

            // Adds back each space whose original index is below the visible count, then cuts the
            // original value. Example: "ab cd ef" strips to "abcdef" with spaces at 2 and 5. If 4
            // characters fit, only the space at 2 counts, so the result is "ab cd...".
            result = value.Substring(0, characterCountVisible + fixLength);
            result += "...";
        }
        textComponent.text = result; //此步更新字体大小画质
    }

    /// <summary>
    /// 去除空格，Text可以通过Ext裁剪，但无属性可以获取裁减后的长度
    /// </summary>
    /// <param name="value"></param>
    /// <param name="list"></param>
    /// <returns></returns>
    private static string ReplaceSpace(string value, out List<int> list)
    {
        //空格位置偏移，偏移需在最后补完
        //空格不影响截断，但比渲染，如果使用空格需要另外处理截断
        list = new List<int>();

        // Null or empty input is returned unchanged with an empty list.
        if (string.IsNullOrEmpty(value))
            return value;
        for (int i = 0; i < value.Length; i++)
        {
            if (value[i] == ' ')
                list.Add(i);
        }

        // Only the plain space is removed; tabs and other whitespace stay and are measured.
        return value.Replace(" ", "");
    }
}
