using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// This program's main window and the user32 calls that find, show, hide, place and size windows.
/// </summary>
public static class WindowsTools
{
    const int GWL_EXSTYLE = -20;
    const int WS_EX_TOOLWINDOW = 0x00000080;
    const int WS_EX_APPWINDOW = 0x00040000;
    const int SM_CXSCREEN = 0;
    const int SM_CYSCREEN = 1;
    const uint SWP_NOSIZE = 0x0001;
    const uint SWP_NOMOVE = 0x0002;
    const uint SWP_NOZORDER = 0x0004;
    const uint SWP_NOACTIVATE = 0x0010;
    const uint SWP_FRAMECHANGED = 0x0020;
    const uint SWP_HIDEWINDOW = 0x0080;
    static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
    static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);

    delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

    [DllImport("user32.dll")]
    static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

    [DllImport("user32.dll")]
    static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

    [DllImport("user32.dll")]
    static extern IntPtr GetForegroundWindow();

    [DllImport("user32.dll")]
    static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("user32.dll")]
    static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll")]
    static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    [DllImport("user32.dll")]
    static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

    [DllImport("user32.dll")]
    static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

    [DllImport("user32.dll")]
    static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

    [DllImport("user32.dll")]
    static extern int GetSystemMetrics(int nIndex);

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

    [DllImport("user32.dll")]
    public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    static IntPtr thisWnd = IntPtr.Zero;

    /// <summary>
    /// The Unity window of this process, found once among the top-level windows (the other programs
    /// of the tool have windows of the same class).
    /// </summary>
    public static IntPtr ThisWnd
    {
        get
        {
            if (thisWnd == IntPtr.Zero)
            {
                int pid = Process.GetCurrentProcess().Id;
                EnumWindows((hWnd, lParam) =>
                {
                    GetWindowThreadProcessId(hWnd, out int wndPid);
                    if (wndPid != pid)
                    {
                        return true;
                    }
                    StringBuilder className = new StringBuilder(256);
                    GetClassName(hWnd, className, className.Capacity);
                    if (className.ToString() != AppVar.UnityClassName)
                    {
                        return true;
                    }
                    thisWnd = hWnd;
                    return false;
                }, IntPtr.Zero);
            }
            return thisWnd;
        }
    }

    public static bool IsWndForeground(IntPtr hWnd)
    {
        return hWnd != IntPtr.Zero && GetForegroundWindow() == hWnd;
    }

    /// <summary>
    /// Brings the window to the front and activates it; topMost keeps it above other windows.
    /// </summary>
    public static void SetWindowForeground(IntPtr hWnd, bool topMost)
    {
        if (hWnd == IntPtr.Zero)
        {
            return;
        }
        SetWindowPos(hWnd, topMost ? HWND_TOPMOST : HWND_NOTOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE);
        SetForegroundWindow(hWnd);
    }

    /// <summary>
    /// Hides this program's window, sized width x height at its place for when it is shown again.
    /// </summary>
    public static void HideWindow(int width, int height)
    {
        SetWindowPos(ThisWnd, IntPtr.Zero, 0, 0, width, height, SWP_NOMOVE | SWP_NOZORDER | SWP_NOACTIVATE | SWP_HIDEWINDOW);
    }

    /// <summary>
    /// Takes the window off the taskbar by making it a tool window; a zero handle (no such window)
    /// is left alone.
    /// </summary>
    public static void HideTaskBar(IntPtr hWnd)
    {
        if (hWnd == IntPtr.Zero)
        {
            return;
        }
        int exStyle = GetWindowLong(hWnd, GWL_EXSTYLE);
        SetWindowLong(hWnd, GWL_EXSTYLE, (exStyle | WS_EX_TOOLWINDOW) & ~WS_EX_APPWINDOW);
        // The new frame style applies once the frame is redrawn.
        SetWindowPos(hWnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_NOACTIVATE | SWP_FRAMECHANGED);
    }

    /// <summary>
    /// Sizes this program's window, keeping its top-left corner where it is.
    /// </summary>
    public static void SetWndSizeWithCurPos(int width, int height)
    {
        IntPtr hWnd = ThisWnd;
        if (!GetWindowRect(hWnd, out RECT rect))
        {
            return;
        }
        MoveWindow(hWnd, rect.Left, rect.Top, width, height, true);
    }

    /// <summary>
    /// Places and sizes this program's window, moved back inside the screen where it would reach
    /// past its right or bottom edge.
    /// </summary>
    public static void SetWndWithSystemMetrics(int x, int y, int width, int height)
    {
        int screenWidth = GetSystemMetrics(SM_CXSCREEN);
        int screenHeight = GetSystemMetrics(SM_CYSCREEN);
        x = Math.Max(0, Math.Min(x, screenWidth - width));
        y = Math.Max(0, Math.Min(y, screenHeight - height));
        MoveWindow(ThisWnd, x, y, width, height, true);
    }
}
