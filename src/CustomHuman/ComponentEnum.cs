namespace CustomHuman
{
    /// <summary>
    /// Face-build part. Saved as a number (ComponentInfo.component) in the role and part JSON
    /// files. Each part has a WELTERIA_RES_* and a WELTERIA_MALE_RES_* material group of the same
    /// name.
    /// </summary>
    public enum ComponentEnum
    {
        EYE,
        EYEBROW,
        NOSE,
        MOUTH,
        FACE,
        FRONT_HAIR,
        BEHIND_HAIR,
        BODY,
        DECORATIONS,
    }
}
