using System;
using System.Collections.Generic;

namespace CustomHuman
{
    /// <summary>
    /// The parts of a face-build role, sent to the view's FaceBuildManager.FaceBuildStart as an object argument
    /// (JSON) of a process call.
    /// </summary>
    [Serializable]
    public class ComponentInfoMsg
    {
        public List<ComponentInfo> componentList = new List<ComponentInfo>();
    }
}
