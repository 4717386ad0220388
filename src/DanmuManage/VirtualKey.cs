namespace DanmuManage
{
    /// <summary>
    /// Windows virtual-key codes of the keys the hotkeys use (the values are Windows', as KeyboardHook.IsKeyDown
    /// takes them).
    /// </summary>
    public enum VirtualKey
    {
        VK_RETURN = 0x0D,
        VK_SHIFT = 0x10,
        VK_CONTROL = 0x11,
        VK_MENU = 0x12,
        VK_ESCAPE = 0x1B,
        VK_SPACE = 0x20,
        VK_0 = 0x30,
        VK_1 = 0x31,
        VK_2 = 0x32,
        VK_3 = 0x33,
        VK_4 = 0x34,
        VK_5 = 0x35,
        VK_6 = 0x36,
        VK_7 = 0x37,
        VK_8 = 0x38,
        VK_9 = 0x39,
    }
}
