namespace AppMain
{
    /// <summary>
    /// Kind of role. The numbers are stored in SceneCache.roleType and in the role JSON files, and
    /// code compares them with literal ints (0 and 3 are 3D, 1 PSD, 2 Live2D, -1 none). The names
    /// travel as text in "switch_role" messages and are compared as strings.
    /// </summary>
    public enum RoleType
    {
        Null = -1,
        Default = 0,
        Custom = 1,
        Live2D = 2,
        VRM = 3,
        MMD = 4,
        WELTERIA = 5,
        TALKINGHEAD = 6,
        PIANLAN_TEMPLATE = 7,
        FbxOrGlb = 8,
        // Not selectable role kinds: AppMain.InitDefaultRole treats a cached type from here on as
        // invalid.
        DownLoad = 9,
        CustomHuman = 10,
        // A role saved before roles had a type reads back 0; CustomRoleSet.RestRoleType looks for
        // it under this name. Declared last so that 0 still prints as "Default".
        None = Default,
    }
}
