namespace BI
{
    /// <summary>
    /// 平台. Reported by name (BILog writes it as a string), like the other enums of the BI events.
    /// </summary>
    public enum Platform
    {
        WINDOWS_PC,
    }
}
