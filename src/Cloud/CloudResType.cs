namespace Cloud
{
    /// <summary>
    /// Kind of a role's resource in the cloud store (BaseRoleJson.GetCloudResType); Invalid for roles that cannot
    /// be stored there.
    /// </summary>
    public enum CloudResType
    {
        Invalid,
        Psd,
        Live2D,
        Welteria,
        Vrm,
    }
}
