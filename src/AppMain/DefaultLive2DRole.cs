using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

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
    public class DefaultLive2DRoleSet
    {
        public List<DefaultLive2DRole> roles = new List<DefaultLive2DRole>();

        /// <summary>
        /// True only when a role with that id exists; role is null otherwise.
        /// </summary>
        public bool FindRoleById(string id, out DefaultLive2DRole role)
        {
            role = null;
            if (!string.IsNullOrEmpty(id) && roles != null)
            {
                role = roles.Find((DefaultLive2DRole f) => f.id == id);
                return role != null;
            }
            return false;
        }

        public bool FindRoleByName(string name, out DefaultLive2DRole role)
        {
            role = null;
            if (!string.IsNullOrEmpty(name) && roles != null)
            {
                role = roles.Find((DefaultLive2DRole f) => f.name == name);
                return role != null;
            }
            return false;
        }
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
            try
            {
                string text = FilePath.DataPath + "/DefaultLive2DRoleSet.json";
                string package = FilePath.AssetsPath + "defaultRes/DefaultLive2DRoleSet.json";
                data = null;
                if (!File.Exists(text) && File.Exists(package))
                {
                    FileUtils.CreateDirectory(FilePath.DataPath);
                    File.Copy(package, text);
                }

                if (File.Exists(text))
                {
                    data = JsonUtility.FromJson<DefaultLive2DRoleSet>(File.ReadAllText(text));
                }

                if (data == null)
                {
                    data = new DefaultLive2DRoleSet();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                data = new DefaultLive2DRoleSet();
            }
        }
    }
}
