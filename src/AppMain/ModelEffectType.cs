namespace AppMain
{
    /// <summary>
    /// Body part a model effect scales; the names are the skeleton's bone names (HumanSkeletonDrive.human2skeleton
    /// keys), which vrmDrive passes on as text.
    /// </summary>
    public enum ModelEffectType
    {
        Head,
        LeftHand,
        RightHand,
    }
}
