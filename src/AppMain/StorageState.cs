namespace AppMain
{
    /// <summary>
    /// Where a role's files are: on this computer, in the cloud, or both.
    /// </summary>
    public enum StorageState
    {
        LocalOnly,
        CloudOnly,
        LocalAndCloud,
    }
}
