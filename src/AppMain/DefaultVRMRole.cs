using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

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
    public class DefaultVRMRoleSet
    {
        public List<DefaultVRMRole> roles = new List<DefaultVRMRole>();

        /// <summary>
        /// True only when a role with that id exists; role is null otherwise.
        /// </summary>
        public bool FindRoleById(string id, out DefaultVRMRole role)
        {
            role = null;
            if (!string.IsNullOrEmpty(id) && roles != null)
            {
                role = roles.Find((DefaultVRMRole f) => f.id == id);
                return role != null;
            }
            return false;
        }

        public bool FindRoleByName(string name, out DefaultVRMRole role)
        {
            role = null;
            if (!string.IsNullOrEmpty(name) && roles != null)
            {
                role = roles.Find((DefaultVRMRole f) => f.name == name);
                return role != null;
            }
            return false;
        }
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
            try
            {
                string text = FilePath.DataPath + "/DefaultVRMRoleSet.json";
                string package = FilePath.AssetsPath + "defaultRes/DefaultVRMRoleSet.json";
                data = null;
                if (!File.Exists(text) && File.Exists(package))
                {
                    FileUtils.CreateDirectory(FilePath.DataPath);
                    File.Copy(package, text);
                }

                if (File.Exists(text))
                {
                    data = JsonUtility.FromJson<DefaultVRMRoleSet>(File.ReadAllText(text));
                }

                if (data == null)
                {
                    data = new DefaultVRMRoleSet();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                data = new DefaultVRMRoleSet();
            }
        }
    }
}
