namespace AppMain
{
    /// <summary>
    /// Why creating a PSD role failed; PsdCreateStateManager.BILog reports its name as the role upload's error code.
    /// No caller names a value yet.
    /// </summary>
    public enum PsdCreateError
    {
    }
}
