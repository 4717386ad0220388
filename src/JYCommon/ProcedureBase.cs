namespace JYCommon
{
    /// <summary>
    /// A step of the program's start-up, a state of the procedure machine that ProcedureManager owns.
    /// </summary>
    public abstract class ProcedureBase : FsmState<ProcedureManager>
    {
    }
}
