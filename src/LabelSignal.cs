/*
 * Sets a label's text. The short InitLabelSignal overload passes a 36 by 16 image size to the full
 * one, which only assigns the text.
 */
using UnityEngine;
using UnityEngine.UI;

public class LabelSignal : MonoBehaviour
{
    public RectTransform imgRect;
    public Image img;
    public Text text;

    public void InitLabelSignal(string str, Color color, Vector2 size)
    {
        Vector2 imgSize = new Vector2(36, 16);
        InitLabelSignal(str, color, size, imgSize);
    }

    public void InitLabelSignal(string str, Color color, Vector2 size, Vector2 imgSize)
    {
		text.text = str;
    }

    public void SetLabelText(string str)
    {
        text.text = str;
    }
}
