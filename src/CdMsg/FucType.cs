namespace CdMsg
{
    /// <summary>
    /// Kind of a WM_COPYDATA payload, sent as its dwData: a FunCall text for the other program of
    /// this tool, or a message for the host live tools.
    /// </summary>
    public enum FucType
    {
        SendMessage = 1,
        PriveniaRoomMsg = 2,
        FentaroLiveAppMsg = 3,
    }
}
