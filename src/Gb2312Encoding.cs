using System.Text;

/// <summary>
/// The GB2312 (code page 936) text encoding of simplified Chinese Windows, in which the ANSI shell functions give
/// paths; LocalDialog.SelectFolder1 turns their bytes into a string with it. The conversion tables are the
/// runtime's own code page 936.
/// </summary>
public class Gb2312Encoding : Encoding
{
    private static Encoding s_Gb2312;

    private static Encoding Gb2312
    {
        get
        {
            if (s_Gb2312 == null)
            {
                s_Gb2312 = Encoding.GetEncoding(936);
            }
            return s_Gb2312;
        }
    }

    public override string WebName
    {
        get { return "gb2312"; }
    }

    public override int CodePage
    {
        get { return 936; }
    }

    public override int GetByteCount(char[] chars, int index, int count)
    {
        return Gb2312.GetByteCount(chars, index, count);
    }

    public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex)
    {
        return Gb2312.GetBytes(chars, charIndex, charCount, bytes, byteIndex);
    }

    public override int GetCharCount(byte[] bytes, int index, int count)
    {
        return Gb2312.GetCharCount(bytes, index, count);
    }

    public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
    {
        return Gb2312.GetChars(bytes, byteIndex, byteCount, chars, charIndex);
    }

    /// <summary>
    /// A character takes one byte (ASCII) or two.
    /// </summary>
    public override int GetMaxByteCount(int charCount)
    {
        return charCount * 2;
    }

    public override int GetMaxCharCount(int byteCount)
    {
        return byteCount;
    }
}
