using System;
using System.Runtime.InteropServices;

/// <summary>
/// The screen's settings from the Windows display API.
/// </summary>
public static class DisplayAPI
{
    const int LOGPIXELSX = 88;

    [DllImport("user32.dll")]
    static extern IntPtr GetDC(IntPtr hWnd);

    [DllImport("user32.dll")]
    static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

    [DllImport("gdi32.dll")]
    static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

    /// <summary>
    /// The screen's horizontal dots per inch: 96 at 100% scaling, 144 at 150%.
    /// </summary>
    public static float DpiX
    {
        get
        {
            IntPtr hdc = GetDC(IntPtr.Zero);
            int dpi = GetDeviceCaps(hdc, LOGPIXELSX);
            ReleaseDC(IntPtr.Zero, hdc);
            return dpi;
        }
    }
}
