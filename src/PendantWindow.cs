using System;
using System.Runtime.InteropServices;

/// <summary>
/// The view window as a desktop pendant, the avatar floating on the desktop: while pendant mode is on, AppMain calls
/// PendantRefresh every frame, which makes the window borderless and layered with its black background keyed out
/// (once), and keeps it above the other windows. PendantOff gives the window back its frame and place in the z-order.
/// </summary>
public static class PendantWindow
{
    const int GWL_STYLE = -16;
    const int GWL_EXSTYLE = -20;
    const int WS_POPUP = unchecked((int)0x80000000);
    const int WS_VISIBLE = 0x10000000;
    const int WS_EX_LAYERED = 0x00080000;
    const uint LWA_COLORKEY = 0x1;
    const uint SWP_NOSIZE = 0x0001;
    const uint SWP_NOMOVE = 0x0002;
    const uint SWP_NOACTIVATE = 0x0010;
    const uint SWP_FRAMECHANGED = 0x0020;
    static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
    static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);

    [DllImport("user32.dll")]
    static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll")]
    static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    [DllImport("user32.dll")]
    static extern bool SetLayeredWindowAttributes(IntPtr hwnd, uint crKey, byte bAlpha, uint dwFlags);

    [DllImport("user32.dll")]
    static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

    static bool isPendant;
    static int normalStyle;
    static int normalExStyle;

    public static void PendantRefresh()
    {
        IntPtr hWnd = WindowsTools.ThisWnd;
        if (!isPendant)
        {
            // The window's own styles are kept for PendantOff.
            normalStyle = GetWindowLong(hWnd, GWL_STYLE);
            normalExStyle = GetWindowLong(hWnd, GWL_EXSTYLE);
            SetWindowLong(hWnd, GWL_STYLE, WS_POPUP | WS_VISIBLE);
            SetWindowLong(hWnd, GWL_EXSTYLE, normalExStyle | WS_EX_LAYERED);
            SetLayeredWindowAttributes(hWnd, 0x000000, 0, LWA_COLORKEY);
            isPendant = true;
        }
        // Every frame, so a window that came to the top meanwhile goes back under the pendant.
        SetWindowPos(hWnd, HWND_TOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOACTIVATE);
    }

    public static void PendantOff()
    {
        if (!isPendant)
        {
            return;
        }
        IntPtr hWnd = WindowsTools.ThisWnd;
        SetWindowLong(hWnd, GWL_STYLE, normalStyle);
        SetWindowLong(hWnd, GWL_EXSTYLE, normalExStyle);
        SetWindowPos(hWnd, HWND_NOTOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOACTIVATE | SWP_FRAMECHANGED);
        isPendant = false;
    }
}
