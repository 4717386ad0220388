using System;
using System.Collections.Generic;

namespace AppMain
{
    /// <summary>
    /// A model's expression setup, kept with its role: the blend shapes (or Live2D parameters) it has, the
    /// mapping of each tracked channel onto them, and its combined expressions.
    /// </summary>
    [Serializable]
    public class RuntimeConfig
    {
        public List<BsQudongElement> bsInfo = new List<BsQudongElement>();

        public List<BSMapperList> bsMapper = new List<BSMapperList>();

        public List<ExpExpansion> expExpandList = new List<ExpExpansion>();
    }
}
