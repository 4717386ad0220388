using System.Runtime.InteropServices;

/// <summary>
/// A rectangle by its edges in pixels, laid out as the native RECT.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct RECT
{
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;

    public int Width
    {
        get { return Right - Left; }
    }

    public int Height
    {
        get { return Bottom - Top; }
    }

    /// <summary>
    /// Each edge scaled and cut to whole pixels, e.g. Left 736 at 0.54 gives 397.
    /// </summary>
    public static RECT operator *(RECT rect, float scale)
    {
        return new RECT
        {
            Left = (int)(rect.Left * scale),
            Top = (int)(rect.Top * scale),
            Right = (int)(rect.Right * scale),
            Bottom = (int)(rect.Bottom * scale),
        };
    }
}
