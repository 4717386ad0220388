using JYCommon;

namespace ObsaTo
{
    /// <summary>
    /// A step of a material download, a state of the machine that each MDDownload owns.
    /// </summary>
    public abstract class UpdateState : FsmState<MDDownload>
    {
    }
}
