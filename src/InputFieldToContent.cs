/*
 * Each edit in this object's InputField swaps plain spaces for no-break spaces and then copies the
 * result into the parent object's Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputFieldToContent : MonoBehaviour
{
    private static readonly string no_breaking_space = "\u00A0";

    private InputField m_InputField;//输入框
    private Text m_Text;

    void Start()
    {
        m_InputField = GetComponent<InputField>();
        // InputContent - Text
        m_Text = transform.parent.GetComponent<Text>();
        m_InputField.onValueChanged.AddListener((string value) =>
       {
           // Writing the field's text back sets it to the converted string, which holds no plain
           // spaces, and the Text shows that same converted value.
           m_InputField.text = m_InputField.text.Replace(" ", no_breaking_space);
           m_Text.text = m_InputField.text;
       });
    }

}
