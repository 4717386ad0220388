/*
 * Exposes the persisted user settings as static properties over one lazily loaded SettingSet. The
 * first read of any property goes through Data, which loads SettingSet.json via Json2Instance.
 * Each setter stores the new value and saves the whole set back to the file only when the value
 * actually changes, so assigning the current value costs no disk write. Loading falls back to
 * defaults when the file is missing, fails to parse, or parses to null, and CheckVersion then
 * saves an upgraded set.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace AppMain
{
	public class SettingData
	{
		/// <summary>
		/// Never assigned in this class, so it keeps its default of 0 and every default-constructed
		/// set starts at version 0.
		/// </summary>
		private static int version;
		/// <summary>
		/// Null until the first access through Data or a direct call to Json2Instance.
		/// </summary>
		private static SettingSet data;
		/// <summary>
		/// Runtime-only flag: it is not part of SettingSet, so it starts false on each launch and
		/// is never written to the file.
		/// </summary>
		public static bool lockRotationFlag = false;

		static SettingData()
		{
		}

		/// <summary>
		/// All properties go through here, so the file is read once, on first use, and later reads
		/// hit memory.
		/// </summary>
		private static SettingSet Data
		{
			get
			{
				if (null == data)
				{
					Json2Instance();
				}
				return data;
			}
		}

		// 截图存储位置
		public static string ScreenShotPath
		{
			get { return Data.setting.screenShotPath; }
			set
			{
				// Comparing first skips the file write when the value is unchanged; the same
				// pattern repeats for every setting below.
				if (value != Data.setting.screenShotPath)
				{
					Data.setting.screenShotPath = value;
					SettingData.Instance2Json();
				}
			}
		}

		/// <summary>
		/// 录制存储位置
		/// </summary>
		public static string RecordPath
		{
			get { return Data.setting.recordPath; }
			set
			{
				if (value != Data.setting.recordPath)
				{
					Data.setting.recordPath = value;
					SettingData.Instance2Json();
				}
			}
		}

		// 抗锯齿设置
		public static int AAIndex
		{
			get { return Data.setting.aaIndex; }
			set
			{
				if (value != Data.setting.aaIndex)
				{
					Data.setting.aaIndex = value;
					SettingData.Instance2Json();
				}
			}
		}

		// 帧率设置
		public static int FPSIndex
		{
			get { return Data.setting.fpsIndex; }
			set
			{
				if (value != Data.setting.fpsIndex)
				{
					Data.setting.fpsIndex = value;
					SettingData.Instance2Json();
				}
			}
		}

		// 摄像头设置
		public static int CameraIndex
		{
			get
			{
				return Data.setting.cameraIndex;
			}
			set
			{
				if (value != Data.setting.cameraIndex)
				{
					Data.setting.cameraIndex = value;
					SettingData.Instance2Json();
				}
			}
		}

		// 摄像头分辨率设置
		public static int CameraResolutionIndex
		{
			get
			{
				return Data.setting.cameraResolutionIndex;
			}
			set
			{
				if (value != Data.setting.cameraResolutionIndex)
				{
					Data.setting.cameraResolutionIndex = value;
					SettingData.Instance2Json();
				}
			}
		}

		/// <summary>
		/// Backs Setting.resolutionIndex, whose default depends on the platform; see the Setting
		/// constructor.
		/// </summary>
		public static int ResolutoinIndex
		{
			get { return Data.setting.resolutionIndex; }
			set
			{
				if (value != Data.setting.resolutionIndex)
				{
					Data.setting.resolutionIndex = value;
					SettingData.Instance2Json();
				}
			}
		}

		// 当前视角值
		public static int EyeLevelIndex
		{
			get
			{
				return Data.setting.eyeLevelIndex;
			}
			set
			{
				if (value != Data.setting.eyeLevelIndex)
				{
					Data.setting.eyeLevelIndex = value;
					SettingData.Instance2Json();
				}
			}
		}

		/// <summary>
		/// 是否隐藏礼物特效
		/// </summary>
		public static bool IsHideGiftEffect
		{
			get
			{
				return Data.setting.isHideGiftEffect;
			}
			set
			{
				if (value != Data.setting.isHideGiftEffect)
				{
					Data.setting.isHideGiftEffect = value;
					SettingData.Instance2Json();
				}
			}
		}

		// 是否启用裁剪
		public static bool CropEnable
		{
			get { return Data.setting.cropEnable; }
			set
			{
				if (value != Data.setting.cropEnable)
				{
					Data.setting.cropEnable = value;
					SettingData.Instance2Json();
				}
			}
		}

		// 自动眨眼
		public static bool AutoWinkEnable
		{
			get
			{
				return Data.setting.autoWinkEnable;
			}
			set
			{
				if (value != Data.setting.autoWinkEnable)
				{
					Data.setting.autoWinkEnable = value;
					SettingData.Instance2Json();
				}
			}
		}

		public static bool IsCheckBodyDriver
		{
			get
			{
				return Data.setting.isCheckBodyDriver;
			}
			set
			{
				if (value != Data.setting.isCheckBodyDriver)
				{
					Data.setting.isCheckBodyDriver = value;
					SettingData.Instance2Json();
				}
			}
		}

		// 是否开启虚拟摄像头
		public static bool VirtualCaptrueEnable
		{
			get
			{
				return Data.setting.virtualCapture;
			}
			set
			{
				if (value != Data.setting.virtualCapture)
				{
					Data.setting.virtualCapture = value;
					SettingData.Instance2Json();
				}
			}
		}

		/// <summary>
		/// 摄像头显示开关
		/// </summary>
		public static bool CameraShowEnable
		{
			get { return Data.setting.cameraShowEnable; }
			set
			{
				if (value != Data.setting.cameraShowEnable)
				{
					Data.setting.cameraShowEnable = value;
					SettingData.Instance2Json();
				}
			}
		}

		/// <summary>
		/// 全局快捷键开启开关
		/// </summary>
		public static bool GlobalHotKeyEnable
		{
			get
			{
				return Data.setting.globalHotKeyEnable;
			}
			set
			{
				if (value != Data.setting.globalHotKeyEnable)
				{
					Data.setting.globalHotKeyEnable = value;
					SettingData.Instance2Json();
				}
			}
		}

		/// <summary>
		/// 查看其他人的数字人webSocket请求频率
		/// </summary>
		public static bool TalkingHeadOtherTimeRequest
		{
			get
			{
				return Data.setting.talkingheadOtherTimeRequest;
			}
			set
			{
				if (value != Data.setting.talkingheadOtherTimeRequest)
				{
					Data.setting.talkingheadOtherTimeRequest = value;
					SettingData.Instance2Json();
				}
			}
		}

		/// <summary>
		/// 采集频率
		/// </summary>
		public static int CaptureFrequency
		{
			get
			{
				return Data.setting.captureFrequency;
			}
			set
			{
				if (value != Data.setting.captureFrequency)
				{
					Data.setting.captureFrequency = value;
					SettingData.Instance2Json();
				}
			}
		}

		//是否双眨眼
		public static bool DoubleEyle
		{
			get
			{
				return Data.setting.doubleEye;
			}
			set
			{
				if (value != Data.setting.doubleEye)
				{
					Data.setting.doubleEye = value;
					SettingData.Instance2Json();
				}
			}
		}

		/// <summary>
		///是否开启MipMap
		/// </summary>
		public static bool MipmapEnable
		{
			get { return Data.setting.mipmapEnable; }
			set
			{
				if (value != Data.setting.mipmapEnable)
				{
					Data.setting.mipmapEnable = value;
					SettingData.Instance2Json();
				}
			}
		}

		public static bool IsFirstDecorEdit
		{
			get
			{
				return Data.setting.firstDecorEdit;
			}
			set
			{
				if (value != Data.setting.firstDecorEdit)
				{
					Data.setting.firstDecorEdit = value;
					SettingData.Instance2Json();
				}
			}
		}

		public static bool IsShowedToolToast
		{
			get
			{
				return Data.setting.isShowedToolToast;
			}
			set
			{
				if (value != Data.setting.isShowedToolToast)
				{
					Data.setting.isShowedToolToast = value;
					SettingData.Instance2Json();
				}
			}
		}

		/// <summary>
		/// Writes data pretty-printed as UTF-8 to SettingSet.json, replacing the whole file, so
		/// each changed setting costs one full write. Exceptions are logged, not rethrown, so
		/// callers never see a save failure.
		/// </summary>
		public static void Instance2Json()
		{
			try
			{
				string json = JsonUtility.ToJson(data, true);
				File.WriteAllText(FilePath.DataPath + "/SettingSet.json", json, Encoding.UTF8);
			}
			catch (Exception ex)
			{
				UnityEngine.Debug.LogError(ex.ToString());
			}
		}


		public static void Json2Instance()
		{
			try
			{
				string path = FilePath.DataPath + "/SettingSet.json";
				// Without a file, defaults are built here; the second check below is then false,
				// so nothing is read.
				if (!File.Exists(path))
				{
					data = new SettingSet(version);
				}
				if (File.Exists(path))
				{
					string json = File.ReadAllText(path);
					data = JsonUtility.FromJson<SettingSet>(json);
				}
				// Covers a file whose contents deserialize to null.
				if (data == null)
				{
					data = new SettingSet(version);
				}

				// Example: on first run there is no file, the new set has version 0, CheckVersion
				// sees 0 below curVersion 1 and writes SettingSet.json, so the file exists after
				// the first load.
				CheckVersion();
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogError(e.ToString());
				// Any read or parse error is logged and replaced by defaults; this path skips
				// CheckVersion, so nothing is saved.
				data = new SettingSet(version);
			}
		}

		/// <summary>
		/// Saves only when the loaded version is below SettingSet.curVersion; a set already at 1 or
		/// above is left untouched.
		/// </summary>
		private static void CheckVersion()
		{
			bool changed = false;

			if (data.version < SettingSet.curVersion)
			{
				data.version = SettingSet.curVersion;
				data.version = 1;

				changed = true;
			}


			if (changed)
				Instance2Json();
		}
	}
}
