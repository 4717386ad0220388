using UnityEngine;

namespace ObsaTo
{
    /// <summary>
    /// Downloads of files that are not materials (talking-head libraries and role images), a child of
    /// AppManager (AppManager.OtherDownload). Its download calls come with the talking-head downloads.
    /// </summary>
    public class OtherDownloadManger : MonoBehaviour
    {
    }
}
