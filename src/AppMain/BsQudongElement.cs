using System;

namespace AppMain
{
    /// <summary>
    /// One drivable blend shape (VRM) or parameter (Live2D) of a model: its name, its place in the model
    /// (mesh index and blend shape index in that mesh) and its range. For blend shapes min_v and max_v are
    /// weights from 0 to 1 (the mesh takes them times 100); for Live2D parameters they are the parameter's range.
    /// </summary>
    [Serializable]
    public class BsQudongElement
    {
        public string bs_name;

        /// <summary>
        /// Name shown in the mapping editor.
        /// </summary>
        public string bs_show_name;

        /// <summary>
        /// Place of this element in its RuntimeConfig.bsInfo; BSMapMeta.index refers to it.
        /// </summary>
        public int index;

        public int idx_mesh;

        public int idx_bs_in_mesh;

        public float min_v;

        public float max_v;
    }
}
