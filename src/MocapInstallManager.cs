/// <summary>
/// Install state of the body-capture add-on. AppManager creates it at start (AppManager.MocapInstallManager);
/// CheckInstallState, which the face capture asks, comes with the add-on downloads (DlcFilesJson).
/// </summary>
public class MocapInstallManager
{
}
