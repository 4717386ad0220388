using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Measures strings in the font settings of a Text and shortens them with "..." to fit a width.
/// </summary>
public static class TextEllipsisUtility
{
    private const string Suffix = "...";

    /// <summary>
    /// Width of message when laid out on one line by text, rounded up to whole pixels.
    /// </summary>
    public static int CalculateLengthOfText(string message, Text text)
    {
        if (string.IsNullOrEmpty(message))
        {
            return 0;
        }
        float width = text.cachedTextGeneratorForLayout.GetPreferredWidth(message, text.GetGenerationSettings(Vector2.zero)) / text.pixelsPerUnit;
        return Mathf.CeilToInt(width);
    }

    /// <summary>
    /// input unchanged when it fits maxWidth; otherwise its longest beginning that fits together
    /// with "...", followed by "...".
    /// </summary>
    public static string StripLengthWithSuffix(string input, int maxWidth, Text text)
    {
        if (CalculateLengthOfText(input, text) <= maxWidth)
        {
            return input;
        }
        int length = input.Length;
        while (length > 0 && CalculateLengthOfText(input.Substring(0, length) + Suffix, text) > maxWidth)
        {
            length--;
        }
        // A cut between the two halves of a surrogate pair would leave half a character.
        if (length > 0 && char.IsHighSurrogate(input[length - 1]))
        {
            length--;
        }
        return input.Substring(0, length) + Suffix;
    }
}
