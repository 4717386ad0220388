/// <summary>
/// Which native file dialog LocalDialog.ShowDialog opens.
/// </summary>
public enum DialogType
{
    Open,
    Save,
}
