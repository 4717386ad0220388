namespace CdMsg
{
    /// <summary>
    /// Handles one message text, e.g. a FunCall that ProcessSender hands on in single-process mode.
    /// </summary>
    public delegate void MsgOperatorEvent(string msg, MsgSource src);
}
