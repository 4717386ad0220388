namespace Config {
[System.Serializable]
public class AppStartUpConfig {
    /// <summary>
    /// 是否开启副屏上链
    /// </summary>
    public bool klinkDischargeSwitch;

    /// <summary>
    /// 是否开启虚拟复线
    /// </summary>
    public bool virtualMultLinkSwitch;

    /// <summary>
    /// Each entry is a raw string; the format of the entries is not checked here.
    /// </summary>
    public string[] definitionConfig;
}
}
