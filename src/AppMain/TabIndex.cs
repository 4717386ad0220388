namespace AppMain
{
    /// <summary>
    /// Role list tab a role was chosen from, stored as SceneCache.tabIndex. Code compares it with
    /// literal ints (0 = preset roles, 1 = the user's own) and with (int)RoleType.VRM, so each tab
    /// shares its number with the matching RoleType.
    /// </summary>
    public enum TabIndex
    {
        Tab_Null = -1,
        Tab_Default = 0,
        Tab_Custom = 1,
        Tab_Live2D = 2,
        Tab_VRM = 3,
        Tab_WelteRia = 4,
    }
}
