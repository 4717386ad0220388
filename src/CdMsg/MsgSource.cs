namespace CdMsg
{
    /// <summary>
    /// Where a message came from: Local when it was made in this process (single-process mode).
    /// </summary>
    public enum MsgSource
    {
        Local,
    }
}
