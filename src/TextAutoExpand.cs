/*
 * Sets the text to str followed by constStr. When both together are wider than maxWidth, str is
 * shortened by TextEllipsisUtility first. The rect's width is then set to the text's preferred
 * width. The components are fetched on the first SetText call.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TextAutoExpand : MonoBehaviour
{
    public int maxWidth = 0;
    Text text;
    RectTransform rect;
    bool inited = false;

    void Init()
    {
        text = this.gameObject.GetComponent<Text>();
        rect = this.gameObject.GetComponent<RectTransform>();
    }

    public void SetText(string str, string constStr = "")
    {
        if (!inited)
        {
            Init();
            inited = true;
        }
        string result = str + constStr;
        var lenConstStr = TextEllipsisUtility.CalculateLengthOfText(constStr, text);
        var lenStr = TextEllipsisUtility.CalculateLengthOfText(str, text);
        // With the default maxWidth of 0, any text of nonzero width gets shortened.
        if (maxWidth < lenConstStr + lenStr)
        {
            result = TextEllipsisUtility.StripLengthWithSuffix(str, maxWidth - lenConstStr, text) + constStr;
        }
        text.text = result;
        rect.sizeDelta = new Vector2(text.preferredWidth, rect.sizeDelta.y);
    }
}
