namespace CdMsg
{
    /// <summary>
    /// Where a message came from: Local when it was made in this process (single-process mode), Remote when another
    /// program sent it to this program's window.
    /// </summary>
    public enum MsgSource
    {
        Local,
        Remote,
    }
}
