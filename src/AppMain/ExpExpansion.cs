using System;
using System.Collections.Generic;

namespace AppMain
{
    /// <summary>
    /// A combined expression: cal is a formula whose {0}, {1}, ... stand for the channels listed in expIndex
    /// (read from the tracked expressions or the extended values, by type); its result drives map.
    /// </summary>
    [Serializable]
    public class ExpExpansion
    {
        public string name;

        public string cal;

        public ExpType type;

        public List<int> expIndex = new List<int>();

        public List<BSMapMeta> map = new List<BSMapMeta>();
    }
}
