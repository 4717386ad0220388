namespace AppMain
{
    /// <summary>
    /// The key held with every hotkey (HotKeySet.mainKey keeps its name); None means no main key.
    /// </summary>
    public enum MainKeyType
    {
        None,
        Alt,
        Ctrl,
        Shift,
        Space,
        Enter,
    }
}
