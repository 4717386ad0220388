/*
 * Holds per-feature user allow and block lists, which GlobalConfigData loads and then consults
 * through FunAllow to decide whether a per-user override applies.
 */
using System;
using System.Collections.Generic;

namespace Config {
[Serializable]
public class FunAllowSetting {
	public string fundId;
	public bool settingEnabled = true;
	public List<string> allowList = new List<string>();
	public List<string> blockList = new List<string>();

	public bool Enable (string id) { return allowList.Contains(id); }
}

[Serializable]
public class GlobalAllowList {
	public List<FunAllowSetting> funAllowSettings;

	public GlobalAllowList () { funAllowSettings = new List<FunAllowSetting>(); }

	/// <summary>
	/// Settings are matched by the enum name from funId.ToString(). The out flag stays true only
	/// when an enabled setting lists the user. If the user is in both lists, the block list wins
	/// and the method returns false. In every other case the flag is false and the return value of
	/// true is meaningless, so the caller falls back to its default.
	/// </summary>
	public bool FunAllow (FuncId funId, string userId, out bool settingEnabled) {
		FunAllowSetting setting = funAllowSettings.Find((FunAllowSetting f) => { return f.fundId == funId.ToString(); });
		settingEnabled = setting != null && setting.settingEnabled;

		if (string.IsNullOrEmpty(userId)) {
			settingEnabled = false;
			return true;
		}
		// 检查全局配置
		if (settingEnabled) {
			if (setting.blockList != null && setting.blockList.Count > 0 && setting.blockList.Contains(userId)) {
				return false;
			}

			if (setting.allowList != null && setting.allowList.Count > 0 && setting.allowList.Contains(userId)) {
				return true;
			}
			//   没有放行直接用全局设置
			settingEnabled = false;
		}

		return true;
	}
}
}
