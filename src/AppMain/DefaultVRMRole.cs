using System;

namespace AppMain
{
    /// <summary>
    /// A built-in or downloaded default VRM role, found by the default role list's ext id or name
    /// (RoleManager). Its files are in the default roles folder.
    /// </summary>
    [Serializable]
    public class DefaultVRMRole : VRMRole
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
    public class DefaultVRMRoleSet : DefaultRoleSet<DefaultVRMRole>
    {
    }

    /// <summary>
    /// Static store of the default VRM roles, DefaultVRMRoleSet.json in the data folder, copied from the
    /// packaged list on first run; data always ends non-null.
    /// </summary>
    public class DefaultVRMRoleData
    {
        public static DefaultVRMRoleSet data;

        public static void Json2Instance()
        {
            data = DefaultVRMRoleSet.Load<DefaultVRMRoleSet>("DefaultVRMRoleSet.json");
        }
    }
}
