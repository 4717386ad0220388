using System;
using System.Collections.Generic;

namespace GameLaunch
{
    /// <summary>
    /// The announcements of one version: a newer version than the one the user has read shows them again.
    /// </summary>
    [Serializable]
    public class AnnModel
    {
        public int version;
        public List<Announcement> data;
    }
}
