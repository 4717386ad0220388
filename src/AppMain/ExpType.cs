namespace AppMain
{
    /// <summary>
    /// Source of a combined expression's inputs: Normal reads the tracked expression channels
    /// (KsFaceInfo.expressions), Expand the extended values (KsExtendData.extend_exps, head angles in radians).
    /// vrmDrive tests the value against 0 for Normal.
    /// </summary>
    public enum ExpType
    {
        Normal = 0,
        Expand = 1,
    }
}
