/*
 * Every physics step sets the contents rect's height to the Text's preferred height, with a floor
 * of 98, and keeps its width.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputContentSize : MonoBehaviour
{

    public Text text;
    public InputField input;
    public RectTransform contents;

    void FixedUpdate()
    {
        var tmpV2 = contents.sizeDelta;
        tmpV2.y = text.preferredHeight;
        // InputContent初始高度
        if (tmpV2.y < 98)
        {
            tmpV2.y = 98;
        }
        // Only the height changes. With a preferred height of 40 the rect gets 98, and with 150 it
        // gets 150.
        contents.sizeDelta = new Vector2(contents.sizeDelta.x, tmpV2.y);
    }

    private static int GetMax(int[] array)
    {
        int max = 0;
        for (int i = 0; i < array.Length; i++)
        {
            max = max > array[i] ? max : array[i];
        }
        return max;
    }
}
