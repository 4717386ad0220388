namespace AppMain
{
    /// <summary>
    /// Settings page of a role (BaseRoleJson.GetRoleSettingType); Invalid when the role has none.
    /// </summary>
    public enum RoleSettingType
    {
        Invalid,
        FaceBuildSetting,
        PsdUploadSetting,
        Live2dSetting,
        ExpMaping,
    }
}
