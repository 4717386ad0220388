/// <summary>
/// Receives, by name, the menu's notices about settings in the view process (ProcessSender calls with the empty
/// namespace): the settings file was changed, and mipmaps were switched on or off.
/// </summary>
public static class MessageNotifier
{
    /// <summary>
    /// Reads SettingSet.json again, which the menu has just saved.
    /// </summary>
    public static void ForceSettingDataUpdate()
    {
        AppMain.SettingData.Json2Instance();
    }

    /// <summary>
    /// Passes the switch to this process's listeners as the notification of the same name; the stored setting is
    /// left as it is (ForceSettingDataUpdate reloads it).
    /// </summary>
    public static void MipMapEnableChanged(bool value)
    {
        PureMVC.Patterns.Facade.Instance.SendNotification("MipMapEnableChanged", value);
    }
}
