namespace ObsaTo
{
    /// <summary>
    /// Material group on the material server. The number indexes
    /// MaterialDownload.MaterialDownloadConfig.materialGroupTypeId_online / _staging, which hold
    /// the server's group ids in this order. The name is saved as FBDownloadRes.type in the
    /// face-build resource list, so names must not change.
    /// </summary>
    public enum MaterialGroupType
    {
        CONFIG,
        GIFT,
        PSD_ANIM,

        WELTERIA_RES_EYE,
        WELTERIA_RES_EYEBROW,
        WELTERIA_RES_NOSE,
        WELTERIA_RES_MOUTH,
        WELTERIA_RES_FACE,
        WELTERIA_RES_FRONT_HAIR,
        WELTERIA_RES_BEHIND_HAIR,
        WELTERIA_RES_BODY,
        WELTERIA_RES_DECORATIONS,
        WELTERIA_RES_ELSE,

        WELTERIA_MALE_RES_EYE,
        WELTERIA_MALE_RES_EYEBROW,
        WELTERIA_MALE_RES_NOSE,
        WELTERIA_MALE_RES_MOUTH,
        WELTERIA_MALE_RES_FACE,
        WELTERIA_MALE_RES_FRONT_HAIR,
        WELTERIA_MALE_RES_BEHIND_HAIR,
        WELTERIA_MALE_RES_BODY,
        WELTERIA_MALE_RES_DECORATIONS,
        WELTERIA_MALE_RES_ELSE,
    }
}
