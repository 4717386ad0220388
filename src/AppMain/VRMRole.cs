using System;
using UnityEngine;

namespace AppMain
{
    /// <summary>
    /// A VRM or MMD model the user added: the path of its model file (.vrm, or .pmx when isMMD), its icon,
    /// and its expression setup. Both kinds are listed on the VRM tab.
    /// </summary>
    [Serializable]
    public class VRMRole : BaseRoleJson
    {
        /// <summary>
        /// Path of the model file the loader opens.
        /// </summary>
        public string vrm;

        /// <summary>
        /// Path of the role's icon image.
        /// </summary>
        public string icon;

        /// <summary>
        /// The model is an MMD model, loaded by LibMMD instead of the VRM importer.
        /// </summary>
        public bool isMMD;

        /// <summary>
        /// Whether vrmDrive uses the standard expression retargeting (vrmDrive.setStandard).
        /// </summary>
        public bool isStandard;

        public RuntimeConfig runtimeConfigInfo = new RuntimeConfig();

        public override bool IsDefault()
        {
            return false;
        }

        /// <summary>
        /// The role's folder in the data folder, named by modelAddress like the other roles' folders.
        /// </summary>
        public override string GetDir()
        {
            return FilePath.DataPath + "/VRMRole/" + modelAddress;
        }

        public override string GetIcon()
        {
            return icon;
        }

        public override RoleType GetRoleType()
        {
            return RoleType.VRM;
        }

        /// <summary>
        /// Deep copy by JSON round trip as the role's own type, keeping the same id.
        /// </summary>
        public override BaseRoleJson Clone()
        {
            return (BaseRoleJson)JsonUtility.FromJson(JsonUtility.ToJson(this, true), GetType());
        }
    }
}
