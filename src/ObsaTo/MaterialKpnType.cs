namespace ObsaTo
{
    /// <summary>
    /// Product ("kpn") a material request is made for. MaterialDownloadNetHelper turns it into the
    /// request's kpn field and picks the staging host by it.
    /// </summary>
    public enum MaterialKpnType
    {
        FENTARO_APP,
        FENTARO_APP_LIVE_PC,
    }
}
