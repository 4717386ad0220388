using System;
using System.Collections.Generic;
using UnityEngine;

namespace AppMain
{
    /// <summary>
    /// A Live2D model the user added: the paths of its files, its physics setting, and its special actions and
    /// poses, which RoleManager fills from the model's files the first time the role is shown
    /// (ActionManager.InitLive2DSpecialAction, RoleExpManager.InitLive2DSpecialPose).
    /// </summary>
    [Serializable]
    public class Live2DRole : BaseRoleJson
    {
        /// <summary>
        /// Path of the model's .model3.json, which the loader opens.
        /// </summary>
        public string json;

        /// <summary>
        /// Folder of the motion .json files; each file is one special action, numbered from 1 in file order.
        /// </summary>
        public string motions;

        /// <summary>
        /// Path of the text file whose set_special_pose_param lines give the special poses.
        /// </summary>
        public string specialPose;

        /// <summary>
        /// Path of the role's icon image.
        /// </summary>
        public string icon;

        /// <summary>
        /// Physics strength applied when the role is shown.
        /// </summary>
        public float physics;

        public bool usePhysics;

        /// <summary>
        /// The model's parameters and their expression mapping (Live2DBSMapperUtility fills it).
        /// </summary>
        public RuntimeConfig runtimeConfigInfo = new RuntimeConfig();

        public List<SpecialAction> specialActionsSet = new List<SpecialAction>();

        public List<SpecialPose> specialPosesSet = new List<SpecialPose>();

        public override bool IsDefault()
        {
            return false;
        }

        /// <summary>
        /// The role's folder in the data folder, named by modelAddress like the custom roles' folders.
        /// </summary>
        public override string GetDir()
        {
            return FilePath.DataPath + "/Live2DRole/" + modelAddress;
        }

        public override string GetIcon()
        {
            return icon;
        }

        /// <summary>
        /// The special pose's own icon (SpecialPose/&lt;id&gt;.png in the role's folder); false, with no texture, when it
        /// has none.
        /// </summary>
        public bool GetIcon(SpecialPose pose, out Texture2D texture)
        {
            return LoadIcon(GetDir() + "/SpecialPose/" + pose.id + ".png", out texture);
        }

        /// <summary>
        /// The special action's own icon (SpecialAction/&lt;id&gt;.png in the role's folder), likewise.
        /// </summary>
        public bool GetIcon(SpecialAction action, out Texture2D texture)
        {
            return LoadIcon(GetDir() + "/SpecialAction/" + action.id + ".png", out texture);
        }

        private static bool LoadIcon(string path, out Texture2D texture)
        {
            texture = System.IO.File.Exists(path) ? LoadUtils.loadTexture(path, false) : null;
            return texture != null;
        }

        public override RoleType GetRoleType()
        {
            return RoleType.Live2D;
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
