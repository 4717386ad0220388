using System;

namespace AppMain
{
    /// <summary>
    /// A built-in or downloaded default Live2D role, found by the default role list's ext id or name
    /// (RoleManager). Its files are in the default roles folder.
    /// </summary>
    [Serializable]
    public class DefaultLive2DRole : Live2DRole
    {
        public override bool IsDefault()
        {
            return true;
        }

        public override string GetDir()
        {
            return FilePath.DataPath + "/defaultRoles/" + modelAddress;
        }
    }

    [Serializable]
    public class DefaultLive2DRoleSet : DefaultRoleSet<DefaultLive2DRole>
    {
    }

    /// <summary>
    /// Static store of the default Live2D roles, DefaultLive2DRoleSet.json in the data folder, copied from the
    /// packaged list on first run; data always ends non-null.
    /// </summary>
    public class DefaultLive2DRoleData
    {
        public static DefaultLive2DRoleSet data;

        public static void Json2Instance()
        {
            data = DefaultLive2DRoleSet.Load<DefaultLive2DRoleSet>("DefaultLive2DRoleSet.json");
        }
    }
}
