/*
 * Filters each typed character of the InputField on this object through onValidateInput, and
 * returns the null character to reject it. Typing at the limit is blocked, CJK ideographs are
 * rejected when disabled, and only the enabled classes of letters, digits, whitespace and
 * punctuation get through.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputFieldExpand : MonoBehaviour
{
    private InputField input;

    public int characterLimit;

    public bool charEnable = true;
    public bool cCharEnable = true;
    public bool numEnable = true;
    public bool spaceEnable = true;
    public bool puncEnable = true;

    void Start()
    {
        input = GetComponent<InputField>();
        input.onValidateInput = OnTextChanged;
        // A characterLimit of 0 means no limit in InputField; here it becomes 32767.
        characterLimit = input.characterLimit == 0 ? 32767 : input.characterLimit;
    }

    private char OnTextChanged(string input, int charIndex, char value)
    {
        if (charIndex == characterLimit)
        {
            return '\0';
        }
        if (!cCharEnable && IsCChar(value))
        {
            return '\0';
        }
        if (charIndex < characterLimit)
        {
            if (charEnable && char.IsLetter(value)
                || numEnable && char.IsDigit(value)
                || spaceEnable && char.IsWhiteSpace(value)
                || puncEnable && char.IsPunctuation(value))
            {
                return value;
            }
        }
       
        return '\0';
    }

    private static bool IsCChar(char c)
    {
        // Range U+4E00 to U+9FBB of CJK Unified Ideographs; these also count as letters, so they
        // pass only when charEnable is on.
        return c >= 0x4E00 && c <= 0x9FBB;
    }
}
