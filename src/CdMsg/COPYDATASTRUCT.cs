using System;
using System.Runtime.InteropServices;

namespace CdMsg
{
    /// <summary>
    /// The native data block of WM_COPYDATA: dwData is the kind, lpData points to cbData bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        public IntPtr dwData;
        public int cbData;
        public IntPtr lpData;
    }
}
