namespace AppMain
{
    /// <summary>
    /// Downloads of the default roles. AppManager creates it at start (AppManager.DefaultRoleDownloadManager);
    /// nothing calls a member of it yet.
    /// </summary>
    public class DefaultRoleDownloadManager
    {
    }
}
