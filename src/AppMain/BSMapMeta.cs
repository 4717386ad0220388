using System;

namespace AppMain
{
    /// <summary>
    /// One target of an expression mapping: the blend shape at bsInfo[index] and the percentages of it (0 to 100)
    /// that a tracked value of 0 and of 1 give (a min above max inverts the mapping).
    /// </summary>
    [Serializable]
    public class BSMapMeta
    {
        public string bsName;

        public int index;

        public int min;

        public int max;

        public BSMapMeta()
        {
        }

        /// <summary>
        /// Maps the whole range of the blend shape: 0% at 0 and 100% at 1.
        /// </summary>
        public BSMapMeta(BsQudongElement bs)
        {
            bsName = bs.bs_name;
            index = bs.index;
            min = 0;
            max = 100;
        }
    }
}
