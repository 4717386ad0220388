/*
 * Lazily loads and caches three static config objects from JSON. GlobalConfig is loaded from a
 * per-user copy under FilePath.DataPath, which is seeded from the packaged default on first use.
 * The allow list is read only from DataPath. The start-up config is read from the packaged file. A
 * single Json2Instance call fills both the global config and the allow list. UserFunEnabled
 * combines them, letting a per-user override win over the feature deny list. The remaining classes
 * are serializable sections of GlobalConfig.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Config {
public class GlobalConfigData {
	/// <summary>
	/// Both paths start with a slash because they are appended directly to FilePath.DataPath.
	/// </summary>
	public static string fileName = "/Config/GlobalConfig.json";
	public static string allowListFileName = "/Config/GlobalAllowList.json";

	private static GlobalConfig globalConfig;
	private static GlobalAllowList globalAllowList;
	private static AppStartUpConfig appStartUpConfig;

	/// <summary>
	/// Json2Instance also reloads the allow list, so the first access through either getter fills
	/// both caches.
	/// </summary>
	public static GlobalConfig GlobalConfig () {
		if (globalConfig == null) {
			Json2Instance();
		}

		return globalConfig;
	}

	public static string GetFilePath () { return FilePath.DataPath + fileName; }

	public static string GetPackageFilePath () { return FilePath.AssetsPath + "Others/GlobalConfig.json"; }

	public static GlobalAllowList GlobalAllowList () {
		if (globalAllowList == null) {
			Json2Instance();
		}

		return globalAllowList;
	}

	public static string GetAllowListFilePath () { return FilePath.DataPath + allowListFileName; }

	/// <summary>
	/// Only globalConfig is written here; the allow list and start-up config are never saved by
	/// this class.
	/// </summary>
	public static void Instance2Json () {
		try {
			string newConfig = JsonUtility.ToJson(globalConfig, true);
			string dstPath = GetFilePath();
			if (!File.Exists(dstPath)) {
				FileUtils.CreateDirectory(Path.GetDirectoryName(dstPath));
			}

			File.WriteAllText(dstPath, newConfig, System.Text.Encoding.UTF8);
		}
		catch (Exception e) {
			Debug.LogError(e.ToString());
		}
	}

	/// <summary>
	/// If the package copy fails, for example because the packaged file is absent, the exception is
	/// caught and a default GlobalConfig is used. Every fallback path leaves a non-null instance.
	/// </summary>
	public static void Json2Instance () {
		try {
			string fileCfg = GetFilePath();
			if (!File.Exists(fileCfg)) {
				string packagePath = GetPackageFilePath();
				FileUtils.CreateDirectory(Path.GetDirectoryName(fileCfg));
				File.Copy(packagePath, fileCfg);
			}

			if (File.Exists(fileCfg)) {
				string curConfig = File.ReadAllText(fileCfg);
				globalConfig = JsonUtility.FromJson<GlobalConfig>(curConfig) ?? new GlobalConfig();
			}
			else {
				globalConfig = new GlobalConfig();
			}
		}
		catch (Exception e) {
			Debug.LogError(e.ToString());
			globalConfig = new GlobalConfig();
		}

		try {
			string fileCfg = GetAllowListFilePath();

			if (File.Exists(fileCfg)) {
				string curConfig = File.ReadAllText(fileCfg);
				// JsonUtility.FromJson returns null for empty text, so an empty instance is used
				// instead.
				globalAllowList = JsonUtility.FromJson<GlobalAllowList>(curConfig) ?? new GlobalAllowList();
			}
			else {
				globalAllowList = new GlobalAllowList();
			}
		}
		catch (Exception e) {
			Debug.LogError(e.ToString());
			globalAllowList = new GlobalAllowList();
		}
	}

	/// <summary>
	/// For example, if funcIds contains LipSync, the default is false. If an enabled LipSync
	/// setting also lists this user in allowList, FunAllow sets settingEnable and the result
	/// becomes true.
	/// </summary>
	public static bool UserFunEnabled (FuncId funcId, string userId) {
		bool enableDefaultValue = GlobalConfig().FunEnabled(funcId);
		bool allow = GlobalAllowList().FunAllow(funcId, userId, out bool settingEnable);
		if (settingEnable) {
			return allow;
		}

		return enableDefaultValue;
	}

	/// <summary>
	/// Setting a non-null config makes AppStartUpConfig skip reading the file.
	/// </summary>
	public static void SetAppStartUpConfig (AppStartUpConfig config) { appStartUpConfig = config; }

	/// <summary>
	/// Json2Instance here reloads the global config and allow list as a side effect. The start-up
	/// values come only from the packaged Assets file. A null parse result is replaced by an empty
	/// instance.
	/// </summary>
	public static AppStartUpConfig AppStartUpConfig () {
		if (appStartUpConfig == null) {
			Json2Instance();
			string fileCfg = GetStartUpConfigPackageFilePath();

			string curConfig = File.ReadAllText(fileCfg);
			appStartUpConfig = JsonUtility.FromJson<AppStartUpConfig>(curConfig);
		}

		if (appStartUpConfig == null) {
			appStartUpConfig = new AppStartUpConfig();
		}

		return appStartUpConfig;
	}

	public static string GetStartUpConfigPackageFilePath () {
		return FilePath.AssetsPath +
		       "Others/AppStartUpConfig.json";
	}
}

[Serializable]
public class FunConfig {
	public FuncId funcId;
	public string fromVersion;
	public string toVersion;
}

[Serializable]
public class Inference {
	public bool enableDecayWeights = true;
	public int autoDetectTime;
	public int autoCoolDown;
	public int restartBtn_CoolDown;
	public int maxFaceNum;
}

[Serializable]
public class GPUValid {
	public List<string> gpuNames = new List<string>();
	public List<string> openclGpuNames = new List<string>();
}

[Serializable]
public class TalkingHeadData {
	public int version;
	public string libsUrl;
	public string libsMd5;
}

[Serializable]
public class MocapData {
	public int version;
	public string libsUrl;
	public string libsMd5;
	public string humanUrl;
	public string humanMd5;
	public string handUrl;
	public string handMd5;
}

[Serializable]
public class VideoEnable {
	public List<string> gpuNames = new List<string>();
}

[Serializable]
public class GiftInfo {
	public bool isShowBtn;
	public List<AppMain.RoleType> validRoleTypes = new List<AppMain.RoleType>();

	/// <summary>
	/// This is a linear scan, so an empty list allows no role.
	/// </summary>
	public bool ValidRoleType (AppMain.RoleType roleType) {
		for (int i = 0; i < validRoleTypes.Count; i++) {
			if (validRoleTypes[i] == roleType) {
				return true;
			}
		}

		return false;
	}
}

[Serializable]
public class WelteriaDataVerUpdateEnable {
	public int upVersion = 4;
}

[Serializable]
public class PresetMaterials {
	[Serializable]
	public class Material {
		public string name;
		public List<float> stiffnessForce;
		public List<float> dragForce;
	}

	public List<Material> materials;

	/// <summary>
	/// Returns the first material whose name matches exactly. Returns null when the list is null or
	/// nothing matches.
	/// </summary>
	public Material GetMaterial (string name) {
		if (materials == null) {
			return null;
		}

		for (int i = 0; i < materials.Count; i++) {
			if (materials[i].name == name) {
				return materials[i];
			}
		}

		return null;
	}
}

[Serializable]
public class WindSetting {
	public bool isOpenPsd = true;
	public bool isOpenWelteria = true;
}

[Serializable]
public class LipSyncSetting {
	public bool enableMain = true;
	public bool whiteTable = true;
	public float noFaceWaitTime = 0.5f;
	public float noFaceYawAngle = 0.8f;
	public float noFacePitchAngle = 0.4f;

	/// <summary>
	/// When whiteTable is true, lip sync also requires DataPath/Config/LipSync.txt to exist. When
	/// it is false, only enableMain counts.
	/// </summary>
	public bool Enable () {
		return enableMain && (!whiteTable || File.Exists(FilePath.DataPath + "/Config/LipSync.txt"));
	}

	// 权限
	public bool Enable2 () {
		// Permission is checked per logged-in user via UserFunEnabled, independently of Enable().
		return GlobalConfigData.UserFunEnabled(FuncId.LipSync, Login.UserData.Data.user.id);
	}
}

[Serializable]
public class MultPlayerData {
	public string ip;
}

[Serializable]
public class GlobalConfig {
	public List<FuncId> funcIds = new List<FuncId>();
	public List<FuncId> priveniaFuncIds = new List<FuncId>();
	public Inference inference;
	public GPUValid GpuValid;
	public TalkingHeadData talkingHeadData;
	public MocapData mocapData;
	public VideoEnable videoEnable;
	public GiftInfo giftInfo;
	public PresetMaterials presetMaterials;
	public WelteriaDataVerUpdateEnable dataVerUpdate;
	public WindSetting windSetting;
	public LipSyncSetting lipSyncSetting;
	public MultPlayerData multPlayerData;

	/// <summary>
	/// Every section is created here, so the fallback instances built in Json2Instance never have
	/// null sections.
	/// </summary>
	public GlobalConfig () {
		inference = new Inference();
		GpuValid = new GPUValid();

		talkingHeadData = new TalkingHeadData();
		mocapData = new MocapData();
		videoEnable = new VideoEnable();
		giftInfo = new GiftInfo();
		presetMaterials = new PresetMaterials();
		dataVerUpdate = new WelteriaDataVerUpdateEnable();
		windSetting = new WindSetting();
		lipSyncSetting = new LipSyncSetting();
		multPlayerData = new MultPlayerData();
	}

	/// <summary>
	/// A null giftInfo denies every role type.
	/// </summary>
	public bool ValidRoleType (AppMain.RoleType roleType) {
		if (giftInfo == null) {
			return false;
		}

		return giftInfo.ValidRoleType(roleType);
	}

	public void AddFunId (FuncId id) { funcIds.Add(id); }

	/// <summary>
	/// funcIds is a deny list: for example, with funcIds = [LipSync], FunEnabled(LipSync) returns
	/// false. In Privenia live mode, a feature must also be absent from priveniaFuncIds.
	/// </summary>
	public bool FunEnabled (FuncId id) {
		bool enable = !funcIds.Exists((FuncId f) => { return f == id; });

		// In Privenia live mode, the privenia list can also disable a feature.
		if (AppVar.IsNewPriveniaLive) {
			enable = enable &&
			         !priveniaFuncIds.Exists((FuncId f) => { return f == id; });
		}

		return enable;
	}
}

public class GlobalOtherConfig {
	public static bool IsSplit = false; // false->合屏  true->分屏
	public static bool IsSplitMenu = false; // 菜单是否分开显示 (只有分屏模式下有效)
	public static bool IsSplitView = false;
}
}
