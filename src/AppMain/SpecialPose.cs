using System;

namespace AppMain
{
    /// <summary>
    /// One special pose of a Live2D role: the model parameter poseName and its values when the pose is off and on.
    /// </summary>
    [Serializable]
    public class SpecialPose
    {
        public int id;

        public string name;

        public string poseName;

        public float offParam;

        public float onParam;
    }
}
