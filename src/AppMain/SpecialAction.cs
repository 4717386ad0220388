using System;

namespace AppMain
{
    /// <summary>
    /// One motion file of a Live2D role: id is its 1-based place among the role's motion files.
    /// </summary>
    [Serializable]
    public class SpecialAction
    {
        public int id;

        public string name;

        /// <summary>
        /// Whether the motion repeats (its file's Meta.Loop).
        /// </summary>
        public bool loop;
    }
}
