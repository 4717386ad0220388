using System;

namespace AppMain
{
    /// <summary>
    /// One named set of shape and motion tuning values for a custom role, applied to its
    /// VirtualArchorHandler by RoleManager.ParamApplyModel.
    /// </summary>
    [Serializable]
    public class ModelParam
    {
        public string name;

        public float hair_1;
        public float hair_2;

        // mouth_1 below 0 makes the mouth smaller, above 0 larger.
        public float mouth_1;
        public float mouth_2;
        public float mouth_3;
        public float mouth_4;

        // The initial values are the ones the role data migrations in CustomRoleData and
        // BundleCustomRoleSetData bring older roles to.
        public float jawopen = 0.9f;
        public float jawYBias = 0.1f;
        public float jawYGain = 1.2f;
        public float browBias = 0f;
        public float browGain = 2f;

        public float rotateLR;
        public float swingLR;
        public float leanForward;
        public float leanBack;

        public float hipFlex = 1f;
        public float spineFlex = 1f;
        public float chestFlex = 0f;
        public float neckFlex = 0f;
        public float headFlex = 1f;
        public bool flexEnabled = false;

        public ModelParam(string name)
        {
            this.name = name;
        }
    }
}
