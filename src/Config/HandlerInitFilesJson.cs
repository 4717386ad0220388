/*
 * Loads and saves a cached list of source/destination file pairs from HandlerInitFilesJson.json
 * under FilePath.DataPath. Access goes through HandlerInitFiles, which reads the file on first
 * use. Unlike GlobalConfigData, there is no packaged default to seed the file. When the file is
 * missing or reading throws, an empty HandlerInitFilesJson is used. Instance2Json writes the
 * cached object back, creating the Config folder if needed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Config {
public class HandlerInitFilesData {
	public static string fileName = "/Config/HandlerInitFilesJson.json";

	private static HandlerInitFilesJson handleInitFileData;

	public static HandlerInitFilesJson HandlerInitFiles () {
		if (handleInitFileData == null) {
			Json2Instance();
		}

		return handleInitFileData;
	}

	public static string GetFilePath () { return FilePath.DataPath + fileName; }

	/// <summary>
	/// This serializes the cached object, so it should follow a load or an edit of
	/// HandlerInitFiles().
	/// </summary>
	public static void Instance2Json () {
		try {
			string newConfig = JsonUtility.ToJson(handleInitFileData, true);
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

	public static void Json2Instance () {
		try {
			string fileCfg = GetFilePath();
			if (File.Exists(fileCfg)) {
				string curConfig = File.ReadAllText(fileCfg);
				handleInitFileData = JsonUtility.FromJson<HandlerInitFilesJson>(curConfig);
			}
			else {
				handleInitFileData = new HandlerInitFilesJson();
			}
		}
		catch (Exception e) {
			Debug.LogError(e.ToString());
			handleInitFileData = new HandlerInitFilesJson();
		}
	}
}

[Serializable]
public class HandlerFileInfo {
	public string srcPath;
	public string dstPath;

	/// <summary>
	/// The comparison is case-sensitive, so "a.ZIP" returns false and is treated as a plain file.
	/// </summary>
	public bool IsNeedUnZip () { return srcPath.EndsWith(".zip"); }
}

[Serializable]
public class HandlerInitFilesJson {
	public List<HandlerFileInfo> fileInfos = new List<HandlerFileInfo>();
}
}
