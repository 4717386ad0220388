using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DanmuManage
{
    /// <summary>
    /// A global (low-level) Windows keyboard hook: once installed, every key pressed or released anywhere calls the
    /// given callback, which then asks IsKeyDown for the keys it cares about.
    /// </summary>
    public class KeyboardHook
    {
        const int WH_KEYBOARD_LL = 13;
        const int HC_ACTION = 0;
        const int WM_KEYDOWN = 0x0100;
        const int WM_KEYUP = 0x0101;
        const int WM_SYSKEYDOWN = 0x0104;
        const int WM_SYSKEYUP = 0x0105;
        const int VK_SHIFT = 0x10;
        const int VK_LSHIFT = 0xA0;
        const int VK_RMENU = 0xA5;

        delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        static extern short GetAsyncKeyState(int vKey);

        /// <summary>
        /// The keys as the hook last saw them. Windows calls a low-level hook before it updates the key state that
        /// GetAsyncKeyState reads, so the key of the event being handled is only known from here.
        /// </summary>
        static readonly bool[] keysDown = new bool[256];

        IntPtr hook = IntPtr.Zero;
        // Kept in a field so the delegate that Windows calls is not collected while the hook is installed.
        HookProc hookProc;
        Action onKey;

        /// <summary>
        /// Installs the hook (once per instance); onKey is called on every key event, on the thread that installed it.
        /// </summary>
        public bool InstallHook(Action onKey)
        {
            if (hook != IntPtr.Zero)
                return true;
            this.onKey = onKey;
            hookProc = KeyboardProc;
            IntPtr module = Marshal.GetHINSTANCE(Assembly.GetExecutingAssembly().ManifestModule);
            hook = SetWindowsHookEx(WH_KEYBOARD_LL, hookProc, module, 0);
            return hook != IntPtr.Zero;
        }

        public void UninstallHook()
        {
            if (hook == IntPtr.Zero)
                return;
            UnhookWindowsHookEx(hook);
            hook = IntPtr.Zero;
            hookProc = null;
            onKey = null;
            Array.Clear(keysDown, 0, keysDown.Length);
        }

        /// <summary>
        /// Whether the key (a virtual-key code) is down: as the hook saw it, or as Windows has it now.
        /// </summary>
        public static bool IsKeyDown(int key)
        {
            return keysDown[key & 0xFF] || (GetAsyncKeyState(key) & 0x8000) != 0;
        }

        IntPtr KeyboardProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode == HC_ACTION)
            {
                // KBDLLHOOKSTRUCT starts with the virtual-key code.
                int vk = Marshal.ReadInt32(lParam) & 0xFF;
                int message = wParam.ToInt32();
                if (message == WM_KEYDOWN || message == WM_SYSKEYDOWN)
                    Record(vk, true);
                else if (message == WM_KEYUP || message == WM_SYSKEYUP)
                    Record(vk, false);
                onKey();
            }
            return CallNextHookEx(hook, nCode, wParam, lParam);
        }

        /// <summary>
        /// The hook sees the left and right Shift, Ctrl and Alt apart (VK_LSHIFT..VK_RMENU); their common code
        /// (VK_SHIFT, VK_CONTROL, VK_MENU) is down while either one is.
        /// </summary>
        static void Record(int vk, bool down)
        {
            keysDown[vk] = down;
            if (vk >= VK_LSHIFT && vk <= VK_RMENU)
                keysDown[VK_SHIFT + (vk - VK_LSHIFT) / 2] = keysDown[vk & ~1] || keysDown[vk | 1];
        }
    }
}
