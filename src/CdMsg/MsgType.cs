namespace CdMsg
{
    /// <summary>
    /// Kind of a cross-process message; its name is the start of the message text.
    /// </summary>
    public enum MsgType
    {
        Call,
    }
}
