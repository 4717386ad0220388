/*
 * Once, at Start, swaps every space in the attached Text for a no-break space; later text changes
 * are not converted.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextFixSpace : MonoBehaviour
{
    private static readonly string no_breaking_space = "\u00A0";
    private Text m_Text;

    void Start()
    {
        m_Text = GetComponent<Text>();
        m_Text.text = m_Text.text.Replace(oldValue: " ", newValue: no_breaking_space);
    }

}
