using System;

namespace AppMain
{
    /// <summary>
    /// The two keys of a hotkey, as Windows virtual-key codes: keycode1 is held, and the hotkey fires when keycode2
    /// is pressed with it.
    /// </summary>
    [Serializable]
    public class HotKeyCode
    {
        public int keycode1;

        public int keycode2;
    }
}
