// Stand-in for Unity's text layout types (engine stand-in): FontStyle, TextAnchor, RectOffset, TextGenerator with sizes estimated from characters and font size.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1 }
    /// <summary>
    /// Unity's FontStyle and TextAnchor have more members. The ones kept share Unity's numbers,
    /// which GetAlignmentOnAxis uses to get the column and row.
    /// </summary>
    public enum TextAnchor { UpperLeft = 0, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5 }
    public enum HorizontalWrapMode { Wrap = 0 }
    public enum VerticalWrapMode { Truncate = 0 }

    /// <summary>
    /// Unlike Unity's RectOffset, right and bottom have no setters and there is no four-value
    /// constructor, so they stay at their serialized values.
    /// </summary>
    [System.Serializable]
    public class RectOffset
    {
        [SerializeField] int m_Left, m_Right, m_Top, m_Bottom;
        public RectOffset() { }
        public int left { get => m_Left; set => m_Left = value; }
        public int top { get => m_Top; set => m_Top = value; }
        public int horizontal => m_Left + m_Right;
        public int vertical => m_Top + m_Bottom;
    }

    public struct TextGenerationSettings
    {
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        public VerticalWrapMode verticalOverflow;
        public HorizontalWrapMode horizontalOverflow;
        public Vector2 generationExtents;
    }

    /// <summary>
    /// Unity measures the font's glyphs. Here every character counts as 0.55 of the font size wide
    /// (1 for the listed wide ranges) and a line as 1.15 font sizes high, so all sizes are
    /// estimates.
    /// </summary>
    public sealed class TextGenerator
    {
        static readonly Regex s_Tags = new Regex("</?(b|i|color|size|material|quad)(=[^>]*)?>", RegexOptions.Compiled);
        readonly List<string> m_Lines = new List<string>();

        public TextGenerator() { }

        // The characters of the lines that fit the extents' height when vertical overflow truncates.
        public int characterCountVisible { get; private set; }

        public bool Populate(string str, TextGenerationSettings settings)
        {
            m_Lines.Clear();
            string shown = Visible(str, settings.richText);
            m_Lines.AddRange(Lines(shown, settings));
            int fit = settings.verticalOverflow == VerticalWrapMode.Truncate && settings.generationExtents.y > 0
                ? (int)(settings.generationExtents.y / LineHeight(settings)) : m_Lines.Count;
            characterCountVisible = fit >= m_Lines.Count ? shown.Length : 0;
            for (int i = 0; i < fit && fit < m_Lines.Count; i++) characterCountVisible += m_Lines[i].Length;
            return true;
        }

        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            float width = 0;
            foreach (string line in Visible(str, settings.richText).Split('\n')) width = Mathf.Max(width, LineWidth(line, settings.fontSize));
            return width;
        }
        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            int lines = Lines(Visible(str, settings.richText), settings).Count;
            return lines * LineHeight(settings);
        }

        internal static string Visible(string str, bool richText)
        {
            if (string.IsNullOrEmpty(str)) return "";
            return richText ? s_Tags.Replace(str, "") : str;
        }
        internal static float LineHeight(TextGenerationSettings s) => Mathf.Max(1, s.fontSize) * 1.15f * (s.lineSpacing == 0 ? 1f : s.lineSpacing);
        internal static float CharWidth(char c, int fontSize)
        {
            bool wide = c >= 0x1100 && (c <= 0x115F || (c >= 0x2E80 && c <= 0xA4CF) || (c >= 0xAC00 && c <= 0xD7A3) || (c >= 0xF900 && c <= 0xFAFF) || (c >= 0xFE30 && c <= 0xFE4F) || (c >= 0xFF00 && c <= 0xFF60) || (c >= 0xFFE0 && c <= 0xFFE6));
            return (wide ? 1f : 0.55f) * fontSize;
        }
        internal static float LineWidth(string line, int fontSize)
        {
            float w = 0;
            foreach (char c in line) if (c != '\r') w += CharWidth(c, fontSize);
            return w;
        }

        // Breaks after newlines (a line keeps its '\n'), and when wrapping is on, wherever the next character would pass
        // the width of the extents.
        static List<string> Lines(string shown, TextGenerationSettings s)
        {
            var lines = new List<string>();
            float max = s.horizontalOverflow == HorizontalWrapMode.Wrap && s.generationExtents.x > 0 ? s.generationExtents.x : float.MaxValue;
            string[] raws = shown.Split('\n');
            for (int r = 0; r < raws.Length; r++)
            {
                string raw = raws[r];
                var cur = new StringBuilder();
                float w = 0;
                foreach (char c in raw)
                {
                    if (c == '\r') continue;
                    float cw = CharWidth(c, s.fontSize);
                    if (w + cw > max && cur.Length > 0) { lines.Add(cur.ToString()); cur.Clear(); w = 0; }
                    cur.Append(c);
                    w += cw;
                }
                if (r < raws.Length - 1) cur.Append('\n');
                lines.Add(cur.ToString());
            }
            return lines;
        }
    }
}
