namespace MaterialDownload
{
    /// <summary>
    /// The material server's group ids, indexed by ObsaTo.MaterialGroupType: the production host's ids, and the
    /// staging hosts' ids (used when Staging.txt is in the data folder). Both tables follow the enum's order.
    /// </summary>
    public static class MaterialDownloadConfig
    {
        public static readonly int[] materialGroupTypeId_online =
        {
            3001, // CONFIG
            3002, // GIFT
            3003, // PSD_ANIM
            3004, 3005, 3006, 3007, 3008, 3009, 3010, 3011, 3012, 3013, // WELTERIA_RES_EYE .. WELTERIA_RES_ELSE
            3014, 3015, 3016, 3017, 3018, 3019, 3020, 3021, 3022, 3023, // WELTERIA_MALE_RES_EYE .. WELTERIA_MALE_RES_ELSE
        };

        public static readonly int[] materialGroupTypeId_staging =
        {
            7001, // CONFIG
            7002, // GIFT
            7003, // PSD_ANIM
            7004, 7005, 7006, 7007, 7008, 7009, 7010, 7011, 7012, 7013, // WELTERIA_RES_EYE .. WELTERIA_RES_ELSE
            7014, 7015, 7016, 7017, 7018, 7019, 7020, 7021, 7022, 7023, // WELTERIA_MALE_RES_EYE .. WELTERIA_MALE_RES_ELSE
        };
    }
}
