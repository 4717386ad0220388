using System;

namespace AppMain
{
    /// <summary>
    /// One model effect: a body part of a 3D role that is scaled up while the effect plays
    /// (vrmDrive.PlayEffect). id is what a hotkey's mapId names.
    /// </summary>
    [Serializable]
    public class ModelEffect
    {
        public string id;

        public string name;

        public ModelEffectType modelEffectType;
    }
}
