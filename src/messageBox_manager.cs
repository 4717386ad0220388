using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one dialog at a time from the message box prefab. The buttons only call their
/// callbacks; the callbacks close the dialog with Close.
/// </summary>
public class messageBox_manager
{
    private const string prefabPath = "uiprefab/MessageBox";
    private static GameObject s_Prefab;

    /// <summary>
    /// The dialog on screen, or null when none is open.
    /// </summary>
    public static GameObject cur;

    /// <summary>
    /// One button; the close button is hidden.
    /// </summary>
    public static void getOneButton(string content, string btnText, Action onBtn, string title)
    {
        MessageBox box = Show(title, content);
        SetButton(box.Btn1, btnText, onBtn);
        box.Btn2.gameObject.SetActive(false);
        box.btnClose.gameObject.SetActive(false);
    }

    /// <summary>
    /// One button, and the close button calling onClose.
    /// </summary>
    public static void getOneButton(string content, string btnText, Action onBtn, Action onClose, string title)
    {
        MessageBox box = Show(title, content);
        SetButton(box.Btn1, btnText, onBtn);
        box.Btn2.gameObject.SetActive(false);
        SetButton(box.btnClose, null, onClose);
    }

    /// <summary>
    /// Two buttons; with showClose the close button is shown and counts as the second button.
    /// </summary>
    public static void getDoubleButton(string title, string content, string btn1Text, string btn2Text, Action onBtn1, Action onBtn2, bool showClose)
    {
        MessageBox box = Show(title, content);
        SetButton(box.Btn1, btn1Text, onBtn1);
        SetButton(box.Btn2, btn2Text, onBtn2);
        if (showClose)
        {
            SetButton(box.btnClose, null, onBtn2);
        }
        else
        {
            box.btnClose.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// One input row per label, in the order given; both buttons get the texts typed into the
    /// rows, in the same order.
    /// </summary>
    public static void getInputLine(string title, List<string> labels, string btn1Text, string btn2Text, Action<List<string>> onBtn1, Action<List<string>> onBtn2)
    {
        MessageBox box = Show(title, null);
        box.content.gameObject.SetActive(false);
        var fields = new List<InputField>();
        foreach (string label in labels)
        {
            GameObject line = UnityEngine.Object.Instantiate(box.inputLine, box.inputLine.transform.parent);
            line.transform.Find("Label").GetComponent<Text>().text = label;
            line.SetActive(true);
            fields.Add(line.GetComponentInChildren<InputField>());
        }
        Func<List<string>> texts = () => fields.ConvertAll(f => f.text);
        SetButton(box.Btn1, btn1Text, () => onBtn1?.Invoke(texts()));
        SetButton(box.Btn2, btn2Text, () => onBtn2?.Invoke(texts()));
        box.btnClose.gameObject.SetActive(false);
    }

    /// <summary>
    /// Removes the dialog on screen, if any.
    /// </summary>
    public static void Close()
    {
        if (cur != null)
        {
            UnityEngine.Object.Destroy(cur);
        }
        cur = null;
    }

    /// <summary>
    /// A new dialog on top of the root canvas, replacing the one on screen.
    /// </summary>
    private static MessageBox Show(string title, string content)
    {
        Close();
        if (!s_Prefab)
        {
            s_Prefab = Resources.Load(prefabPath) as GameObject;
        }
        Canvas canvas = UnityEngine.Object.FindObjectOfType<Canvas>();
        cur = UnityEngine.Object.Instantiate(s_Prefab, canvas != null ? canvas.rootCanvas.transform : null);
        cur.transform.SetAsLastSibling();
        cur.SetActive(true);
        MessageBox box = cur.GetComponent<MessageBox>();
        box.title.text = title;
        box.content.text = content;
        return box;
    }

    private static void SetButton(Button button, string text, Action onClick)
    {
        button.gameObject.SetActive(true);
        if (text != null)
        {
            button.GetComponentInChildren<Text>().text = text;
        }
        button.onClick.AddListener(() => onClick?.Invoke());
    }
}
