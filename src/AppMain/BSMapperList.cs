using System;
using System.Collections.Generic;

namespace AppMain
{
    /// <summary>
    /// The blend shapes one tracked channel drives: index is the channel (0 to 52 the face expressions,
    /// 53 and up the combined expressions of RuntimeConfig.expExpandList), mapMetas its targets.
    /// </summary>
    [Serializable]
    public class BSMapperList
    {
        public int index;

        public List<BSMapMeta> mapMetas = new List<BSMapMeta>();
    }
}
