namespace Cloud
{
    /// <summary>
    /// Business area a cloud upload token is asked for (HttpHelper.GetUploadToken); the name is sent as text.
    /// </summary>
    public enum CloudBizName
    {
        virtualUserResource,
    }
}
