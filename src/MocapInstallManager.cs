using AppMain;
using Config;

/// <summary>
/// Install state of the body-capture add-on. AppManager creates it at start (AppManager.MocapInstallManager);
/// the face capture asks CheckInstallState before it turns body tracking on.
/// </summary>
public class MocapInstallManager
{
    /// <summary>
    /// True when the body-capture add-on (DlcFilesJson's mocapDlc) is installed or done, for the version the
    /// remote config names (mocapData.version).
    /// </summary>
    public bool CheckInstallState()
    {
        DlcFileState mocapDlc = DlcFilesJson.Data.mocapDlc;
        bool installed = mocapDlc.dlcState == DlcState.Installed.ToString() || mocapDlc.dlcState == DlcState.Done.ToString();
        return installed && mocapDlc.version == GlobalConfigData.GlobalConfig().mocapData.version;
    }
}
