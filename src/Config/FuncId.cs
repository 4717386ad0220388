namespace Config {
/// <summary>
/// Feature switch. GlobalConfig.json lists disabled features by number (funcIds,
/// priveniaFuncIds); GlobalAllowList.json names them as text (FunAllowSetting.fundId).
/// </summary>
public enum FuncId {
    LipSync,
    GiftDrop,
    WelteriaDataVerUpdateEnable,
}
}
