namespace Cloud
{
    /// <summary>
    /// Kind of file a cloud upload token is asked for (HttpHelper.GetUploadToken); the name is sent as text.
    /// </summary>
    public enum CloudFileType
    {
        png,
        zip,
    }
}
