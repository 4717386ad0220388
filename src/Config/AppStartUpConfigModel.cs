namespace Config {
/// <summary>
/// The start-up config service's answer: result 1 on success, with the config in data.
/// </summary>
[System.Serializable]
public class AppStartUpConfigModel {
    public int result;
    public AppStartUpConfig data;
}
}
